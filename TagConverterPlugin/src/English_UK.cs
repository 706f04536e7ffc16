/*
 * Marks as a language, through the empty Language attribute, a British English entry with a
 * resource display name and culture code en-GB.
 */
namespace TagConverterPlugin {
    [Language]
    class English_UK : LanguageBase {
        protected English_UK() {
        }
        public override string Name { get { return Resources.Resource.LANGUAGE_ENGLISH_UK; } }
        public override string Code { get { return "en-GB"; } }
    }
}
