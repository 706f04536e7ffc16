/*
 * Converts OutputFormats values to and from the display names of export formats through the
 * TypeConverter API. Unlike the other converters, parsing is case-insensitive: ConvertFrom
 * upper-cases its input with the invariant culture and then matches upper-case keys. ConvertTo
 * writes the mixed-case names, which read back correctly because of that upper-casing. Unknown or
 * empty text becomes UNKNOWN.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TagConverterLegacy
{
    public class OutputFormatsTypeConverter : TypeConverter
    {
        public static OutputFormats StringToType(string resourceText)
        {
            // A null string is not a string inside ConvertFrom, so it goes to the base converter,
            // which throws NotSupportedException.
            return ((OutputFormats)new OutputFormatsTypeConverter().ConvertFromString(resourceText));
        }
        public static string TypeToString(OutputFormats outputFormat)
        {
            // This helper asks TypeDescriptor for the converter registered for OutputFormats
            // instead of creating this class, so its output depends on which converter that
            // registration supplies.
            return TypeDescriptor.GetConverter(typeof(OutputFormats)).ConvertToString(outputFormat);
        }
        /// <summary>
        /// Reports string as a supported source, matching the only branch that ConvertFrom handles
        /// itself.
        /// </summary>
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
                OutputFormats result = OutputFormats.UNKNOWN;
                // ToUpperInvariant is called before the empty check; that is safe because the
                // is-string test has already ruled out null. Using the invariant culture keeps the
                // result independent of the current locale.
                string stringValue = (value as string).ToUpperInvariant();
                if (!string.IsNullOrEmpty(stringValue))
                {
                    switch (stringValue)
                    {
                        case "UNKNOWN":
                            result = OutputFormats.UNKNOWN;
                            break;

                        // Every key must be fully upper-case, because the input has already been
                        // upper-cased. For example, "WinCC flexible V1.x format (.csv)" becomes
                        // "WINCC FLEXIBLE V1.X FORMAT (.CSV)" and matches this case.
                        case "WINCC FLEXIBLE V1.X FORMAT (.CSV)":
                            result = OutputFormats.WinCCflexibleV1x;
                            break;

                        case "TIA PORTAL V11 FORMAT (.XLSX)":
                            result = OutputFormats.TIAPortalV11;
                            break;

                        case "TIA PORTAL V11 SP1 FORMAT (.XLSX)":
                            result = OutputFormats.TIAPortalV11SP1;
                            break;

                        default:
                            result = OutputFormats.UNKNOWN;
                            break;
                    }
                }
                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType != null) && (destinationType == typeof(string)))
            {
                String result = string.Empty;

                // A null value, or one that is not an OutputFormats, leaves the result empty, and
                // parsing an empty string gives UNKNOWN.
                if ((value != null) && (value is OutputFormats))
                {
                    OutputFormats typedValue = (OutputFormats)value;
                    switch (typedValue)
                    {
                        case OutputFormats.UNKNOWN:
                            result = "unknown";
                            break;
                        case OutputFormats.WinCCflexibleV1x:
                            // The mixed-case text here only has to match the ConvertFrom key after
                            // upper-casing, so a change to either string must keep that match.
                            result = "WinCC flexible V1.x format (.csv)";
                            break;
                        case OutputFormats.TIAPortalV11:
                            result = "TIA Portal V11 format (.xlsx)";
                            break;
                        case OutputFormats.TIAPortalV11SP1:
                            result = "TIA Portal V11 SP1 format (.xlsx)";
                            break;
                        // Any OutputFormats value without a case, such as a cast integer, is
                        // written as "unknown" and reads back as UNKNOWN.
                        default:
                            result = "unknown";
                            break;
                    }
                }

                return result;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
