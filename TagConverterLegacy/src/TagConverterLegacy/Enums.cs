using System;
using System.ComponentModel;
using System.IO;

namespace TagConverterLegacy
{
    /// <summary>
    /// Connection (driver) types; the labels are in ConnectionTypesTypeConverter.
    /// </summary>
    public enum ConnectionTypes
    {
        UNKNOWN,
        Allen_Bradley_DF1,
        Allen_Bradley_DH485,
        Allen_Bradley_EIP_C_Logix,
        Modicon_MODBUS,
        Modicon_MODBUS_TCPIP,
        SIMATIC_S7_300_400,
        SIMATIC_S7_200,
        Telemecanique_Uni_Telway,
        GE_Fanuc_SNP
    }

    /// <summary>
    /// Source file formats, taken from the source file's extension by the front ends.
    /// </summary>
    public enum InputFormats
    {
        UNKNOWN,
        TXT,
        CSV,
        EAS,
        SCY,
        L5K,
        L5X,
        XML
    }

    /// <summary>
    /// Output formats; the labels are in OutputFormatsTypeConverter, which TypeToString finds
    /// through this attribute.
    /// </summary>
    [TypeConverter(typeof(OutputFormatsTypeConverter))]
    public enum OutputFormats
    {
        UNKNOWN,
        NONE,
        WinCCflexibleV1x,
        TIAPortalV11,
        TIAPortalV11SP1
    }

    /// <summary>
    /// HMI target of the output; the labels are in OutputTypesTypeConverter.
    /// </summary>
    public enum OutputTypes
    {
        NONE,
        HMITagsforPanels,
        HMITagsforSCADA
    }

    /// <summary>
    /// Result of the converters' checks: Go with one flag per failed check. The front ends test
    /// the passed state under four names, which are all the same value.
    /// </summary>
    [Flags]
    public enum ConverterStates
    {
        Go = 0,
        OK = Go,
        FullyFunctional = Go,
        PossibleConvert = Go,
        ConnectionTypeInvalid = 0x1,
        OutputFormatInvalid = 0x2,
        InputFormatInvalid = 0x4,
        InitializationInvalid = 0x8,
        InputStreamInvalid = 0x10,
        ConnectionOutputStreamInvalid = 0x20,
        TagOutputStreamInvalid = 0x40,
        UnsupportedTagOutputStreamInvalid = 0x80,
        AdressFormatInvalid = 0x100,
        ConnectionNameMissing = 0x200,
        SelectedCycleMissing = 0x400
    }

    /// <summary>
    /// Message levels; every Debug level sorts at or after DebugInfo, so WriteAction can drop them
    /// with one comparison.
    /// </summary>
    public enum SeverityLevels
    {
        None,
        Success,
        Info,
        Warning,
        Error,
        Abort,
        DebugInfo,
        Debug,
        DebugWarning,
        DebugError
    }

    /// <summary>
    /// Modbus register address patterns; the labels are in AdressFormatPatternsTypeConverter.
    /// </summary>
    public enum AdressFormatPatterns
    {
        UNKNOWN,
        Modbus_x_0001_x_9999,
        Modbus_x_00001_x_65535
    }

    /// <summary>
    /// What a front end sets on and calls of its tag converter (implemented by TagConverterBase).
    /// </summary>
    public interface ITagConverter
    {
        ConverterStates CanCreateConnectionOutput { get; }
        void CreateConnectionOutput(string srcFileName);
        TextWriter ConnectionOutputStream { get; set; }
        ConverterStates CanConvertTags { get; }
        bool ConvertTags();
        string ConnectionName { get; set; }
        ConnectionTypes ConnectionType { get; set; }
        string SelectedCycle { get; set; }
        IInfoOutput Info { get; set; }
        InputFormats InputFormat { get; set; }
        TextReader InputStream { get; set; }
        OutputFormats OutputFormat { get; set; }
        OutputTypes OutputType { get; set; }
        TextWriter TagsOutputStream { get; set; }
        TextWriter UnsupportedTagsOutputStream { get; set; }
        int ConvertedTags { get; set; }
        int UnsupportedTags { get; set; }
    }

    /// <summary>
    /// Receives the converters' messages (implemented by AbstractConverter).
    /// </summary>
    public interface IInfoOutput
    {
        void WriteAction(SeverityLevels level, string Action);
    }
}
