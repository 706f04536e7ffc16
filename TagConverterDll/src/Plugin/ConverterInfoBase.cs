using System;
using System.Drawing;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    /// <summary>
    /// Base of a converter's info class. Subclasses carry a ConverterInfo attribute with the
    /// GUID of their converter.
    /// </summary>
    public abstract class ConverterInfoBase : IConverterInfo
    {
        public Guid Id
        {
            get
            {
                object[] attributes = GetType().GetCustomAttributes(typeof(ConverterInfo), false);
                if (attributes.Length == 1)
                    return ((ConverterInfo)attributes[0]).Id;
                else
                    throw new Exception("Missing ConverterInfo Attribute");
            }
        }

        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract Image Image { get; }
        public abstract string Filter { get; }
        public abstract string FileCaption { get; }
    }
}
