// Stands in for the STEP 7 automation API: the AutApi interface set and enums that the S7Classic
// wrappers implement (declarations only, with the members their callers use).
namespace S7Classic
{
    public interface IObject { string UniqueId { get; } string Name { get; } }
    public interface IType { uint Id { get; } }
    public interface IProject : IObject, System.IDisposable { IStation[] Stations { get; } }
    public interface IStation : IObject { IModule[] Modules { get; } }
    public interface IModule : IObject
    {
        bool IsCpu { get; }
        IOfflineProgram OfflineProgram { get; }
        IOnlineProgram OnlineProgram { get; }
    }
    public interface IOnlineProgram : IObject { IOfflineProgram OfflineProgram { get; } }
    public interface IOfflineProgram : IObject
    {
        IOfflineProgramFolder ProgramFolder { get; }
        ISymbolTable SymbolTable { get; }
    }
    public interface IOfflineProgramFolder : IObject
    {
        IOfflineProgram Program { get; }
        IBlockDB[] DBs { get; }
        IBlockSDB[] SDBs { get; }
        IBlock Find(BLOCKTYPE blockType, ushort number);
    }
    public interface IBlock : IObject
    {
        BLOCKTYPE BlockType { get; }
        IOfflineProgramFolder ProgramFolder { get; }
        string Symbol { get; }
        IVariable[] Variables { get; }
    }
    public interface IBlockDB : IBlock { }
    public interface IBlockSDB : IBlock { }
    public interface IBlockFB : IBlock { }
    public interface IBlockSFB : IBlock { }
    public interface IBlockFC : IBlock { }
    public interface IBlockOB : IBlock { }
    public interface IBlockSFC : IBlock { }
    public interface IBlockUDT : IBlock { }
    public interface ISymbolTable : IObject { ISymbol[] Symbols { get; } }
    public interface ISymbol : IObject
    {
        string Address { get; }
        string Comment { get; }
        IDataType DataType { get; }
    }
    public interface IVariable
    {
        string UniqueId { get; }
        string Name { get; }
        string FullName { get; }
        string Comment { get; }
        string Address { get; }
        string InitialValue { get; }
        SECTION Section { get; }
        IDataType DataType { get; }
        IVariable[] Variables { get; }
    }
    /// <summary>ToString() gives the type text, e.g. "ARRAY[1..10] OF INT".</summary>
    public interface IDataType
    {
        DATATYPE Id { get; }
        bool IsArray { get; }
        IDimension[] Dimensions { get; }
    }
    public interface IDimension { short Begin { get; } short End { get; } }
    public interface IAlarmHeader : IObject { }
    public interface IAlarmObject : IObject { }
    public interface INode : IObject { }
    public interface ISubnet : IObject { }

    public enum BLOCKTYPE { UNKNOWN, OB, FB, FC, DB, SDB, SFB, SFC, UDT }

    public enum SECTION { NONE, INPUT, OUTPUT, INOUT, STATIC, DYNAMIC, RETVAL }

    public enum SYSTEMTYPE { SYSTEM_UNKNOWN, SYSTEM_S7_300, SYSTEM_S7_400, SYSTEM_PC }

    /// <summary>Values are the station object type codes (AutIds).</summary>
    public enum STATIONTYPE
    {
        Station_300 = AutIds.TypeStation300,
        Station_400 = AutIds.TypeStation400,
        Station_WinAC = AutIds.TypeStationWinAC
    }

    /// <summary>STEP 7 data type numbers; the names are the type texts.</summary>
    public enum DATATYPE
    {
        UNDEFINED, BOOL, BYTE, CHAR, WORD, INT, DWORD, DINT, REAL, DATE, TIME_OF_DAY, TIME, S5TIME,
        DATE_AND_TIME = 14, ARRAY = 16, STRUCT = 17, STRING = 19, POINTER, FB, ANY,
        BLOCK_FB = 23, BLOCK_FC, BLOCK_DB, BLOCK_SDB, SFB = 27, COUNTER, TIMER, BLOCK_OB, UDT,
        BLOCK_SFB = 32, BLOCK_SFC, VAT,
        // Type names of other SIMATIC families; none of them occurs in a STEP 7 project.
        Struct = 100, PNTARGET, Drive, Func, TON, TP, TONR, MyDriveScopeType, DriveScopeType,
        DriveControl, ORModule, Timer
    }

    /// <summary>The type codes of declaration items (same numbers as DATATYPE).</summary>
    public enum DATATYPE_CODE : uint
    {
        DT_BOOL = 1, DT_BYTE_Z, DT_CHAR, DT_WORD, DT_INT, DT_DWORD, DT_DINT, DT_REAL, DT_DATE,
        DT_TIME_OF_DAY, DT_TIME, DT_S5Time, DT_DATE_AND_TIME = 14, DT_DT_ARRAY = 16, DT_DT_STRUCT = 17,
        DT_END_STRUCT = AutIds.EndStructCode, DT_STRING = 19, DT_DT_MULTIFB = 21, DT_DT_MULTISFB = 27,
        DT_DT_UDT = 31
    }
}
