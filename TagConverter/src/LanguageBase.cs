namespace TagConverter
{
    /// <summary>
    /// The LanguageBase is the very first class, which has to be inherited by one of the
    /// phrase classes. Language base requires the Name- and Code-property as the minimal
    /// value set for controlling the languages.
    /// </summary>
    internal abstract class LanguageBase : ILanguage
    {
        #region p u b l i c   P r o p r e t i e s

        /// <summary>
        /// Gets the language name.
        /// </summary>
        public abstract string Name
        {
            // Each derived phrase class must return a non-null name, because ToString hands it
            // straight to whatever displays the language.
            get;
        }

        /// <summary>
        /// Gets the language code.
        /// </summary>
        public abstract string Code
        {
            get;
        }

        #endregion

        #region C o n s t r u c t o r s

        /// <summary>
        /// Initializes a new instance of the LanguageBase class.
        /// </summary>
        protected LanguageBase()
        {
        }

        #endregion

        #region F o r m a t t i n g

        /// <summary>
        /// Formats this language as a string.
        /// </summary>
        /// <returns>The name of this language.</returns>
        public override string ToString()
        {
            // Name doubles as the display text, so any list or combo box that shows languages
            // shows Name, and Code never appears there.
            return Name;
        }

        #endregion
    }
}
