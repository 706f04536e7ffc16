/*
 * Describes US English as a language option: a localized display name from the resources and a
 * fixed culture code.
 */
using TagConverterPlugin.Resources;

namespace TagConverterPlugin
{
    [Language]
    class English_US : LanguageBase
    {
        protected English_US()
        {
        }

        public override string Name
        {
            get { return Resource.LANGUAGE_ENGLISH_US; }
        }

        public override string Code
        {
            get { return "en-US"; }
        }
    }
}
