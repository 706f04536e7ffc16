namespace TagConverterPlugin
{
    /// <summary>
    /// Column indexes of the symbol list (Name, Datatype, Address, Comment, see SimaticFrm's
    /// ColumnsSymbols); SimaticSymbol sorts by the one last chosen.
    /// </summary>
    enum InstructionColumn
    {
        SYMBOL = 0,
        DATATYPE = 1,
        ADDRESS = 2,
        COMMENT = 3
    }
}
