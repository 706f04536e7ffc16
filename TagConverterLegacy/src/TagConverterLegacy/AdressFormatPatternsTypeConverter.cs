/*
 * Translates AdressFormatPatterns values to and from fixed display strings through the
 * System.ComponentModel TypeConverter API, with two static helpers that each build a new converter
 * and call it. Parsing runs through ConvertFrom and formatting through ConvertTo, and their two
 * switch tables mirror each other, so every named value survives a round trip. Matching is exact
 * and case-sensitive, and any text the table does not know becomes UNKNOWN instead of raising an
 * error.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TagConverterLegacy
{
    public class AdressFormatPatternsTypeConverter : TypeConverter
    {
        public static AdressFormatPatterns StringToType(string resourceText)
        {
            // ConvertFromString passes the text on to ConvertFrom. A null argument is not a string
            // there, so it reaches the base converter, which throws NotSupportedException rather
            // than returning UNKNOWN.
            TypeConverter converter = new AdressFormatPatternsTypeConverter();
            return ((AdressFormatPatterns)converter.ConvertFromString(resourceText));
        }
        public static String TypeToString(AdressFormatPatterns adressFormat)
        {
            TypeConverter converter = new AdressFormatPatternsTypeConverter();
            return (converter.ConvertToString(adressFormat));
        }
        /// <summary>
        /// Reports string as a supported source, which matches the string branch in ConvertFrom;
        /// any other source type gets the base answer.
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
                // UNKNOWN is the starting value, so an empty string skips the switch and still
                // comes back as UNKNOWN.
                AdressFormatPatterns result = AdressFormatPatterns.UNKNOWN;
                string stringValue = (value as string);
                if (!string.IsNullOrEmpty(stringValue))
                {
                    switch (stringValue)
                    {
                        case "unknown":
                            result = AdressFormatPatterns.UNKNOWN;
                            break;

                        // The leading space and the run of spaces before the dots are part of the
                        // key. Input must match ConvertTo's output character for character, or it
                        // falls to the default case.
                        case " 4 digit(_x_0001   ... _x_9999)":
                            result = AdressFormatPatterns.Modbus_x_0001_x_9999;
                            break;

                        case " 5 digit(_x_00001 ... _x_65535)":
                            result = AdressFormatPatterns.Modbus_x_00001_x_65535;
                            break;
                        default:
                            result = AdressFormatPatterns.UNKNOWN;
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

                // A null value, or one that is not an AdressFormatPatterns, leaves the result
                // empty, and parsing that empty string gives UNKNOWN.
                if ((value != null) && (value is AdressFormatPatterns))
                {
                    AdressFormatPatterns typedValue = (AdressFormatPatterns)value;
                    switch (typedValue)
                    {
                        case AdressFormatPatterns.UNKNOWN:
                            result = "unknown";
                            break;
                        case AdressFormatPatterns.Modbus_x_0001_x_9999:
                            result = " 4 digit(_x_0001   ... _x_9999)";
                            break;
                        // Example round trip: Modbus_x_00001_x_65535 is written as " 5
                        // digit(_x_00001 ... _x_65535)", and the matching case in ConvertFrom
                        // reads it back as the same value.
                        case AdressFormatPatterns.Modbus_x_00001_x_65535:
                            result = " 5 digit(_x_00001 ... _x_65535)";
                            break;
                        // A value with no case here, such as an integer cast to the enum, is
                        // written as "unknown" and reads back as UNKNOWN, so its number is lost.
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
