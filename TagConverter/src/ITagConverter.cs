using System;
using TagConverterDll;
using TagConverterDll.Interfaces;

namespace TagConverter
{
    /// <summary>
    /// ITagConverter class is the base class for Tag Converter functionality, and
    /// can be used by both the command line version of the tag converter
    /// and the UI based tag converter.
    /// It has a collection of virtual methods which can be overridden by derived classes.
    /// </summary>
    public abstract class ITagConverter
    {
        #region P u b l i c  P r o p e r t i e s

        /// <summary>
        /// Property Application
        /// </summary>
        public IApplication Application
        {
            // Every converter instance shares the one Application singleton, so a configuration
            // assigned through one instance is seen by all of them.
            get { return TagConverterDll.Application.Instance; }
        }

        #endregion

        #region P r o t e c t e d    P r o p e r t i e s

        /// <summary>
        /// Property ConsoleCommandParser
        /// </summary>
        protected ConsoleCommandParser m_CommandParser { get; set; }

        /// <summary>
        /// Property ConfigurationInfo
        /// </summary>
        protected IConfigurationInfo ConfigurationInfo { get; set; }

        #endregion

        #region P u b l i c   M e t h o d

        /// <summary>
        /// This method opens the .cov conversion file
        /// </summary>
        /// <param name="filename">Retrieves output file path</param>
        /// <returns>ITCPlugin class pointer</returns>
        public virtual ITCPlugin OpenCovFile(string filename)
        {
            // The base class opens nothing and returns null, so a derived class must override this
            // before Convert can find a view to run.
            return null;
        }

        /// <summary>
        /// This method loads the given configuration awith source path and project conversion file
        /// </summary>
        /// <param name="srcPath">Retrieves source file path</param>
        /// <param name="covfilepath">Retrieves conversion file path</param>
        /// <param name="projectSelection">Retrieves selected project input format as string</param>
        /// <returns>Configuartion interface class for further loading</returns>
        public virtual IConfigurationInfo LoadConfugration(string srcPath, string covfilepath, string projectSelection)
        {
            // Returning null here is the failure signal that CreateCovFile checks, so overrides
            // should return null rather than throw when no plugin matches.
            return null;
        }

        /// <summary>
        /// Core Conversion Function
        /// </summary>
        public virtual void Convert()
        {
        }

        /// <summary>
        /// Function to create to cov conversion file with given project path and cov file path.
        /// </summary>
        public virtual void CreateCovFile()
        {
        }

        /// <summary>
        /// Function to open project file
        /// </summary>
        public virtual void OpenPrjFile()
        {
        }

        #endregion
    }
}
