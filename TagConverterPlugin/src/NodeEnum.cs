namespace TagConverterPlugin
{
    /// <summary>
    /// Kinds of nodes in the project tree, from project down to a block variable.
    /// </summary>
    enum NodeEnum
    {
        Project,            //Project
        Station,            //Station    
        Module,             //Module    
        ProgramFolder,      //ProgramFolder
        SymbolTable,        //Symbol Table
        Symbol,             //Symbol
        BlockDB,            //Block DB
        BlockSDB,           //Block SDB
        Variable,           //Block Variable
        PLC,                //Allen-Bradley PLC
        Controller,         //Allen-Bradley controller
        Task                //Allen-Bradley task folder
    }
}
