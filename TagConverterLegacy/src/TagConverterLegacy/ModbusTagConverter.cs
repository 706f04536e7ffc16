/*
 * Converts a semicolon-separated register text export into tag output lines. IsMyFileType
 * recognises such a file by its first non-blank line, and the readiness checks add flags for the
 * input format, connection type and address pattern. DoConvertTags reads InputSR line by line
 * through ConvertTXT and passes each record to WriteExportLine. WriteExportLine maps the data
 * type, formats the address per the chosen pattern, cleans the name and makes it unique against
 * the shared sdItemDic. It then writes the line to either the tag stream or the error stream.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using TagConverterLegacy;

namespace TagConverterLegacy
{
    /// <summary>
    /// Erweiterung des abstrakten TagConverter um Modbus_Funktionen
    /// </summary>
	public class ModbusTagConverter : TagConverterBase
	{
        private AdressFormatPatterns adressFormatPattern;

        public ModbusTagConverter()
            : base()
        {
            // The pattern starts as UNKNOWN, so DoCanConvertTags reports AdressFormatInvalid until
            // a caller sets AdressFormatPattern.
            this.adressFormatPattern = AdressFormatPatterns.UNKNOWN;
        }

        protected override ConverterStates DoCanCreateConnectionOutput
        {
            get
            {
                // Flags are combined with OR, so the base class's problems and an invalid
                // connection type are reported together.
                ConverterStates temp = base.DoCanCreateConnectionOutput;
                //
                // ConnectionType == Modicon_MODBUS
                // ConnectionType == Modicon_MODBUS_TCPIP
                //
                if (this.connectionType != ConnectionTypes.Modicon_MODBUS
                && this.connectionType != ConnectionTypes.Modicon_MODBUS_TCPIP)
                    temp |= ConverterStates.ConnectionTypeInvalid;
                return temp;
            }
        }

        protected override ConverterStates DoCanConvertTags
        {
            get
            {
                // The three checks are independent: for example, a wrong input format and an
                // UNKNOWN pattern give both InputFormatInvalid and AdressFormatInvalid in one
                // result.
                ConverterStates temp = base.DoCanConvertTags;
                //
                // InputFormat = TXT
                //
                if (this.InputFormat != InputFormats.TXT)
                    temp |= ConverterStates.InputFormatInvalid;
                //
                // ConnectionType == Modicon_MODBUS
                // ConnectionType == Modicon_MODBUS_TCPIP
                //
                if (this.connectionType != ConnectionTypes.Modicon_MODBUS
                    && this.connectionType != ConnectionTypes.Modicon_MODBUS_TCPIP)
                    temp |= ConverterStates.ConnectionTypeInvalid;
                //
                // AdressFormatPattern == x.00000
                // AdressFormatPattern == x.0000
                //
                if (this.adressFormatPattern != AdressFormatPatterns.Modbus_x_00001_x_65535
                    && this.adressFormatPattern != AdressFormatPatterns.Modbus_x_0001_x_9999)
                    temp |= ConverterStates.AdressFormatInvalid;
                //
                return temp;
            }
        }

        protected override bool DoConvertTags()
        {
            bool ok = false;
            //
            // InputFormat = TXT
            //
            switch (this.inputFormat)
            {
                case InputFormats.TXT:
                    ok = ConvertTXT();
                    break;
            }
            return ok;
        }

        #region Spezielle Dateifunktionen
        public override bool IsMyFileType(string strFileName)
        {
            bool ok = false;
            // The name is upper-cased and trimmed only for the extension test, while the file
            // itself is opened under the name as given.
            string strTest = strFileName.ToUpperInvariant().TrimEnd();
            //
            // Modbus Register Name Export
            //
            if (strTest.EndsWith(@".TXT"))
            {
                StreamReader sr = null;
                // Argument and I/O errors while opening or reading leave the result false, so a
                // file that cannot be read is never claimed.
                try
                {
                    sr = new StreamReader(strFileName);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Only the first non-blank line decides. Exactly five semicolons, that is
                        // six fields, gives true; any other count gives false without reading
                        // further. A file with only blank lines gives false.
                        if (line.TrimEnd().Length > 0)
                        {
                            int anzSep = 0;
                            for (int pos = 0; pos < line.Length; pos++)
                            {
                                if (line[pos] == ';')
                                    anzSep++;
                            }
                            if (anzSep != 5)
                                break;
                            ok = true;
                            break;
                        }
                    }
                }
                catch (ArgumentException)
                {
                }
                catch (FileNotFoundException)
                {
                }
                catch (DirectoryNotFoundException)
                {
                }
                catch (IOException)
                {
                }
                finally
                {
                    // The reader is closed on every path, including the early break and a caught
                    // exception.
                    if (sr != null)
                        sr.Close();
                }
            }
            return ok;
        }
        #endregion //Spezielle Dateifunktionen

        #region Eigenschaften
        public AdressFormatPatterns AdressFormatPattern
        {
            get
            {
                return this.adressFormatPattern;
            }
            set
            {
                this.adressFormatPattern = value;
            }
        }
        #endregion //Eigenschaften

        #region Spezielle Tagconvertierung
        private bool ConvertTXT()
        {
            // Schreibe in die OutputFiles
            // Exportiere 
            //
            string line;
            string Name = "";
            char[] SeparatorChars = {';'};
            string[] fields = new string[6];

            bool ok = true;
            // Reads InputSR to its end. Lines that are empty or only whitespace are skipped and
            // are not counted.
            while ((line = this.InputSR.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                Name = "";
                try
                {
                    // The split yields at most six fields, so any further semicolons stay in the
                    // sixth field. For example, a;Pump;INT;40001;x;note;more gives fields[5] =
                    // note;more.
                    fields = line.Split(SeparatorChars, 6);
                    // A line with fewer than four fields has no address and is no register
                    // record: the conversion stops and reports failure.
                    if (fields.Length < 4)
                    {
                        ok = false;
                        break;
                    }
                    Name = fields[1];
                }
                catch (ArgumentException)
                {
                    ok = false;
                    break;
                }
                // A quoted name loses its first and last characters: "Pump" becomes Pump.
                if (Name.StartsWith("\""))
                {
                    Name = Name.Substring(1, Name.Length - 2);
                }
                WriteExportLine(Name, fields);
                // iCount counts the records passed on, and WriteExportLine stores it as the value
                // for each tag name in sdItemDic.
                iCount++;
            }
            return ok;
        }

        /// <summary>
        /// Hier wird die eigentliche Ausgabe erzeugt, die SCADA-Spezifisch ist.
        /// </summary>
        /// <param name="TagName">Name des Input-Tag</param>
        /// <param name="TagParameter">...und seine Parameter</param>
        private void WriteExportLine(string TagName, string[] TagParameter)
        {
            string ReturnValue = "";
            bool hasError = false;
            // Field layout: index 1 is the name, 2 the data type, 3 the address and 5 the comment;
            // index 4 is not read.
            string Adress = TagParameter[3];
            string DataType = "";
            string Comment = "";

            // eliminiere ungültige Separatoren im Kommentar
            TagParameter[1] = TagParameter[1].Replace(Utils.ListSeparator, "");
            // A comment is taken only when the sixth field exists; records with four or five
            // fields have an empty comment.
            if (TagParameter.Length > 5)
            {
                TagParameter[5] = TagParameter[5].Replace(Utils.ListSeparator, "");
                Comment = TagParameter[5].Trim();
            }
            //
            // setze den DatenTyp
            //
            if ((DataType = GetDataType(TagParameter[2])) != "???")
            {
               //
                // setze A-Adress-Format
                //
                string strStart = "";
                int iA = 0;
                // An empty, one-character or non-numeric address cannot be formatted; it keeps its
                // text and the line goes to the error list.
                try
                {
                    // For address 40001, strStart becomes 4x4 and iA becomes 1, parsed in base 10
                    // from 0001.
                    strStart = Adress.Substring(0, 1) + "x" + Adress.Substring(0, 1);
                    iA = System.Convert.ToInt32(Adress.Remove(0, 1), 10);
                }
                catch (ArgumentException)
                {
                    hasError = true;
                }
                catch (FormatException)
                {
                    hasError = true;
                }
                catch (OverflowException)
                {
                    hasError = true;
                }
                // Padding with ten zeros lets the tail be cut to a fixed width: iA = 1 gives
                // 00000000001.
                string strA = "0000000000" + iA.ToString();
                int iLen;
                switch (this.adressFormatPattern)
                {
                    case AdressFormatPatterns.Modbus_x_0001_x_9999:           // Modicon xxxx-Format
                        iLen = 5;
                        break;
                    case AdressFormatPatterns.Modbus_x_00001_x_65535:          // Modicon xxxxx-Format
                        iLen = 6;
                        break;
                    default:
                        iLen = 5;
                        break;
                }
                // The width drops by one, giving 5 digits for x_00001_x_65535 and 4 for every
                // other pattern. So 40001 becomes 4x400001 or 4x40001.
                iLen--;
                if (hasError)
                {
                    // On a parse error the address keeps its original text, and the comment
                    // records it.
                    Comment = Comment + " <== " + ModbusPlugin.Resources.GlobalResources.InvAddrType + " <" + Adress + ">";
                }
                else
                {
                    Adress = strStart + strA.Substring(strA.Length - iLen, iLen);
                }
                //
                // Nicht unterstütze Datentypen erzeugen einen #-Header
                //
                //
                if (Adress.StartsWith("#"))
                {
                    Comment = ModbusPlugin.Resources.GlobalResources.ConstNotSupp;
                    hasError = true;
                }
           }
            else
            {
                // An empty type field and an unknown type name get different texts; both go to the
                // error stream.
                if (string.IsNullOrEmpty(TagParameter[2]))
                {
                    DataType = "??? <> " + ModbusPlugin.Resources.GlobalResources.DataTypeMissing + " ???";
                }
                else
                {
                    DataType = "??? <" + TagParameter[2] + "> unknown data type ???";
                }
                hasError = true;
            }
            Comment = Comment.Replace("\"", "");
            //
            // setze einen gültigen TagName
            //
            do 
            {
                string TempName = TagName;
                TagName = TagName.Replace(Utils.ListSeparator, "");
                TagName = TagName.Replace("'", "");
                if (this.OutputType == OutputTypes.HMITagsforSCADA)
                    TagName = CleanTagNameForSCADA(TagName);

                if (!TagName.Equals(TempName))
                {
                    Comment = Comment + " <== " + ModbusPlugin.Resources.GlobalResources.IllegalCharsRem2;
                }

                TagName = TagName.Trim();
                if (TagName.Length != 0)
                    break;
                TagName = this.connectionName + "_" + Adress;
                if (this.OutputType == OutputTypes.HMITagsforSCADA)
                    TagName = CleanTagNameForSCADA(TagName);
                Comment = Comment + " <== " + ModbusPlugin.Resources.GlobalResources.TagNameCreated;
            } while (true);
            //
            // modifiziere ggf. den TagName
            //
            bool alreadyExists = this.sdItemDic.ContainsKey(TagName);
            // A duplicate takes the first free numeric suffix. If Pump and Pump_1 already exist,
            // the new tag becomes Pump_2.
            if (alreadyExists)
            {
                int i = 1;
                string strTest;
                do
                {
                    strTest = TagName + "_" + i;
                    i++;
                }
                while (this.sdItemDic.ContainsKey(strTest));
                TagName = strTest;
                Comment = Comment + " <== " + ModbusPlugin.Resources.GlobalResources.TagNameModified;
            }
            // Error records are registered too, so later names are also kept unique against them.
            this.sdItemDic.Add(TagName, iCount.ToString());
            Comment = Comment.Trim();
            
            // The arguments are positional; only the name, connection, address, data type, cycle
            // and comment are filled, and every other column is empty.
            ReturnValue = this.CreateTagOutputLine(TagName, this.connectionName, Adress, DataType, "", "",
                            "", this.selectedCycle, "", "", "", "", "", "",
                            "", "", "", "", "", Comment);
            //
            // schreibe die Adress-Zeile in den Stream
            //
            if (hasError)
            {
              // Error lines are counted and kept apart from the valid tag lines.
              this.iErrCount++;
              this.ErrTagWR.WriteLine(ReturnValue);
            }
            else
            {
              this.TagWR.WriteLine(ReturnValue);
            }
        }

        /// <summary>
        /// liefert den zugehörigen Datentyp als String
        /// </summary>
        /// <param name="strIn">Modbus-Kenzeichnung (Word)</param>
        /// <returns>SCADA-Datentyp (Int)</returns>
        private string GetDataType(string strIn)
        {
            // The match ignores letter case, so dint and DINT both give +/-Double; WORD and UINT
            // share Int.
            switch (strIn.ToUpperInvariant())
            {
                case "WORD":
                case "UINT":
                    return "Int";
                case "INT":
                    return "+/-Int";
                case "UDINT":
                    return "Double";
                case "DINT":
                    return "+/-Double";
                case "REAL":
                case "FLOAT":
                    return "Float";
                case "BOOL":
                    return "Bit";
            }
            return "???";
        }

        #endregion //Spezielle Tagconvertierung
	}
}
