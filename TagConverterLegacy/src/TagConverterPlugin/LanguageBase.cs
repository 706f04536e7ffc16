/*
 * Base for languages: subclasses supply Name and Code, and ToString returns the Name.
 */
namespace TagConverterPlugin
{
    abstract class LanguageBase : ILanguage
    {
        public abstract string Name { get; }
        public abstract string Code { get; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
