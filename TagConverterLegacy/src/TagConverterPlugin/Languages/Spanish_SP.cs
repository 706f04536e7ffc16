/*
 * Language-attributed entry giving the Spanish (Spain) name and es-ES code; its constructor is
 * protected.
 */
namespace TagConverterPlugin.Languages
{
    [Language]
    class Spanish_SP : LanguageBase
    {
        protected Spanish_SP() { }

        public override string Name
        {
            get { return "Spanish (Spain)"; }
        }

        public override string Code
        {
            get { return "es-ES"; }
        }
    }
}
