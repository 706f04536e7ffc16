namespace TagConverterPlugin {
    [Language]
    class French_FR : LanguageBase {
        /// <summary>
        /// Protected constructor: instances are expected to come through the Language attribute
        /// lookup.
        /// </summary>
        protected French_FR() {
        }
        public override string Name { get { return Resources.Resource.LANGUAGE_FRENCH_FR; } }
        public override string Code { get { return "fr-FR"; } }
    }

}
