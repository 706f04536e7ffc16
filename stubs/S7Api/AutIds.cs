// Stands in for the STEP 7 automation API: its object type codes, relation ids and attribute ids.
// The ones the repo names are copied from their callers; the ones it lacks are chosen here, once,
// and used by both S7Classic and the stand-in.
namespace S7Classic
{
    internal static class AutIds
    {
        // Object types named in the repo.
        public const int TypeProject = 1122305;
        public const int TypeSymbol = 1126402;
        public const int TypeFB = 1138945;
        public const int TypeDB = 1138947;
        public const int TypeSDB = 1138949;
        public const int TypeSFB = 1138952;
        public const int TypeOfflineProgram = 1327361;
        // Object types chosen here.
        public const int TypeOB = 1138944;
        public const int TypeFC = 1138946;
        public const int TypeUDT = 1138950;
        public const int TypeSFC = 1138953;
        public const int TypeSymbolTable = 1126401;
        public const int TypeOnlineProgram = 1327362;
        public const int TypeProgramFolder = 1327363;
        public const int TypeModule = 1315841;
        public const int TypeStation300 = 1314817;
        public const int TypeStation400 = 1314818;
        public const int TypeStationWinAC = 1314819;

        // Relations named in the repo.
        public const int RelStationProject = 3;
        public const int RelStationModules = 1315838;
        public const int RelModuleStation = 1315839;
        public const int RelModuleOnlineProgram = 20;
        public const int RelOnlineProgramModule = 21;
        public const int RelOnlineOfflineProgram = 103;
        public const int RelProgramModule = 17;
        public const int RelProgramOnlineProgram = 102;
        public const int RelProgramSymbolTable = 24;
        public const int RelProgramFolder = 30;
        public const int RelSymbolTableProgram = 1;
        public const int RelSymbolTableSymbols = 26;
        public const int RelSymbolSymbolTable = 27;
        public const int RelBlockFolder = 29;
        // Relations chosen here.
        public const int RelProjectStations = 2;
        public const int RelFolderBlocks = 28;
        public const int RelFolderProgram = 31;

        // Attributes (all chosen here): strings are read with AUTGetLongBinaryAttribute,
        // numbers with AUTGetShortAttribute / AUTGetLongAttribute.
        public const int AttrName = 1;
        public const int AttrComment = 2;
        public const int AttrSymbolAddress = 3;
        public const int AttrSymbolDataType = 4;
        public const int AttrIsCpu = 5;             // short, 1 = CPU
        public const int AttrSystemType = 6;        // long, SYSTEMTYPE
        public const int AttrBlockNumber = 7;       // short
        public const int AttrInstanceOfFB = 8;      // short, FB number of an instance DB, else 0
        public const int AttrInstanceOfSFB = 9;     // short, SFB number of an instance DB, else 0

        /// <summary>Filter comparison "equal" (op1) and link "and" (op2) of AUTAddFilterNumItem.</summary>
        public const int FilterEqual = 1;
        public const int FilterAnd = 0;

        /// <summary>Type code of the item closing a STRUCT in a declaration.</summary>
        public const uint EndStructCode = 18;
    }
}
