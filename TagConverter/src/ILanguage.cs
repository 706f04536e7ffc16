using System.Linq;


namespace TagConverter
{
    /// <summary>
    /// Common interface for all classes inherited from LanguageBase used for indetify all Language arguments
    /// </summary>
    internal interface ILanguage
    {
        #region P u b l i c  P r o p e r t i e s

        /// <summary>
        /// Property Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Property Code
        /// </summary>
        string Code { get; }

        #endregion
    }
}
