using System;
using System.Drawing;
using TagConverterDll;
using TagConverterDll.Interfaces;

namespace TagConverterPlugin
{
    /// <summary>
    /// Registers the legacy converters (Modbus, Telemecanique, Allen-Bradley L5K, L5X and ASCII)
    /// with the program. The same GUID is used on the PluginInfo class below.
    /// </summary>
    [Plugin("3C1E6A52-7B0D-4F4B-9E2A-5A0C1D7E9B41")]
    internal sealed class LegacyPlugin : PluginBase
    {
        public LegacyPlugin()
        {
        }

        [PluginInfo("3C1E6A52-7B0D-4F4B-9E2A-5A0C1D7E9B41")]
        internal sealed class LegacyPluginInfo : PluginInfoBase
        {
        }
    }

    /// <summary>
    /// One converter for the five legacy front ends; its tab page hosts the front end that takes
    /// the source file.
    /// </summary>
    [Converter("3C1E6A52-7B0D-4F4B-9E2A-5A0C1D7E9B42")]
    internal sealed class LegacyConverter : ConverterBase
    {
        private LegacyTabPage m_TabPage = null;

        public override ITCPlugin TabPage
        {
            get
            {
                if (m_TabPage == null || m_TabPage.IsDisposed)
                    m_TabPage = new LegacyTabPage();
                return m_TabPage;
            }
        }

        /// <summary>
        /// The command line converts only STEP 7 projects, so there is no core page.
        /// </summary>
        public override ITCPlugin TabPageCore { get { return null; } }

        public override bool Convert()
        {
            return m_TabPage != null && !m_TabPage.IsDisposed && m_TabPage.Convert();
        }

        public override void ConvertCore(string srcfile, string outfile)
        {
        }

        public override ERROR_CODE LoadData()
        {
            return ERROR_CODE.SUCCESS;
        }

        public override void ThreadStart()
        {
        }

        [ConverterInfo("3C1E6A52-7B0D-4F4B-9E2A-5A0C1D7E9B42")]
        internal sealed class LegacyConverterInfo : ConverterInfoBase
        {
            public override string Name        { get { return ModbusPlugin.Resources.Resource.SIMATIC_NAME; } }
            public override string Description { get { return ModbusPlugin.Resources.Resource.SIMATIC_DESCRIPTION; } }
            public override Image  Image       { get { return ModbusPlugin.Resources.Resource.SIMATIC_IMAGE; } }
            /// <summary>
            /// The files the five front ends take: .TXT (Modbus, Telemecanique, AB ASCII), .CSV and
            /// .EAS (AB ASCII), .L5K and .L5X.
            /// </summary>
            public override string Filter      { get { return "Legacy tag lists (*.txt, *.csv, *.eas, *.l5k, *.l5x)|*.txt;*.csv;*.eas;*.l5k;*.l5x;*.TXT;*.CSV;*.EAS;*.L5K;*.L5X"; } }
            public override string FileCaption { get { return "Open tag list"; } }
        }
    }
}
