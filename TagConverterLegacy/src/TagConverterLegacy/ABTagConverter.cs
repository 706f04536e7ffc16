/*
 * Converts Allen-Bradley data-table records read through CsvReader into one output line per
 * record, written either to the tag writer or to the unsupported-tag writer. DoConvertTags skips
 * blank and comment lines and joins every field after the second into a comment. It then hands the
 * address, the symbol and that comment to ConvertRecord. ConvertRecord types the address with
 * GetDataType, which splits it at ':', '/' and '.' and checks the sub-elements and bits each file
 * letter allows. Both capability checks reject any connection type other than DF1 or DH485.
 */
using System;
using System.IO;
using ModbusPlugin.Resources;

namespace TagConverterLegacy
{
    /// <summary>
    /// Converts the Allen-Bradley ASCII data-table exports (.TXT, .CSV, .EAS) for the DF1 and
    /// DH485 connections. Each record holds the address, the symbol and the description lines;
    /// the delimiter is found from the first line and lines starting with # are comments (see
    /// CsvReader). The address (file letter and number, element, sub-element or bit) gives the
    /// data type.
    /// </summary>
    public class ABTagConverter : TagConverterBase
    {
        /// <summary>
        /// Defaults to true, so status addresses are skipped unless a caller clears this.
        /// </summary>
        private bool ignoreStatusTags = true;

        public ABTagConverter()
        {
            // DF1 is only the starting value; the capability checks also accept DH485 and flag
            // every other type.
            this.connectionType = ConnectionTypes.Allen_Bradley_DF1;
        }

        /// <summary>
        /// When set, status file addresses (S:, S2:) are skipped with a message.
        /// </summary>
        public bool IgnoreStatusTags
        {
            get { return ignoreStatusTags; }
            set { ignoreStatusTags = value; }
        }

        protected override ConverterStates DoCanCreateConnectionOutput
        {
            get
            {
                ConverterStates myState = base.DoCanCreateConnectionOutput;
                // Flags are OR-ed onto the base result, so a base OutputFormatInvalid (0x2)
                // combined with a non-serial connection gives 0x3.
                if (!IsSerialConnection)
                {
                    myState |= ConverterStates.ConnectionTypeInvalid;
                }
                return myState;
            }
        }

        protected override ConverterStates DoCanConvertTags
        {
            get
            {
                ConverterStates myState = base.DoCanConvertTags;
                if (this.InputFormat != InputFormats.TXT && this.InputFormat != InputFormats.CSV && this.InputFormat != InputFormats.EAS)
                {
                    myState |= ConverterStates.InputFormatInvalid;
                }
                if (!IsSerialConnection)
                {
                    myState |= ConverterStates.ConnectionTypeInvalid;
                }
                return myState;
            }
        }

        private bool IsSerialConnection
        {
            get { return connectionType == ConnectionTypes.Allen_Bradley_DF1 || connectionType == ConnectionTypes.Allen_Bradley_DH485; }
        }

        public override bool IsMyFileType(string strFileName)
        {
            // Trailing whitespace is removed and case is ignored, so "tags.csv " matches; only the
            // name's ending is tested.
            string myFileName = strFileName.ToUpperInvariant().TrimEnd();
            return myFileName.EndsWith(".TXT") || myFileName.EndsWith(".CSV") || myFileName.EndsWith(".EAS");
        }

        protected override bool DoConvertTags()
        {
            // Any format other than TXT, CSV or EAS returns false before reading anything.
            switch (this.inputFormat)
            {
                case InputFormats.TXT:
                    WriteAction(SeverityLevels.Info, GlobalResources.startConvAsc);
                    break;
                case InputFormats.CSV:
                    WriteAction(SeverityLevels.Info, GlobalResources.startConvCsv);
                    break;
                case InputFormats.EAS:
                    WriteAction(SeverityLevels.Info, GlobalResources.startConvEas);
                    break;
                default:
                    return false;
            }
            CsvReader reader = new CsvReader(InputSR, 4096);
            try
            {
                while (reader.Read())
                {
                    // comment lines, and blank lines, which the reader returns as "#"
                    if (reader.FieldCount == 0 || reader[0].StartsWith("#"))
                        continue;
                    string comment = "";
                    // Fields from the third onward are joined with single spaces and trimmed each
                    // step. For example, "N7:0","Speed","Motor","rpm" gives "Motor rpm", and an
                    // empty field adds no lasting space.
                    for (int i = 2; i < reader.FieldCount; i++)
                    {
                        comment = (comment + " " + reader[i]).Trim();
                    }
                    // A record with a single field gets an empty symbol, which ConvertRecord
                    // replaces with a name built from the address.
                    ConvertRecord(reader[0].Trim(), reader.FieldCount > 1 ? reader[1].Trim() : "", comment);
                }
            }
            catch (IOException)
            {
                // A read error ends the run with false, and lines already written to the output
                // writers stay there.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one record to the tag list, or to the unsupported list when its address cannot
        /// be typed; status addresses are dropped when IgnoreStatusTags is set.
        /// </summary>
        private void ConvertRecord(string address, string symbol, string comment)
        {
            string error;
            string length = "";
            // Only the copy passed for typing is upper-cased, so "n7:0" is typed like "N7:0" while
            // the output keeps the address as written.
            string dataType = GetDataType(address.ToUpperInvariant(), out error);
            if (dataType == "STATUS")
            {
                if (ignoreStatusTags)
                {
                    WriteAction(SeverityLevels.Info, GlobalResources.IgnoreStatTags + " <" + address + ">");
                    return;
                }
                // Status tags that are kept become Bool for a bit address such as "S:1/5" and Int
                // otherwise, such as "S:3".
                dataType = address.Contains("/") ? "Bool" : "Int";
            }
            if (dataType == "String")
            {
                length = "82";
            }

            // List separators and both quote kinds are removed, because they would break the
            // delimited output line.
            string tagName = symbol.Replace(Utils.ListSeparator, "").Replace("'", "").Replace("\"", "").Trim();
            if (tagName.Length == 0)
            {
                tagName = CleanTagNameForSCADA(address);
                comment = comment + " <== " + GlobalResources.TagNameCreated;
            }
            if (OutputType == OutputTypes.HMITagsforSCADA)
            {
                tagName = CleanTagNameForSCADA(tagName);
            }
            // A typing error leaves dataType empty; the reason and the address are added to the
            // comment, and the line is sent to the unsupported list below.
            if (error != null)
            {
                comment = comment + " <<< " + error + " <" + address + ">";
            }

            string strOutput = CreateTagOutputLine(tagName, connectionName, address, dataType, length, "", "2",
                this.selectedCycle, "", "", "", "", "", "", "", "", "", "", "", comment.Trim());
            if (error != null)
            {
                ErrTagWR.WriteLine(strOutput);
                this.iErrCount += 1;
            }
            else
            {
                TagWR.WriteLine(strOutput);
                this.iCount += 1;
            }
        }

        /// <summary>
        /// Data type of a data-table address such as N7:0, B3:2/5, F8:1, T4:0.ACC, C5:1/DN,
        /// I:1.0/3 or ST9:0; "STATUS" for the status file. On failure returns "" and sets error.
        /// </summary>
        private static string GetDataType(string address, out string error)
        {
            error = null;
            // "T4:0.ACC" splits into ["T4","0.ACC"], then bit parts ["0.ACC"], then sub parts
            // ["0","ACC"]; "B3:2/5" gives bit parts ["2","5"] and sub parts ["2"].
            string[] parts = address.Split(':');
            string[] bitParts = parts.Length == 2 ? parts[1].Split('/') : new string[0];
            string[] subParts = bitParts.Length > 0 ? bitParts[0].Split('.') : new string[0];
            // Trailing digits are stripped to leave the file letters: "N7" gives "N", "ST9" gives
            // "ST", "S2" gives "S", and "7" gives "", which is rejected.
            string file = parts[0].TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            // The parts.Length test must come first: when there is no single ':', subParts is
            // empty, and the || short-circuit keeps subParts[0] from being read. Negative or
            // non-numeric elements are rejected.
            if (parts.Length != 2 || bitParts.Length > 2 || subParts.Length > 2 || !IsNumber(subParts[0]) || file.Length == 0)
            {
                error = GlobalResources.IncorNumAddrElem;
                return "";
            }
            string sub = subParts.Length > 1 ? subParts[1] : null;
            string bit = bitParts.Length > 1 ? bitParts[1] : null;
            string dataType = null;
            switch (file)
            {
                case "S":
                    // A status address with a sub-element falls through with no type and is
                    // reported as unidentified.
                    if (sub == null && (bit == null || IsNumber(bit)))
                        return "STATUS";
                    break;
                case "I":
                case "O":
                    if ((sub == null || IsNumber(sub)) && (bit == null || IsNumber(bit)))
                        dataType = bit == null ? "Int" : "Bool";
                    break;
                case "B":
                case "N":
                case "L":
                    if (sub == null && (bit == null || IsNumber(bit)))
                        dataType = bit != null ? "Bool" : (file == "L" ? "DInt" : "Int");
                    break;
                case "F":
                    if (sub == null && bit == null)
                        dataType = "Real";
                    break;
                case "ST":
                    if (sub == null && bit == null)
                        dataType = "String";
                    break;
                case "T":
                    // "T4:0.ACC" gives Int and "T4:0/DN" gives Bool, but "T4:0.DN" gives null
                    // because status bits must follow '/'.
                    dataType = SubElementType(sub, bit, "ACC PRE", "EN TT DN");
                    break;
                case "C":
                    dataType = SubElementType(sub, bit, "ACC PRE", "CU CD DN OV UN UA");
                    break;
                case "R":
                    dataType = SubElementType(sub, bit, "LEN POS", "EN EU DN EM ER UL IN FD");
                    break;
                // Letters that survive the digit trim but are not listed here, such as "X" or
                // "N7X", fail as an invalid address type.
                default:
                    error = GlobalResources.InvAddrType;
                    return "";
            }
            if (dataType == null)
            {
                error = GlobalResources.CouldNotIdDT;
                return "";
            }
            return dataType;
        }

        /// <summary>
        /// Timer, counter and control elements: a word sub-element is Int, a status bit is Bool.
        /// </summary>
        private static string SubElementType(string sub, string bit, string words, string bits)
        {
            // Names must match a list entry exactly, and an address with both a sub-element and a
            // bit gets null.
            if (sub != null && bit == null && Array.IndexOf(words.Split(' '), sub) >= 0)
                return "Int";
            if (sub == null && bit != null && Array.IndexOf(bits.Split(' '), bit) >= 0)
                return "Bool";
            return null;
        }

        private static bool IsNumber(string text)
        {
            int number;
            // int.TryParse also accepts a leading sign, so "-1" parses but is rejected by the
            // range test.
            return int.TryParse(text, out number) && number >= 0;
        }
    }
}
