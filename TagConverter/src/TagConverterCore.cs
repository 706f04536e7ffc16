using System;
using System.Collections.Generic;
using System.Linq;
using TagConverterDll;
using TagConverterDll.Interfaces;
using System.IO;

namespace TagConverter
{
    /// <summary>
    /// TagConverterCore class is the main class for coordinating command line command
    /// with tag converter and perform conversion accordingly.
    /// </summary>
    internal class TagConverterCore : ITagConverter
    {
        #region V a r i a b l e s

        /// <summary>
        /// Variable to hold view interface instance pointer
        /// </summary>
        private ITCPlugin tabPage;

        #endregion

        #region C o n s t r u c t o r s

        /// <summary>
        /// Constructor to initialize UI checker variable
        /// </summary>
        public TagConverterCore()
        {
            // The parameterless constructor leaves the command parser null, so the UI path must
            // never reach the error paths that print through it.
            IsUiApplication = true;
        }

        /// <summary>
        /// Construtor to initialize commandparser instance with passed parameter and update UI checker variable
        /// </summary>
        /// <param name="Parser">self explanatory</param>
        public TagConverterCore(ConsoleCommandParser Parser)
        {
            // The parser is the only source of project, output and format values, and Convert does
            // nothing while it is null.
            m_CommandParser = Parser;
            IsUiApplication = false;
        }

        #endregion

        #region P r i v a t e    P r o p e r t y    &    M e t h o d s

        /// <summary>
        /// Property IsUiApplication to identify whether the convert is intended to from UI converter or command line.
        /// </summary>
        private bool IsUiApplication
        {
            get;
            set;
        }

        /// <summary>
        /// to open .cov file with given path
        /// </summary>
        /// <param name="filename">conversion file path</param>
        /// <returns>returns view instance pointer</returns>
        public override ITCPlugin OpenCovFile(string filename)
        {
            Configuration configuration = new TagConverterDll.Configuration();

            /* Open the Candidate */
            if (configuration.Open(filename) == true)
            {
                Application.Configuration = configuration;
                /* assign view pointer instance only if the converter instance is present */
                if (Application.Configuration.Converter != null)
                {
                    // The UI build takes the windowed tab page and the command line takes the core
                    // page, both from the same converter.
                    if (IsUiApplication)
                    {
                        tabPage = Application.Configuration.Converter.TabPage;
                    }
                    else
                    {
                        tabPage = Application.Configuration.Converter.TabPageCore;
                    }
                }
            }
            else
            {
                // Only the command line constructor has a parser; the window sees the null page.
                m_CommandParser?.PrintError("Error: Unable to open conversion file, File not present. Check if proper privilege is available to run application");
            }
            // If opening fails or no converter is set, the previously held page, or null, is
            // returned unchanged.
            return tabPage;
        }

        /// <summary>
        /// Main Conversion Function, here the conversion takes place.
        /// </summary>
        public override void Convert()
        {
            if (tabPage != null && m_CommandParser != null)
            {
                /* Enable isCoreFunc */
                tabPage.IsCoreFunc = m_CommandParser.IsQuiet;

                // Paths are handed over before LoadData so that its extension and directory checks
                // apply to these values.
                tabPage.ConvertCore(m_CommandParser.ProjectFile, m_CommandParser.OutputFile);

                // The conversion thread starts only on SUCCESS, and result codes other than the
                // two handled below end here with no message.
                ERROR_CODE result = tabPage.LoadData();
                if (result == ERROR_CODE.SUCCESS)
                {
                    tabPage.ThreadStart();
                }
                else if (result == ERROR_CODE.INVALID_FILE_EXT)
                {
                    // The extension is printed as it is, so an output file without an extension
                    // shows an empty value.
                    m_CommandParser.PrintError("Error: ", "Invalid Output File Extension, Currently supported .xlsx and .xml", Path.GetExtension(m_CommandParser.OutputFile));
                }
                else if (result == ERROR_CODE.INVALID_OUTPUT_DIRECTORY)
                {
                    String filepath = Path.GetDirectoryName(m_CommandParser.OutputFile);
                    String error = filepath + " is invalid output directory";
                    m_CommandParser.PrintError("Error: ", error);
                }
            }
        }

        /// <summary>
        /// This method specifically creates or loads default configuration file to the cache, just for genation of view component.
        /// </summary>
        /// <param name="srcPath">Retrieves source file path</param>
        /// <param name="covfilepath">Retrieves conversion file path</param>
        /// <param name="projectSelection">Retrieves selected project input format as string</param>
        /// <returns></returns>
        public override IConfigurationInfo LoadConfugration(string srcPath, string covfilepath, string projectSelection)
        {
            if (covfilepath == null)
            {
                // The same temp file name is used on every run, and it is deleted first so that
                // stale settings from a previous run are never reused.
                covfilepath = Path.GetTempPath() + "default.cov";
                if (File.Exists(covfilepath))
                {
                    File.Delete(covfilepath);
                }
                // The generated path is written back so that CreateCovFile later opens this same
                // file.
                m_CommandParser.ConvFile = covfilepath;
                Console.WriteLine("Loading default conversion file {0}", covfilepath);
            }

            bool selflg = false;
            ConfigurationInfo configurationInfo = new ConfigurationInfo();
            configurationInfo.FilePath = Path.GetDirectoryName(covfilepath);
            configurationInfo.FileName = Path.GetFileName(covfilepath);
            configurationInfo.Name = Path.GetFileNameWithoutExtension(covfilepath);
            configurationInfo.SourcePath = srcPath;
            // Every plugin is scanned and there is no break, so when two converters share the
            // selected name the last one found wins.
            foreach (IPluginInfo pluginInfo in Application.Plugins.PluginInfos)
            {
                foreach (IConverterInfo converterInfo in pluginInfo.ConverterInfos)
                {
                    if (converterInfo.Name == projectSelection)
                    {
                        configurationInfo.ConverterInfo = converterInfo;
                        configurationInfo.PluginInfo = pluginInfo;
                        selflg = true;
                    }
                }
            }
            // Returning null stops CreateCovFile before it creates or saves anything.
            if (selflg == false)
            {
                Console.WriteLine();
                m_CommandParser.PrintError("Error: ", projectSelection, " Unable to load plugin.");
                return null;
            }
            return configurationInfo;
        }

        /// <summary>
        /// This method creates a virtual conversion file for an input format
        /// </summary>
        public override void CreateCovFile()
        {
            /* map that holds extensions with plugin name */
            Dictionary<string, string> InputFormatList = new Dictionary<string, string>()
            {
               { "S7", "SIMATIC STEP 7" }
            };

            // The dictionary indexer throws KeyNotFoundException for any input format other than
            // "S7"; ConsoleCommandParser.Validate refuses those before this is reached.
            if (m_CommandParser != null)
            {
                /* Get plugin name from InputFormat from commandparser */
                String pluginName = InputFormatList[m_CommandParser.InputFormat];

                /* Load configuration from file path , convfile path and plugin name */
                ConfigurationInfo = LoadConfugration(m_CommandParser.ProjectFile, m_CommandParser.ConvFile, pluginName);

                /* If configuration is successful */
                if (ConfigurationInfo != null)
                {
                    /* Instantiate new Configuration class */
                    Configuration configuration = new Configuration();

                    /* Create new Configuration with configuration info */
                    if (configuration.New(ConfigurationInfo))
                    {
                        /* Save the Configuration */
                        configuration.Save();

                        /* Open the .cov file*/
                        OpenCovFile(m_CommandParser.ConvFile);
                    }
                }
            }
        }


        /// <summary>
        /// This method just opens the selected project file
        /// </summary>
        public override void OpenPrjFile()
        {
            // Opening a project has no separate path, because it always builds and opens a fresh
            // conversion file for the chosen input format.
            Console.WriteLine("Opening Project File...");

            /* create cov file for opening specific input format in UI */
            CreateCovFile();
        }

        #endregion
    }
}
