
/*
 * Defines US English as a LanguageBase, supplying its display name and culture code.
 */
namespace TagConverterPlugin
{
    [Language]
    class English_US : LanguageBase
    {
        protected English_US() { }

        public override string Name { get { return "English (United States)"; } }

        public override string Code { get { return "en-US"; } }
    }
}
