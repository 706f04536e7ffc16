namespace ModbusPlugin.Resources {
    using System;

    /// <summary>
    ///   Strongly-typed access to the messages of the legacy converters (GlobalResources.resx).
    ///   The texts are those of AllenbradelyConverter.GlobalResources; where the legacy code replaces
    ///   tokens (?TYP?, (?CON?), (?DTP?), &lt;???&gt;) the texts carry those tokens instead of {0}, and
    ///   other placeholders are left out, as the legacy code appends its values to the text.
    /// </summary>
    internal class GlobalResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal GlobalResources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ModbusPlugin.Resources.GlobalResources", typeof(GlobalResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>Address type ?TYP? is not consistent with that of connection (?CON?).</summary>
        internal static string AddrTypeVsConn { get { return ResourceManager.GetString("AddrTypeVsConn", resourceCulture); } }

        /// <summary>Address type ?TYP? with type mismatch; assigned connection will be (?CON?).</summary>
        internal static string AddrTypeVsConn2 { get { return ResourceManager.GetString("AddrTypeVsConn2", resourceCulture); } }

        /// <summary>Address type ?TYP? will not be converted, mismatch with data type (?DTP?).</summary>
        internal static string AddrTypeVsData { get { return ResourceManager.GetString("AddrTypeVsData", resourceCulture); } }

        /// <summary>Tag external access for tag ?TYP? is mismatched with setting imbedded in connection name for tag in WinCC. Be sure to verify access settings.</summary>
        internal static string AddrTypeVsWinCC { get { return ResourceManager.GetString("AddrTypeVsWinCC", resourceCulture); } }

        /// <summary>Address type is not supported.</summary>
        internal static string AddrTypNotSup { get { return ResourceManager.GetString("AddrTypNotSup", resourceCulture); } }

        /// <summary>Alias tag is not supported.</summary>
        internal static string AliasTagNotSup { get { return ResourceManager.GetString("AliasTagNotSup", resourceCulture); } }

        /// <summary>Arrayed DataType</summary>
        internal static string ArrayOfDataType { get { return ResourceManager.GetString("ArrayOfDataType", resourceCulture); } }

        /// <summary>Tag was arrayed - not supported in RSLogix Test</summary>
        internal static string ArrayUnsInRTProf { get { return ResourceManager.GetString("ArrayUnsInRTProf", resourceCulture); } }

        /// <summary>Filename provided does not match expected export file type.</summary>
        internal static string BadSourceFile { get { return ResourceManager.GetString("BadSourceFile", resourceCulture); } }

        /// <summary>Connection will be created based on S7</summary>
        internal static string ConnCreatedFrom { get { return ResourceManager.GetString("ConnCreatedFrom", resourceCulture); } }

        /// <summary>Constant Initial Values appear to be in use by tag; they are being left out of the result. Constant handling is handled specially.</summary>
        internal static string ConstNotSupp { get { return ResourceManager.GetString("ConstNotSupp", resourceCulture); } }

        /// <summary>Could not determine data type for address</summary>
        internal static string CouldNotIdDT { get { return ResourceManager.GetString("CouldNotIdDT", resourceCulture); } }

        /// <summary>Convert controller tags</summary>
        internal static string CvtCtlrTags { get { return ResourceManager.GetString("CvtCtlrTags", resourceCulture); } }

        /// <summary>Convert tags for selected program</summary>
        internal static string CvtTagsOfPgm { get { return ResourceManager.GetString("CvtTagsOfPgm", resourceCulture); } }

        /// <summary>Datatype</summary>
        internal static string Datatype { get { return ResourceManager.GetString("Datatype", resourceCulture); } }

        /// <summary>Data Type is missing or blank.  Tag will not be converted.</summary>
        internal static string DataTypeMissing { get { return ResourceManager.GetString("DataTypeMissing", resourceCulture); } }

        /// <summary>Found Controller Tags block.</summary>
        internal static string DetCtlrTagBlk { get { return ResourceManager.GetString("DetCtlrTagBlk", resourceCulture); } }

        /// <summary>Could not locate controller-level Tags block.</summary>
        internal static string DetNoCtlrTagBlk { get { return ResourceManager.GetString("DetNoCtlrTagBlk", resourceCulture); } }

        /// <summary>Could not locate program-level Tags block, bad input file format.</summary>
        internal static string DetNoPgmTagBlk { get { return ResourceManager.GetString("DetNoPgmTagBlk", resourceCulture); } }

        /// <summary>[No Tags Block detected!]</summary>
        internal static string DetNoTagsInPgm { get { return ResourceManager.GetString("DetNoTagsInPgm", resourceCulture); } }

        /// <summary>Detected one program-level Tags block.</summary>
        internal static string DetOnePgmTagBlk { get { return ResourceManager.GetString("DetOnePgmTagBlk", resourceCulture); } }

        /// <summary>Empty tag address.</summary>
        internal static string EmptyTagAddr { get { return ResourceManager.GetString("EmptyTagAddr", resourceCulture); } }

        /// <summary>Unable to write address output.</summary>
        internal static string ErrAddrFmtInvalid { get { return ResourceManager.GetString("ErrAddrFmtInvalid", resourceCulture); } }

        /// <summary>Unable to write connection names.</summary>
        internal static string ErrConnOutputStream { get { return ResourceManager.GetString("ErrConnOutputStream", resourceCulture); } }

        /// <summary>Connection type must be 0 (None), 1 (Unsolicited) or 2 (Continuous).</summary>
        internal static string ErrConnTypeInvalid { get { return ResourceManager.GetString("ErrConnTypeInvalid", resourceCulture); } }

        /// <summary>Output formatting moot..  Source format might not be supported</summary>
        internal static string ErrConvFailed { get { return ResourceManager.GetString("ErrConvFailed", resourceCulture); } }

        /// <summary>Convert Tags of Selected Program failed</summary>
        internal static string ErrCvtTagsOfPgm { get { return ResourceManager.GetString("ErrCvtTagsOfPgm", resourceCulture); } }

        /// <summary>Unable to write input address source name.</summary>
        internal static string ErrInFmtInvalid { get { return ResourceManager.GetString("ErrInFmtInvalid", resourceCulture); } }

        /// <summary>Converter initialization error</summary>
        internal static string ErrInitInvalid { get { return ResourceManager.GetString("ErrInitInvalid", resourceCulture); } }

        /// <summary>Unable to read bufInput file stream.</summary>
        internal static string ErrInputStream { get { return ResourceManager.GetString("ErrInputStream", resourceCulture); } }

        /// <summary>Bad L5K blocks!</summary>
        internal static string ErrL5kBlkCorrupt { get { return ResourceManager.GetString("ErrL5kBlkCorrupt", resourceCulture); } }

        /// <summary>Error encountered converting Controller Tags</summary>
        internal static string ErrL5KCtlrTagBad { get { return ResourceManager.GetString("ErrL5KCtlrTagBad", resourceCulture); } }

        /// <summary>Multiple dimension arrays are not supported.</summary>
        internal static string ErrMultiDimArray { get { return ResourceManager.GetString("ErrMultiDimArray", resourceCulture); } }

        /// <summary>Unable to write Connection name fields.</summary>
        internal static string ErrNoConnName { get { return ResourceManager.GetString("ErrNoConnName", resourceCulture); } }

        /// <summary>Cycle not specified..  No connections will be output</summary>
        internal static string ErrNoCycle { get { return ResourceManager.GetString("ErrNoCycle", resourceCulture); } }

        /// <summary>Error</summary>
        internal static string Error { get { return ResourceManager.GetString("Error", resourceCulture); } }

        /// <summary>Unable to write output address format.</summary>
        internal static string ErrOutFmtInvalid { get { return ResourceManager.GetString("ErrOutFmtInvalid", resourceCulture); } }

        /// <summary>Unable to write program-level tag output stream.</summary>
        internal static string ErrTagOutputStream { get { return ResourceManager.GetString("ErrTagOutputStream", resourceCulture); } }

        /// <summary>Unable to write controller-level tag output stream.</summary>
        internal static string ErrUTagOutputStream { get { return ResourceManager.GetString("ErrUTagOutputStream", resourceCulture); } }

        /// <summary>Failed to create buffer for Connections export.</summary>
        internal static string failCreateConnFile { get { return ResourceManager.GetString("failCreateConnFile", resourceCulture); } }

        /// <summary>Failed to create buffer for Tag Export.</summary>
        internal static string failCreateTagFile { get { return ResourceManager.GetString("failCreateTagFile", resourceCulture); } }

        /// <summary>Open input file for data input failed; invalid path</summary>
        internal static string failOpenInput { get { return ResourceManager.GetString("failOpenInput", resourceCulture); } }

        /// <summary>for array</summary>
        internal static string forArray { get { return ResourceManager.GetString("forArray", resourceCulture); } }

        /// <summary>has no members</summary>
        internal static string hasNoMembers { get { return ResourceManager.GetString("hasNoMembers", resourceCulture); } }

        /// <summary>Ignore STATUS or STATIC Tag.</summary>
        internal static string IgnoreStatTags { get { return ResourceManager.GetString("IgnoreStatTags", resourceCulture); } }

        /// <summary>Warning: Variable name had illegal characters removed.</summary>
        internal static string IllegalCharsRem { get { return ResourceManager.GetString("IllegalCharsRem", resourceCulture); } }

        /// <summary>Where the illegal characters needed to be replaced.</summary>
        internal static string IllegalCharsRem2 { get { return ResourceManager.GetString("IllegalCharsRem2", resourceCulture); } }

        /// <summary>Incorrect number of address elements.</summary>
        internal static string IncorNumAddrElem { get { return ResourceManager.GetString("IncorNumAddrElem", resourceCulture); } }

        /// <summary>Note</summary>
        internal static string Info { get { return ResourceManager.GetString("Info", resourceCulture); } }

        /// <summary>Converting all controller-level Tags.</summary>
        internal static string infoConvTags { get { return ResourceManager.GetString("infoConvTags", resourceCulture); } }

        /// <summary>Creating Connections file.</summary>
        internal static string infoCreateConnFile { get { return ResourceManager.GetString("infoCreateConnFile", resourceCulture); } }

        /// <summary>Found Data Types section.</summary>
        internal static string infoFoundDTB { get { return ResourceManager.GetString("infoFoundDTB", resourceCulture); } }

        /// <summary>Got L5K Block</summary>
        internal static string infoGotL5kBlk { get { return ResourceManager.GetString("infoGotL5kBlk", resourceCulture); } }

        /// <summary>No Data Types section in this file.</summary>
        internal static string infoNoDTB { get { return ResourceManager.GetString("infoNoDTB", resourceCulture); } }

        /// <summary>Total converted Values, out of total</summary>
        internal static string infoTotalConverted { get { return ResourceManager.GetString("infoTotalConverted", resourceCulture); } }

        /// <summary>Excluded alias tags.</summary>
        internal static string infoUnsAliasTags { get { return ResourceManager.GetString("infoUnsAliasTags", resourceCulture); } }

        /// <summary>Arrays are not supported.</summary>
        internal static string infoUnsArrays { get { return ResourceManager.GetString("infoUnsArrays", resourceCulture); } }

        /// <summary>Multi-Dimensional arrays are not supported.</summary>
        internal static string infoUnsMultiDim { get { return ResourceManager.GetString("infoUnsMultiDim", resourceCulture); } }

        /// <summary>Excluded other data types.</summary>
        internal static string infoUnsOther { get { return ResourceManager.GetString("infoUnsOther", resourceCulture); } }

        /// <summary>Excluded predefined data types.</summary>
        internal static string infoUnsPredefTypes { get { return ResourceManager.GetString("infoUnsPredefTypes", resourceCulture); } }

        /// <summary>Recursive structures are not supported.</summary>
        internal static string infoUnsRecurs { get { return ResourceManager.GetString("infoUnsRecurs", resourceCulture); } }

        /// <summary>Recursive structures are not supported in RSLogix Developer.</summary>
        internal static string InfRecursionInDTS { get { return ResourceManager.GetString("InfRecursionInDTS", resourceCulture); } }

        /// <summary>Invalid address type:</summary>
        internal static string InvAddrType { get { return ResourceManager.GetString("InvAddrType", resourceCulture); } }

        /// <summary>The input/output tag configuration information is not supported, is skipped in the output.</summary>
        internal static string IoAddrTagNotSup { get { return ResourceManager.GetString("IoAddrTagNotSup", resourceCulture); } }

        /// <summary>Length of buffer</summary>
        internal static string LenOfBuf { get { return ResourceManager.GetString("LenOfBuf", resourceCulture); } }

        /// <summary>Tag Name too long.  Tag will not be converted.</summary>
        internal static string LenOver128 { get { return ResourceManager.GetString("LenOver128", resourceCulture); } }

        /// <summary>MultiDim array not supported in TIA Tag Table import.</summary>
        internal static string mdaNotSupported { get { return ResourceManager.GetString("mdaNotSupported", resourceCulture); } }

        /// <summary>More than one instance per PC is not supported. Only tagconvert window will be restored.</summary>
        internal static string MoreThan1Instance { get { return ResourceManager.GetString("MoreThan1Instance", resourceCulture); } }

        /// <summary>not supported</summary>
        internal static string notSupported { get { return ResourceManager.GetString("notSupported", resourceCulture); } }

        /// <summary>Number of Tags converted:</summary>
        internal static string nTagsConverted { get { return ResourceManager.GetString("nTagsConverted", resourceCulture); } }

        /// <summary>Number of Tags unsupported:</summary>
        internal static string nTagsUnsupported { get { return ResourceManager.GetString("nTagsUnsupported", resourceCulture); } }

        /// <summary>Program is not supported in v15.</summary>
        internal static string OutDirNotFound { get { return ResourceManager.GetString("OutDirNotFound", resourceCulture); } }

        /// <summary>Output directory is not found, dir will be created, if allowed</summary>
        internal static string OutPath { get { return ResourceManager.GetString("OutPath", resourceCulture); } }

        /// <summary>Not able to access storage from SetOutputPath function.</summary>
        internal static string OutPathMissing { get { return ResourceManager.GetString("OutPathMissing", resourceCulture); } }

        /// <summary>PanelOutput only available when Excel is selected output type.</summary>
        internal static string PanelOutputOnly { get { return ResourceManager.GetString("PanelOutputOnly", resourceCulture); } }

        /// <summary>PL7/ProWorX tags must be Read/Write or Read-only - Constant will not work. Windows NT users cannot access data for this type of tag with Initial Values. &lt;???&gt;</summary>
        internal static string PL7ProIncompat { get { return ResourceManager.GetString("PL7ProIncompat", resourceCulture); } }

        /// <summary>Predefined type</summary>
        internal static string PredefinedType { get { return ResourceManager.GetString("PredefinedType", resourceCulture); } }

        /// <summary>Unable to read file information section.</summary>
        internal static string ReadFileInfoBuf { get { return ResourceManager.GetString("ReadFileInfoBuf", resourceCulture); } }

        /// <summary>Resolving DataType string</summary>
        internal static string ResolvingDatatypeStr { get { return ResourceManager.GetString("ResolvingDatatypeStr", resourceCulture); } }

        /// <summary>see</summary>
        internal static string See { get { return ResourceManager.GetString("See", resourceCulture); } }

        /// <summary>Can't find the referenced project - exiting.</summary>
        internal static string SrcFileNotFound { get { return ResourceManager.GetString("SrcFileNotFound", resourceCulture); } }

        /// <summary>Name of Source DB Export File to Convert</summary>
        internal static string SrcFnameMissing { get { return ResourceManager.GetString("SrcFnameMissing", resourceCulture); } }

        /// <summary>Converting Tags from ASCII Source</summary>
        internal static string startConvAsc { get { return ResourceManager.GetString("startConvAsc", resourceCulture); } }

        /// <summary>Converting Tags from CSV Source</summary>
        internal static string startConvCsv { get { return ResourceManager.GetString("startConvCsv", resourceCulture); } }

        /// <summary>Converting Tags from ABC EasysSoft Source</summary>
        internal static string startConvEas { get { return ResourceManager.GetString("startConvEas", resourceCulture); } }

        /// <summary>Converting tags from RSLogix L5K Source</summary>
        internal static string startConvL5k { get { return ResourceManager.GetString("startConvL5k", resourceCulture); } }

        /// <summary>Converting Tags from RSLogix L5X Source</summary>
        internal static string startConvL5x { get { return ResourceManager.GetString("startConvL5x", resourceCulture); } }

        /// <summary>Converting Tags from ProWorX/PL7 SY0 Source</summary>
        internal static string startConvScy { get { return ResourceManager.GetString("startConvScy", resourceCulture); } }

        /// <summary>Converting Tags from Structured Text Source</summary>
        internal static string startConvTxt { get { return ResourceManager.GetString("startConvTxt", resourceCulture); } }

        /// <summary>Success</summary>
        internal static string Success { get { return ResourceManager.GetString("Success", resourceCulture); } }

        /// <summary>Tag Export CSV Name Example created for variable</summary>
        internal static string TagNameCreated { get { return ResourceManager.GetString("TagNameCreated", resourceCulture); } }

        /// <summary>Warning: Variable name had digits added to start of name.</summary>
        internal static string TagNameModified { get { return ResourceManager.GetString("TagNameModified", resourceCulture); } }

        /// <summary>automatic</summary>
        internal static string TagTypeAuto { get { return ResourceManager.GetString("TagTypeAuto", resourceCulture); } }

        /// <summary>DataType unknown</summary>
        internal static string UnkDataType { get { return ResourceManager.GetString("UnkDataType", resourceCulture); } }

        /// <summary>Unknown parent.</summary>
        internal static string unkTag { get { return ResourceManager.GetString("unkTag", resourceCulture); } }

        /// <summary>Warning</summary>
        internal static string Warning { get { return ResourceManager.GetString("Warning", resourceCulture); } }

        /// <summary>Data type is unknown, other data type codes found in tag..  Line may have been parsed incorrectly.</summary>
        internal static string warnTypUnkUns { get { return ResourceManager.GetString("warnTypUnkUns", resourceCulture); } }

        /// <summary>with hidden attribute is unsupported in TIA Portal</summary>
        internal static string withHiddenAttUns { get { return ResourceManager.GetString("withHiddenAttUns", resourceCulture); } }

    }
}
