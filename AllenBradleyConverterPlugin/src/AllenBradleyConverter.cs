/*
 * Plug-in entry point for converting Allen-Bradley L5X exports, tagged with an id that its nested
 * info class repeats. The converter's work runs through its page: TabPage creates the page on
 * demand, and Convert hands the conversion to that page. ConvertCore, LoadData and ThreadStart do
 * nothing beyond reporting success. The info class supplies the name, description, image and
 * open-file filter.
 */
using System.Drawing;
using TagConverterDll;
using TagConverterDll.Interfaces;

namespace AllenBradleyConverterPlugin
{
    [Converter("9BCB2EC5-66DD-4FE9-95F9-27588F6B96C7")]
    internal sealed class AllenBradleyConverter : ConverterBase
    {
        public override TagConverterDll.ITCPlugin TabPage
        {
            get
            {
                // A disposed page cannot be shown again, so a new one is built; its checks and
                // options stay empty until it is opened again.
                if (m_TabPage == null || m_TabPage.IsDisposed)
                    m_TabPage = new AllenBradleyTabPage();
                return m_TabPage;
            }
        }

        /// <summary>
        /// The command line converts only STEP 7 projects, so there is no core page.
        /// </summary>
        public override TagConverterDll.ITCPlugin TabPageCore
        {
            get { return null; }
        }

        public override bool Convert()
        {
            bool bResult = false;
            // Returns false if TabPage was never read or the page has since been disposed.
            if (m_TabPage != null && !m_TabPage.IsDisposed)
                bResult = m_TabPage.Convert();
            return bResult;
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

        private AllenBradleyTabPage m_TabPage = null;

        [ConverterInfo("9BCB2EC5-66DD-4FE9-95F9-27588F6B96C7")]
        internal sealed class AllenBradleyConverterInfo : ConverterInfoBase
        {
            public override string Name        { get { return Resources.Resource.AB_NAME; } }
            public override string Description { get { return Resources.Resource.AB_DESCRIPTION; } }
            public override Image  Image       { get { return Resources.Resource.AB_IMAGE; } }
            /// <summary>
            /// File dialog filter, description then patterns joined by ';', both letter cases
            /// given.
            /// </summary>
            public override string Filter      { get { return "Allen-Bradley L5X export|*.L5X;*.l5x"; } }
            public override string FileCaption { get { return "TagConverterABFileCaption"; } }
        }
    }
}
