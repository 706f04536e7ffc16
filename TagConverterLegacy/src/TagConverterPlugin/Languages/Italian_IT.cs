
/*
 * Defines Italian (Italy) as a LanguageBase with its display name and culture code.
 */
namespace TagConverterPlugin.Languages
{
    [Language]
    class Italian_IT : LanguageBase
    {
        protected Italian_IT() { }

        public override string Name { get { return "Italian (Italy)"; } }

        public override string Code { get { return "it-IT"; } }
    }
}
