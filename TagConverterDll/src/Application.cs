/*
 * Holds one shared application object that hands out the plugin registry, the message log and a
 * settable configuration; the log is built with the object, the plugin registry only on first
 * read.
 */
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    public class Application : IApplication
    {
        private IPlugins m_Plugins;

        private static Application g_Application;

        public Application()
        {
            MessageLog = new MessageLog();
        }

        public IPlugins Plugins
        {
            get
            {
                if(m_Plugins==null)
                {
                    m_Plugins = new Plugins();
                }
                return m_Plugins;
            }
        }

        public IMessageLog MessageLog
        {
            get;
            private set;
        }

        public IConfiguration Configuration { get; set; }

        /// <summary>
        /// Created on first read and then reused, so every caller of Instance shares one log and
        /// one plugin registry.
        /// </summary>
        public static IApplication Instance
        {
            get
            {
                if(g_Application==null)
                {
                    g_Application = new Application();
                }
                return g_Application;
            }
        }
    }
}
