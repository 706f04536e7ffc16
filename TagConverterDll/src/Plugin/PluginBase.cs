using System;
using System.Reflection;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    /// <summary>
    /// Base of a plug-in class. Subclasses carry a Plugin attribute; the converters are the
    /// types with a Converter attribute in the plug-in's own assembly.
    /// </summary>
    public abstract class PluginBase : IPlugin
    {
        public Guid Id
        {
            get
            {
                object[] attributes = GetType().GetCustomAttributes(typeof(Plugin), false);
                if (attributes.Length == 1)
                    return ((Plugin)attributes[0]).Id;
                else
                    throw new Exception("Missing Plugin Attribute");
            }
        }

        /// <summary>
        /// Creates a new instance of the converter type whose Converter attribute has this id.
        /// </summary>
        public bool Lookup(Guid id, out IConverter converter)
        {
            converter = null;
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                object[] attributes = type.GetCustomAttributes(typeof(Converter), false);
                if (attributes.Length == 1 && ((Converter)attributes[0]).Id.Equals(id))
                {
                    ConstructorInfo constructor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new Type[] { }, null);
                    if (constructor != null)
                    {
                        converter = constructor.Invoke(new object[] { }) as IConverter;
                        if (converter != null)
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
