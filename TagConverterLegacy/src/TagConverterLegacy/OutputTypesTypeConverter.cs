/*
 * Converts between OutputTypes values and the labels shown in the output type combo box, in both
 * directions. StringToType and TypeToString each create a new converter and call it. Any label
 * other than the two known ones reads back as NONE, and any value other than the two known ones is
 * written as "none", so a round trip of NONE returns NONE.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TagConverterLegacy
{
    /// <summary>
    /// Maps OutputTypes to the labels of the output type combo box (AbstractConverter resources
    /// OutputTypeCombo.Items and .Items1) and back; both switches must use the same labels.
    /// </summary>
    public class OutputTypesTypeConverter : TypeConverter
    {
        public static OutputTypes StringToType(string resourceText)
        {
            TypeConverter converter = new OutputTypesTypeConverter();
            // Goes through ConvertFrom below: an exact label gives its type, and any other string,
            // such as "none" or a label with different case, gives NONE.
            return ((OutputTypes)converter.ConvertFromString(resourceText));
        }
        public static String TypeToString(OutputTypes outputType)
        {
            TypeConverter converter = new OutputTypesTypeConverter();
            return (converter.ConvertToString(outputType));
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // NONE is what a string that matches neither case returns, because the switch
                // compares the whole text exactly.
                OutputTypes result = OutputTypes.NONE;
                switch (value as string)
                {
                    case "HMI tags for Panels (WinCC Runtime Advanced)":
                        result = OutputTypes.HMITagsforPanels;
                        break;
                    case "HMI tags for SCADA (WinCC Runtime Professional)":
                        result = OutputTypes.HMITagsforSCADA;
                        break;
                }
                return result;
            }
            // Values that are not strings go to the base TypeConverter, which does not convert
            // them.
            return base.ConvertFrom(context, culture, value);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType != null) && (destinationType == typeof(string)))
            {
                String result = string.Empty;
                // A null value or a value that is not an OutputTypes keeps the empty string
                // instead of "none".
                if ((value != null) && (value is OutputTypes))
                {
                    switch ((OutputTypes)value)
                    {
                        case OutputTypes.HMITagsforPanels:
                            result = "HMI tags for Panels (WinCC Runtime Advanced)";
                            break;
                        case OutputTypes.HMITagsforSCADA:
                            result = "HMI tags for SCADA (WinCC Runtime Professional)";
                            break;
                        // NONE and every other member not listed above give "none", which
                        // StringToType turns back into NONE.
                        default:
                            result = "none";
                            break;
                    }
                }
                return result;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
