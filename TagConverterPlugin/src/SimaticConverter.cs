/*
 * Provides a converter for SIMATIC STEP 7 project files, tied by GUID to an info class that
 * supplies its name, description, image and .s7p file filter. The converter creates its two
 * workers on first access: a tab page for interactive conversion and a plugin core for
 * file-to-file conversion. It forwards each call to one of them. The file also declares the
 * Language marker attribute and the LanguageBase class that the language entries derive from.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Siemens.Engineering;
using Siemens.Engineering.CrossReferencing;
using Siemens.Automation.TargetInterface;
using Siemens.Automation.Simatic.Classic.Utils;
using S7 = Siemens.Engineering.SW.Tags;
using UDTPT = Siemens.Engineering.HW.Features.SymbolHandling;
using TagConverterPlugin.Resources;
using TagConverterDll;
using TagConverterDll.Interfaces;


namespace TagConverterPlugin {
    [Converter("F9168C5E-CEB2-4faa-B6BF-329BF39FA1E6")]
    internal sealed class SimaticConverter : ConverterBase {
        /// <summary>
        /// A disposed page is replaced, so reading this after the page has been closed yields a
        /// fresh one.
        /// </summary>
        public override TagConverterDll.ITCPlugin TabPage {
            get {
                if ( m_TabPage == null || m_TabPage.IsDisposed )
                    m_TabPage = new SimaticTabPage();
                return m_TabPage;
            }
        }
        public override TagConverterDll.ITCPlugin TabPageCore {
            get {
                // The core is created once and then kept for as long as this converter exists.
                if ( m_PluginCore == null )
                    m_PluginCore = new SimaticPluginCore(null);
                return m_PluginCore;
            }
        }
        /// <summary>
        /// Returns false when no live tab page exists. It never creates one itself.
        /// </summary>
        public override bool Convert() {
            bool bResult = false;
            if ( m_TabPage != null && !m_TabPage.IsDisposed )
                bResult = m_TabPage.Convert();
            return bResult;
        }
        /// <summary>
        /// Does nothing until TabPageCore has been read. LoadData and ThreadStart use m_PluginCore
        /// without a null check, so they also need TabPageCore to have been read first.
        /// </summary>
        public override void ConvertCore(string srcfile, string outfile) {
            if ( m_PluginCore != null )
                m_PluginCore.ConvertCore(srcfile, outfile);
        }
        public override ERROR_CODE LoadData() {
            return m_PluginCore.LoadData();
        }
        public override void ThreadStart() {
            m_PluginCore.ThreadStart();
        }

        #region [-- Members of ConverterBase --]
        private SimaticPluginCore m_PluginCore = null;
        private SimaticTabPage    m_TabPage    = null;

        #endregion [-- Members of ConverterInfoBase --]
        #region [-- Converter Class --]
        /// <summary>
        /// Carries the same GUID as SimaticConverter's Converter attribute.
        /// </summary>
        [ConverterInfo("F9168C5E-CEB2-4faa-B6BF-329BF39FA1E6")]
        internal sealed class SimaticConverterInfo : ConverterInfoBase {
            public override string Name        { get { return Resources.Resource.SIMATIC_NAME; } }
            public override string Description { get { return Resources.Resource.SIMATIC_DESCRIPTION; } }
            public override Image  Image       { get { return Resources.Resource.SIMATIC_IMAGE; } }
            /// <summary>
            /// Uses the file dialog filter form "description|pattern".
            /// </summary>
            public override string Filter      { get { return "SIMATIC STEP 7 project|*.s7p"; } }
            public override string FileCaption { get { return "TagConverterS7FileCaption"; } }
        }
       #endregion [-- ConverterInfo Class --]
    }

    #region [-- Language definition --]
    class Language : Attribute {
    }

    abstract class LanguageBase : ILanguage {
        abstract public string Name { get; }
        abstract public string Code { get; }
        /// <summary>
        /// Returns the display name wherever a language is turned into text.
        /// </summary>
        public override string ToString() { return Name; }
    }

    #endregion [--Language definition --]
}
