/*
 * Converts ConnectionTypes values to and from human-readable protocol names for the TypeConverter
 * API, with static helpers that create a converter per call. ConvertFrom looks up a name in a
 * string switch and ConvertTo runs the reverse switch. The two tables must stay in step: adding an
 * enum member needs a case in both, or the new member is written as, or read back as, "unknown".
 * Comparison is exact and case-sensitive, and an empty or unrecognised name gives UNKNOWN instead
 * of an exception.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TagConverterLegacy
{
    public class ConnectionTypesTypeConverter : TypeConverter
    {
        public static ConnectionTypes StringToType(string resourceText)
        {
            // The cast assumes ConvertFrom returned a ConnectionTypes. That holds for any non-null
            // string, but null is passed on to the base converter, which throws
            // NotSupportedException.
            TypeConverter converter = new ConnectionTypesTypeConverter();
            return ((ConnectionTypes)converter.ConvertFromString(resourceText));
        }
        public static String TypeToString(ConnectionTypes connectionType)
        {
            TypeConverter converter = new ConnectionTypesTypeConverter();
            // ConvertToString sends the boxed enum through ConvertTo with string as the
            // destination, so the result is one of the names in the table below.
            return (converter.ConvertToString(connectionType));
        }
        /// <summary>
        /// Only string gets a yes here, because ConvertFrom has a real branch for strings alone;
        /// other source types get whatever the base TypeConverter reports.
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
                // Pre-set to UNKNOWN so that an empty string, which skips the switch, still
                // returns a defined value.
                ConnectionTypes result = ConnectionTypes.UNKNOWN;
                string stringValue = (value as string);
                if (!string.IsNullOrEmpty(stringValue))
                {
                    // A plain C# string switch compares ordinally, so "allen bradley df1" or a
                    // name with extra spaces does not match and falls to the default.
                    switch (stringValue)
                    {
                        case "unknown":
                            result = ConnectionTypes.UNKNOWN;
                            break;
                        case "Allen Bradley DF1":
                            result = ConnectionTypes.Allen_Bradley_DF1;
                            break;
                        case "Allen Bradley DH485":
                            result = ConnectionTypes.Allen_Bradley_DH485;
                            break;
                        case "Allen Bradley E/IP ControlLogix":
                            result = ConnectionTypes.Allen_Bradley_EIP_C_Logix;
                            break;
                        // The text says "RTU" but the member is Modicon_MODBUS, so a lookup has to
                        // use this exact string and not the member name.
                        case "Modicon MODBUS RTU":
                            result = ConnectionTypes.Modicon_MODBUS;
                            break;
                        case "Modicon MODBUS TCP/IP":
                            result = ConnectionTypes.Modicon_MODBUS_TCPIP;
                            break;
                        case "SIMATIC S7 300/400":
                            result = ConnectionTypes.SIMATIC_S7_300_400;
                            break;
                        case "SIMATIC S7 200":
                            result = ConnectionTypes.SIMATIC_S7_200;
                            break;
                        case "Telemecanique Uni-Telway":
                            result = ConnectionTypes.Telemecanique_Uni_Telway;
                            break;
                        case "GE Fanuc SNP":
                            result = ConnectionTypes.GE_Fanuc_SNP;
                            break;
                        default:
                            result = ConnectionTypes.UNKNOWN;
                            break;
                    }
                }
                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only string is handled here; a null destination or any other type goes to the base
            // converter.
            if ((destinationType != null) && (destinationType == typeof(string)))
            {
                String result = string.Empty;

                // If value is null or is not a ConnectionTypes, the result stays empty; parsing
                // that empty string back gives UNKNOWN.
                if ((value != null) && (value is ConnectionTypes))
                {
                    ConnectionTypes typedValue = (ConnectionTypes)value;
                    switch (typedValue)
                    {
                        case ConnectionTypes.UNKNOWN:
                            result = "unknown";
                            break;
                        case ConnectionTypes.Allen_Bradley_DF1:
                            result = "Allen Bradley DF1";
                            break;
                        case ConnectionTypes.Allen_Bradley_DH485:
                            result = "Allen Bradley DH485";
                            break;
                        case ConnectionTypes.Allen_Bradley_EIP_C_Logix:
                            result = "Allen Bradley E/IP ControlLogix";
                            break;
                        case ConnectionTypes.Modicon_MODBUS:
                            result = "Modicon MODBUS RTU";
                            break;
                        case ConnectionTypes.Modicon_MODBUS_TCPIP:
                            result = "Modicon MODBUS TCP/IP";
                            break;
                        case ConnectionTypes.SIMATIC_S7_300_400:
                            // The slash is a literal part of the name. This string must be the
                            // same, byte for byte, as the key in ConvertFrom, or
                            // SIMATIC_S7_300_400 would not survive a round trip.
                            result = "SIMATIC S7 300/400";
                            break;
                        case ConnectionTypes.SIMATIC_S7_200:
                            result = "SIMATIC S7 200";
                            break;
                        case ConnectionTypes.Telemecanique_Uni_Telway:
                            result = "Telemecanique Uni-Telway";
                            break;
                        case ConnectionTypes.GE_Fanuc_SNP:
                            result = "GE Fanuc SNP";
                            break;
                        // A number cast to ConnectionTypes with no named case is written as
                        // "unknown", so reading it back gives UNKNOWN and not the original number.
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
