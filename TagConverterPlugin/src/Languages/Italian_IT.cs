/*
 * Describes Italian as a language option, pairing a display name from the resources with a fixed
 * culture code.
 */
using TagConverterPlugin.Resources;

namespace TagConverterPlugin.Languages
{
    [Language]
    class Italian_IT : LanguageBase
    {
        protected Italian_IT()
        {
        } 

        public override string Name
        {
            get { return Resource.LANGUAGE_ITALIAN_IT; }
        }

        #region ILanguage Members
        /// <summary>
        /// Culture code in language-region form.
        /// </summary>
        public override string Code
        {
            get { return "it-IT"; }
        }
        #endregion
    }
}
