/*
 * Describes Spanish as a language option: a localized display name from the resources and the
 * fixed code for Spain.
 */
using TagConverterPlugin.Resources;

namespace TagConverterPlugin.Languages
{
    [Language]
    class Spanish_SP : LanguageBase
    {
        protected Spanish_SP()
        {
        }

        public override string Name
        {
            get { return Resource.LANGUAGE_SPANISH_SP; }
        }

        public override string Code
        {
            get { return "es-ES"; }
        }
    }
}
