using System;
using System.IO;
using System.Windows.Forms;
using TagConverterDll;
using TagConverterDll.Interfaces;
using TagConverterLegacy;
using GlobalResources = ModbusPlugin.Resources.GlobalResources;

namespace TagConverterPlugin
{
    /// <summary>
    /// Tab page of the legacy converter: hosts the front end whose IsMyFileType accepts the source
    /// file of the configuration, and does what the old main window did for it (log target, source
    /// file, connection name, destination folder, xlsx file names, start enabled). Its settings
    /// are kept in the conversion file through ModbusSettings.
    /// </summary>
    internal sealed class LegacyTabPage : ITCPlugin, ILogTarget
    {
        private readonly AbstractConverter m_FrontEnd;
        private readonly string m_SourceFile;
        private readonly ModbusSettings m_Settings = new ModbusSettings();

        public LegacyTabPage()
        {
            IConfiguration configuration = TagConverterDll.Application.Instance.Configuration;
            m_SourceFile = configuration != null ? configuration.SourcePath : null;
            m_FrontEnd = FrontEndFor(m_SourceFile);
            if (m_FrontEnd == null)
            {
                Log(GlobalResources.BadSourceFile + " " + m_SourceFile, (int)MessageStateEnum.Error);
                return;
            }
            m_FrontEnd.LogTarget = this;
            m_FrontEnd.SetSrcFile(m_SourceFile);
            m_FrontEnd.SetConnectionName(configuration.Name);
            string destination = String.IsNullOrEmpty(configuration.FilePath) ? Path.GetDirectoryName(m_SourceFile) : configuration.FilePath;
            m_FrontEnd.DestinationPath = m_FrontEnd.textDestination.Text = destination;
            m_FrontEnd.EnableStart(true);
            // the front end's controls have fixed places; a smaller window scrolls
            AutoScroll = true;
            Controls.Add(m_FrontEnd);
        }

        /// <summary>
        /// Asks each front end in turn whether it takes the file, as the old main window did; the
        /// ASCII front end comes last, because it takes every .TXT the two others refuse.
        /// </summary>
        internal static AbstractConverter FrontEndFor(string sourceFile)
        {
            if (String.IsNullOrEmpty(sourceFile) || !File.Exists(sourceFile))
                return null;
            Func<AbstractConverter>[] frontEnds = {
                () => new Modbus(), () => new Telemecanique(), () => new ABL5k(), () => new ABL5x(), () => new AB() };
            foreach (Func<AbstractConverter> create in frontEnds)
            {
                AbstractConverter frontEnd = create();
                if (frontEnd.IsMyFileType(sourceFile))
                    return frontEnd;
                frontEnd.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Starts the hosted front end's conversion, as its Start button does.
        /// </summary>
        public override bool Convert()
        {
            if (m_FrontEnd == null)
            {
                Log(GlobalResources.BadSourceFile + " " + m_SourceFile, (int)MessageStateEnum.Error);
                return false;
            }
            m_FrontEnd.Do_btStart_Click(this, EventArgs.Empty);
            return true;
        }

        public override bool Open(string fileName)
        {
            if (!m_Settings.Load(fileName))
                return false;
            if (m_FrontEnd == null)
                return true;
            ModbusSettings.Node node = m_Settings["Settings"]["Legacy"];
            string value = node.GetAttribute("ConnectionName");
            if (value.Length > 0)
                m_FrontEnd.SetConnectionName(value);
            value = node.GetAttribute("Destination");
            if (value.Length > 0)
                m_FrontEnd.DestinationPath = m_FrontEnd.textDestination.Text = value;
            value = node.GetAttribute("OutputFormat");
            if (value.Length > 0)
                m_FrontEnd.OutputFormat = OutputFormatsTypeConverter.StringToType(value);
            SelectText(m_FrontEnd.comboConnection, node.GetAttribute("Connection"));
            SelectText(m_FrontEnd.comboCycle, node.GetAttribute("Cycle"));
            SelectText(m_FrontEnd.comboCommentLang, node.GetAttribute("CommentLanguage"));
            if (m_FrontEnd is Modbus)
                SelectText((m_FrontEnd as Modbus).comboAddressFormat, node.GetAttribute("AddressFormat"));
            if (m_FrontEnd is AB && node.GetAttribute("IgnoreStatus").Length > 0)
                (m_FrontEnd as AB).checkStatus.Checked = node.GetAttribute("IgnoreStatus") == bool.TrueString;
            return true;
        }

        public override bool Save(string fileName)
        {
            if (m_FrontEnd != null)
            {
                ModbusSettings.Node node = m_Settings["Settings"]["Legacy"];
                node.SetAttribute("ConnectionName", m_FrontEnd.textConnection.Text);
                node.SetAttribute("Destination", m_FrontEnd.textDestination.Text);
                node.SetAttribute("OutputFormat", OutputFormatsTypeConverter.TypeToString(m_FrontEnd.OutputFormat));
                node.SetAttribute("Connection", m_FrontEnd.comboConnection.Text);
                node.SetAttribute("Cycle", m_FrontEnd.comboCycle.Text);
                node.SetAttribute("CommentLanguage", m_FrontEnd.comboCommentLang.Text);
                if (m_FrontEnd is Modbus)
                    node.SetAttribute("AddressFormat", (m_FrontEnd as Modbus).comboAddressFormat.Text);
                if (m_FrontEnd is AB)
                    node.SetAttribute("IgnoreStatus", (m_FrontEnd as AB).checkStatus.Checked.ToString());
            }
            return m_Settings.Save(fileName);
        }

        private static void SelectText(ComboBox combo, string text)
        {
            if (text.Length > 0 && combo.Items.Contains(text))
                combo.Text = text;
        }

        /// <summary>
        /// Messages of the front end go to the program's message log: level 0 is information, 3 an
        /// error, 1 and 2 (the unsupported tags) warnings.
        /// </summary>
        public void Log(string Message, int Level)
        {
            MessageStateEnum state = Level <= 0 ? MessageStateEnum.Information : (Level >= 3 ? MessageStateEnum.Error : MessageStateEnum.Warning);
            TagConverterDll.Application.Instance.MessageLog.Log(state, Message);
        }

        /// <summary>
        /// The identifier is looked up in the plug-in's Resource strings (the identifier itself
        /// when absent); the parameter follows it.
        /// </summary>
        public void Log(string MessageIdentifier, string Params, int Level)
        {
            // Every run, by the front end's Start button or by Convert, logs this first: the
            // workbook names are set then, from the connection name and folder the run uses (a
            // WinCC flexible run clears them).
            if (MessageIdentifier == "S7Log_ConversionStarted")
            {
                string connection = m_FrontEnd.textConnection.Text.Replace("\\", "");
                m_FrontEnd.xlsxTagFileName = Path.Combine(m_FrontEnd.textDestination.Text, connection + "_Tags.xlsx");
                m_FrontEnd.xlsxErrTagFileName = Path.Combine(m_FrontEnd.textDestination.Text, connection + "_Unsupported.xlsx");
            }
            string text = ModbusPlugin.Resources.Resource.ResourceManager.GetString(MessageIdentifier) ?? MessageIdentifier;
            Log(String.IsNullOrEmpty(Params) ? text : text + " " + Params, Level);
        }
    }
}
