namespace TagConverterPlugin
{
    /// <summary>
    /// Beschreibt die Sprache.
    /// </summary>
    public interface ILanguage
    {
        /// <summary>
        /// Display name shown to the user, taken from resources.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// Culture name such as "de-DE", in language-region form.
        /// </summary>
        string Code
        {
            get;
        }
    }
}
