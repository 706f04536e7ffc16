/*
 * Describes German as a language option: its display name comes from the resource strings, and its
 * culture code is fixed.
 */
using TagConverterPlugin.Resources;

namespace TagConverterPlugin
{
    [Language]
    class German_GER : LanguageBase
    {
        protected German_GER()
        {
        }

        public override string Name
        {
            get { return Resource.LANGUAGE_GERMAN_GER; }
        }

        public override string Code
        {
            get { return "de-DE"; }
        }
    }
}
