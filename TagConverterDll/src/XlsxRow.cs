/*
 * Row of spreadsheet cell values collected in the order they are added, with a numeric row id.
 */
using System.Collections.Generic;

namespace TagConverterDll
{
    public class XlsxRow
    {
        private List<string> Entries = new List<string>();

        public XlsxRow()
        {

        }

        public int Id{ get; set; }
        public void Add(string CellValue)
        {
            Entries.Add(CellValue);
        }
        private Dictionary<string, XlsxCell> Dictionary{ get; set; }
    }
}
