/*
 * Keeps a named, sortable list of symbols; the list exists from construction, so Symbol can be
 * appended to at once.
 */
using System;
using System.Collections.Generic;

namespace AllenbradelyConverter
{
    public class ISymbolTable : IObject
    {
        private string symbolTableName;
        public string SymbolTableName
        {
            get
            {
                return symbolTableName;
            }

            set
            {
                symbolTableName = value;
            }

        }

        private List<ISymbol> symbol = new List<ISymbol>();
        public List<ISymbol> Symbol
        {
            get
            {
                return symbol;
            }

            set
            {
                symbol = value;
            }

        }

        public ISymbolTable()
        {
        }

        public ISymbolTable(string symboltableName)
        {
            this.SymbolTableName = symboltableName;
        }

        public void SortTheList()
        {
            // Sort uses the default comparer, so ISymbol must be comparable or this throws
            // InvalidOperationException; equal items may change order.
            symbol.Sort();
        }
    }
}
