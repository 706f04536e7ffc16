using System;
using System.Drawing;
using System.Collections.Generic;

namespace TagConverterDll.Interfaces
{
    
    public interface IApplication
    {
        IPlugins            Plugins        { get; }
        IConfiguration      Configuration  { get; set; }
        IMessageLog         MessageLog     { get; }
    }

    public interface IMainFormComm
    {
        string StatusText { get; set; }
        bool IsConverstionSuccess { get; set; }
    }

    public interface IMessage
    {
        MessageStateEnum    State           { get; }
        string              Text            { get; }
        /// <summary>
        /// This is the time recorded when the message was made.
        /// </summary>
        DateTime            DateTime        { get; }
    }

    public interface IMessageLog
    {
        void Log(MessageStateEnum state, string text);
        void Clear();
        event MessageLogged OnMessageLogged;        
    }

    public interface IConfiguration
    {
        string              Name                { get; }
        string              FileName            { get; }
        string              FilePath            { get; }
        string              FileExtension       { get; }
        string              SourcePath          { get; set; }

        IConverter          Converter           { get; }
        /// <summary>
        /// Set when the configuration changes, and expected to be cleared after a successful Save
        /// or SaveAs.
        /// </summary>
        bool                IsModified          { get; set; }

        bool Open(string fileName);
        bool Close();
        bool Save();
        bool SaveAs(string fileName);
    }

    public interface IConfigurationInfo
    {
        string              Name                { get; }
        string              FileName            { get; }
        string              FilePath            { get; }
        string              SourcePath          { get; set; }

        IPluginInfo         PluginInfo          { get; }
        IConverterInfo      ConverterInfo       { get; }
    }

    public interface IConverter
    {
        Guid                Id                  { get; }
        ITCPlugin           TabPage             { get; }
        ITCPlugin           TabPageCore         { get; }

        /// <summary>
        /// Converts srcfile and writes the result to outfile.
        /// </summary>
        void ConvertCore(string srcfile, string outfile);
        ERROR_CODE LoadData();
        void ThreadStart();
        bool Convert();
    }

    public interface IConverterInfo
    {
        Guid                Id                  { get; }
        string              Name                { get; }
        string              Description         { get; }
        Image               Image               { get; }
        string              Filter              { get; }
        string              FileCaption         { get; }
    }

    public interface IPlugin
    {
        Guid                Id                  { get; }

        /// <summary>
        /// Follows the TryGet pattern: returns false when the id is unknown, and the out value is
        /// then not meant to be used.
        /// </summary>
        bool Lookup(Guid id, out IConverter converter);
    }

    public interface IPluginInfo
    {
        Guid                Id                  { get; }
        IConverterInfo[]    ConverterInfos      { get; }

        /// <summary>
        /// Same TryGet pattern as IPlugin.Lookup: returns false when no converter info has this id.
        /// </summary>
        bool Lookup(Guid id, out IConverterInfo ConverterInfo);

        bool                IsSupported         { get; }
    }

    public interface IPlugins
    {
        IPluginInfo[]       PluginInfos         { get; }

        /// <summary>
        /// The two overloads differ only by their out type, so the caller selects one by the type
        /// of the variable it passes.
        /// </summary>
        bool Lookup(Guid id, out IPlugin plugin);
        bool Lookup(Guid id, out IPluginInfo pluginInfo);
    }
    

	/// <summary>
	/// Errors that can be reported by the worker
	/// </summary>
	public enum ERROR_CODE : int
	{
		/// <summary>
		/// SUCCESS is 0, the default value of the enum, so an ERROR_CODE that is never set still
		/// reads as success.
		/// </summary>
		SUCCESS,
		WRONG_FILE_EXTENSION,
		NULL_FILE,
		NO_DIR_PRESENT,
		// Names used by TagConverter and the SIMATIC STEP 7 plug-in for the same codes
		Okay = SUCCESS,
		INVALID_FILE_EXT = WRONG_FILE_EXTENSION, InvalidExtension = WRONG_FILE_EXTENSION,
		INVALID_OUTPUT_DIRECTORY = NO_DIR_PRESENT, InvalidDirectory = NO_DIR_PRESENT
	};

    internal interface ICommandParser
    {
        bool ParseArgs();
        ICommandParser AppendArg(string shortform, string longform, string description);
        void PrintHelp();
        bool ValidateCommandInput();
    }

    public interface IConvertionProgress
    {
        /// <summary>
        /// value defaults to 0, so the bar starts empty unless a start position is given.
        /// </summary>
        void ResetPB_Cbf(string Capt, int Count, int value = 0);
        void UpdatePBCaption_Cbf(PROGRESS_TYPE type, string name);
        void ClosePB_Cbf();
        /// <summary>
        /// Level is passed on unchanged to ILogTarget.Log, which takes the same Level argument.
        /// </summary>
        void LogToParent_Cbf(string MessageIdentifier, List<string> Params,int Level);
    }
    
    /// <summary>
    /// Defines the message state and used throughout the application for Log
    /// purposes plus the output Rich Text Box in the main window.
    /// </summary>
    public enum MessageStateEnum
    {
        /// <summary>
        /// The order of these states sets their integer values, so any code that compares them as
        /// numbers depends on it.
        /// </summary>
        Information,
        Success,
        Warning,
        Error
    }

    public interface ILogTarget
    {
        void Log(string Message,int Level);
        void Log(string MessageIdentifier,string Params,int Level);
    }

    /// <summary>
    /// Define the enum for PROGRESSing through the application and to be
    /// used inconjuction with the StatusBar and the Progress Window.
    /// </summary>
    public enum PROGRESS_TYPE
    {
        CAP_COV,
        CAP_COV2,
        CAP_WRITE,
        CAP_SAVE,
        CAP_SAVE_XML,
        /// <summary>
        /// This is the value that XlsxOutput.SaveFile returns after an xlsx file is saved.
        /// </summary>
        CAP_SAVE_XLSL,
        // Names used by the SIMATIC STEP 7 plug-in for the same steps
        variable = CAP_COV, postprocessVarTags = CAP_COV2, exportTags = CAP_WRITE,
        CSV = CAP_SAVE, XML = CAP_SAVE_XML, BMP = CAP_SAVE_XLSL
    }

    /// <summary>
    /// Interface used by the Plug-in Converters 
    /// </summary>
    public interface IConverterTabPage
    {
        /// <summary>
        /// Gets the value indicating whether files have changed and if
        /// they need saving.
        /// </summary>
        bool    IsModified      { get; }
        /// <summary>
        /// Gets or sets the language of the plugin
        /// </summary>
        string  Language        { get; set;  }
        /// <summary>
        /// Open a configuration file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool    Open(string fileName);
        /// <summary>
        /// Save all the settings to a file.
        /// Files may be saved anywhere on the drive.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool    Save(string fileName);
        /// <summary>
        /// Convert all files with the stipulated settings
        /// </summary>
        /// <returns></returns>
        bool    Convert();
    }

    /// <summary>
    /// Raised through IMessageLog.OnMessageLogged. The sender is passed so one handler can serve
    /// several logs.
    /// </summary>
    public delegate void MessageLogged(IMessageLog messageLog, MessageLogEventArgs e);
}
