/*
 * Converts tag lists exported from Telemecanique PL7 tools into tag output lines for a Uni-Telway
 * or Modbus TCP/IP connection. The input is either a tab-separated TXT flash export or a PL7 .scy
 * global symbol file. DoConvertTags picks the reader by input format, and each reader parses one
 * line at a time into a TagInfo and hands it to WriteExportLine. WriteExportLine runs the Prepare
 * steps in a fixed order: data type, start value, address, then name. Each step returns early once
 * tagError is set, so the first failure freezes the tag and sends it to the error writer instead
 * of the tag writer. Names are made unique through the shared sdItemDic, and iCount numbers every
 * line read.
 */
using System;
using System.IO;
using System.Collections;

namespace TagConverterLegacy
{
    /// <summary>
    /// The input reader InputSR, the writers TagWR and ErrTagWR, the counters iCount and iErrCount,
    /// sdItemDic and the connection settings used below are not declared in this class and come
    /// from TagConverterBase.
    /// </summary>
    public class TelemecaniqueTagConverter : TagConverterBase
    {
        /// <summary>
        /// Names of the target data types; PrepareDataType, PrepareTagAddress and PrepareStartValue
        /// compare and assign the same strings as literals, so changing a name here alone does not
        /// change what they produce.
        /// </summary>
        private const string boolWinCCType = "Bool";
        private const string intWinCCType = "Int";
        private const string signedIntWinCCType = "+/-Int";
        private const string longWinCCType = "Long";
        private const string signedLongWinCCType = "+/-Long";
        private const string floatWinCCType = "Float";
        private const string asciiWinCCType = "ASCII";
        private const string longWinCCModbusType = "Double";
        private const string signedLongWinCCModbusType = "+/-Double";
        private const string boolWinCCModbusType = "Bit";
        private const string counterType = "counter";
        private const string timerType = "timer";

        /// <summary>
        /// Inserted into resource messages in place of the "&lt;???&gt;" and "(?CON?)"
        /// placeholders, so error comments name the connection that rejected the tag.
        /// </summary>
        private string unitelwayName = "Telemecanique Uni-Telway";
        private string modbusName = "Modicon MODBUS TCP/IP";

        public TelemecaniqueTagConverter()
        {
        }

        /// <summary>
        /// Called to check that output can be created.
        /// </summary>
        /// <remarks>
        /// The checks specific to this obsolete driver are done within this function.
        /// The conditions already tested by the base class are kept, 
        /// otherwise the check of the new driver can fail. 
        /// </remarks>
        protected override ConverterStates DoCanCreateConnectionOutput
        {
            get
            {
                // Starts from the base result and only ORs in more flags, so a failure found by
                // the base check is never cleared here.
                ConverterStates canConvert = base.DoCanCreateConnectionOutput;

                // Only these two connection types can be produced from this input; any other one
                // adds ConnectionTypeInvalid.
                if (this.connectionType != ConnectionTypes.Telemecanique_Uni_Telway && this.connectionType != ConnectionTypes.Modicon_MODBUS_TCPIP)
                {
                    canConvert |= ConverterStates.ConnectionTypeInvalid;
                }
                
                return canConvert;
            }
        }

        /// <summary>
        /// Called to check before converting if conversion is possible.
        /// </summary>
        /// <remarks>
        /// The checks specific to this obsolete driver are done within this function.
        /// The conditions already tested by the base class are kept, 
        /// otherwise the check of the new driver can fail. 
        /// </remarks>
        /// <returns>Result of check</returns>
        protected override ConverterStates DoCanConvertTags
        {
            get
            {
                ConverterStates canConvert = base.DoCanConvertTags;
                
                // Only TXT and SCY have a reader in DoConvertTags; any other input format is
                // flagged here.
                if (this.InputFormat != InputFormats.TXT && this.InputFormat != InputFormats.SCY)
                {
                    canConvert |= ConverterStates.InputFormatInvalid;
                }
                
                // Check connection types again
                if (this.OutputFormat == OutputFormats.WinCCflexibleV1x)
                {
                    if (this.connectionType != ConnectionTypes.Telemecanique_Uni_Telway && this.connectionType != ConnectionTypes.Modicon_MODBUS_TCPIP)
                    {
                        canConvert |= ConverterStates.ConnectionTypeInvalid;
                    }
                }
                else if (this.OutputFormat == OutputFormats.TIAPortalV11 || this.OutputFormat == OutputFormats.TIAPortalV11SP1)
                {
                    // For the TIA Portal V11 outputs only Modbus TCP/IP is accepted, while WinCC
                    // flexible accepts both connections; other output formats get no connection
                    // check in this property.
                    if (this.connectionType != ConnectionTypes.Modicon_MODBUS_TCPIP)
                    {
                        canConvert |= ConverterStates.ConnectionTypeInvalid;
                    }
                }
                
                return canConvert;
            }
        }

        /// <summary>
        /// Called to convert tags (everythings checked before, so it could convert).
        /// </summary>
        /// <remarks>
        /// The conversions specific to this obsolete driver are done within this function.
        /// </remarks>
        /// <returns>if the conversion is sucessful</returns>
        protected override bool DoConvertTags()
        {
            bool convertSucessful = false;

            // An input format other than TXT or SCY leaves the result false without reading
            // anything.
            switch (this.inputFormat)
            {
                case InputFormats.TXT:
                    convertSucessful = ConvertTXT();
                    break;
                case InputFormats.SCY:
                    convertSucessful = ConvertSCY();
                    break;
                default:
                break;
            }

            return convertSucessful;
        }

        /// <summary>
        /// Called to check if the file is of the correct kind for this driver
        /// </summary>
        /// <param name="strFileName">File to check</param>
        /// <returns>True if the file is correct for this driver </returns>
        public override bool IsMyFileType(string strFileName)
        {
            bool isMyFileType = false;

            // String to upper case, remove all spaces at end
            string fileName = strFileName.ToUpperInvariant().TrimEnd();

            // The name is upper-cased and trailing blanks are trimmed first, so "tags.txt "
            // matches; .scy files always return false from this method.
            if (fileName.EndsWith(".TXT"))
            {
                StreamReader inputCheckSR = null;
                try
                {
                    // Open the file
                    inputCheckSR = new StreamReader(strFileName);

                    // Read all lines from input file
                    string inputLine;
                    // Only the first non-blank line decides: the loop breaks on it whichever way
                    // the test goes, so later lines are never read.
                    while ((inputLine = inputCheckSR.ReadLine()) != null)
                    {
                        //jump over empty lines
                        if (inputLine.TrimEnd().Length > 0)
                        {
                            // Count separators
                            int nbSeparators = 0;
                            for (int iIndex = 0; iIndex < inputLine.Length; iIndex++)
                            {
                                if (inputLine[iIndex] == '\t')
                                {
                                    nbSeparators++;
                                }
                            }

                            // Four tabs give the five fields that AnalyzeTXTLine needs; a line
                            // with three or five tabs rejects the file.
                            if (nbSeparators != 4)
                            {
                                // Wrong file
                                break;
                            }
                            else
                            {
                                // Correct file
                                isMyFileType = true;
                                break;
                            }
                        }
                    }
                }
                catch (ArgumentException ex)
                {
                    // Open and read failures are logged as debug warnings and leave the result
                    // false instead of propagating.
                    WriteAction(SeverityLevels.DebugWarning, ex.Message);
                }
                catch (FileNotFoundException ex)
                {
                    WriteAction(SeverityLevels.DebugWarning, ex.Message);
                }
                catch (DirectoryNotFoundException ex)
                {
                    WriteAction(SeverityLevels.DebugWarning, ex.Message);
                }
                catch (IOException ex)
                {
                    WriteAction(SeverityLevels.DebugWarning, ex.Message);
                }
                finally
                {
                    // Runs on every path, including the breaks and the caught exceptions, so the
                    // file handle is released.
                    if (inputCheckSR != null)
                        inputCheckSR.Close();
                }
            }
            return isMyFileType;
        }
        
        /// <summary>
        /// TXT flash format definition:
		/// ADDRESS	;	NOM	;	TYPE	;	COMMENTAIRE	;	VALEUR	;	DATE D'ACTIVATION	;	DATE DE DESACTIVATION 
		/// ADRESSE INTERNE	;	IDENTIFICATEUR	;	SYNTAX	;	DESCRIPTION	;	PARAMETRES		
		/// fields are delimited by tab
		/// </summary>
		/// <example>
		/// test1      W#0#1001:MD254                      DWORD                      " " 007A1200 "" ""
		/// %MD256     real                                FLOAT                      " " 0044B400 "" ""
		/// </example>
		private bool ConvertTXT()
		{
            bool convertSucessful = true;
			string actLine;

			WriteAction(SeverityLevels.Info, ModbusPlugin.Resources.GlobalResources.startConvTxt);

			// Every line is passed on, blank ones included; AnalyzeTXTLine turns a line with fewer
			// than five fields into an error tag, which lands in the error output.
			while ((actLine = InputSR.ReadLine()) != null)
			{
				TagInfo actTagInfo;

				try
				{
					actTagInfo = AnalyzeTXTLine(actLine);
				}
				catch (ArgumentException)
				{
                    // An ArgumentException stops the whole conversion and reports failure; lines
                    // already written to the outputs stay there.
                    convertSucessful = false;
                    break;
				}

				WriteExportLine(actTagInfo);

				// Counts lines handed to WriteExportLine, including error tags; PrepareTagName
				// stores this number against each accepted name.
				iCount++;
			}
            return convertSucessful;
		}

		/// <summary>
		/// SCY format definition:
		/// file is PL7 global symbol file
		/// </summary>
		/// <example>
		/// VAR_GLOBAL
		/// MW3(*Alarme Ordre Delest.*) AT %MW3 : WORD := 2#0000000000000000;(Obj:%MW3)
		/// Auto_Dem(*Demande automatique*) : BOOL := 0;
		/// Cpt_BAA_Gros_Tps_Ferm : TIMER;(Obj:%TM10)
		/// CPT_DISJ2 : INT := 42;
		/// Cmt_Fonctionnement_delest AT %MD206.1 : BOOL;
		/// F_ALL1_Arret_Webvisu AT %MW0 : StrAl1_F1 := StrAl1_F1#{AL_Arret := 0, AL_Ackn := 0, AL_ErrPC := 0, AL_ErrSIO1 := 0, AL_Cde_Decl := 0, AL_Cde_Ackn := 0, AL_State := 0, AL_Delay := 0, AL_PaInt := F#0.000000e+000, AL_FullA := universal_pkg.Typ_FullAlarm1_F1#{AL_Cde_Trigg := 0, AL_SIO_State := 0, AL_Cpt := 0 } };
		/// END_VAR
		/// </example>
		private bool ConvertSCY()
		{
            // Nothing below sets this to false, so the SCY reader always reports success.
            bool convertSucessful = true;
            string actLine;

			WriteAction(SeverityLevels.Info, ModbusPlugin.Resources.GlobalResources.startConvScy);

			// Search start info
			do
			{
				// Skips the header up to the VAR_GLOBAL line; if none exists the reader reaches
				// end of stream and the loop below reads nothing.
				actLine = InputSR.ReadLine();
			} while (actLine != null && actLine.Trim().ToUpperInvariant() != "VAR_GLOBAL");

			// Read all lines from input .scy file
			while ((actLine = InputSR.ReadLine()) != null && actLine.Trim().ToUpperInvariant() != "END_VAR")
			{
				TagInfo actTagInfo;
				// Reading stops at END_VAR or end of stream; a line the parser cannot read comes
				// back as null, which WriteExportLine drops, but it is still counted in iCount.
				actTagInfo = AnalyzePL7SCYLine(actLine);

				WriteExportLine(actTagInfo);

				iCount++;
			}
            return convertSucessful;
		}

		/// <summary>
		/// Analyze one line of txt file in PL7 / PL7 Pro flash format
		/// </summary>
		/// <param name="input">Text to analyze</param>
		/// <returns>Extracted TagInfo</returns>
		private TagInfo AnalyzeTXTLine(string input)
		{
			string[] fields = input.Split(new char[] { '\t' });
			TagInfo tagInfo = new TagInfo();

			// A blank or short line yields an error tag with empty fields instead of throwing.
			if (fields.Length < 5)
			{
				tagInfo.tagError = true;
				return tagInfo;
			}

			// A leading "%" marks the new flash layout, with the address first and the name
			// second, and also marks the tag as PL7 for the later type and address rules; the old
			// layout has the name first.
			if (fields[0].StartsWith("%"))
			{
				// New flash format
				tagInfo.tagAddress = fields[0].Trim();
				tagInfo.tagName = fields[1].Trim();
				tagInfo.isPL7Tag = true;
			}
			else
			{
				// Old flash format
				tagInfo.tagAddress = fields[1].Trim();
				tagInfo.tagName = fields[0].Trim();
			}
			tagInfo.dataType = fields[2].Trim();
			tagInfo.comment = fields[3].Trim();
			if (tagInfo.comment.Length > 1)
			{
				// Drops the first and last character whenever there are at least two, so "\"Pump
				// 1\"" becomes "Pump 1" and "\" \"" becomes a single blank; a one-character field
				// is kept as is.
				tagInfo.comment = tagInfo.comment.Substring(1, tagInfo.comment.Length - 2);
			}
			tagInfo.startValue = fields[4].Trim();
			if (tagInfo.startValue.Length > 1)
			{
				tagInfo.startValue = tagInfo.startValue.Substring(1, tagInfo.startValue.Length - 2);
			}
			return tagInfo;
		}

		/// <summary>
		/// Analyze one line of PL7 .scy file
		/// </summary>
		/// <param name="input">Text to analyze</param>
		/// <returns>Extracted TagInfo</returns>
		private TagInfo AnalyzePL7SCYLine(string input)
		{
			TagInfo tagInfo = new TagInfo();
			// Every .scy tag is treated as PL7, which changes the type mapping, the address rules
			// and the start value parsing.
			tagInfo.isPL7Tag = true;
			bool withAddressSpec = false;
			int index;

			try
			{
				input = input.Trim();

				// The whole line is scanned for a standalone "AT" token first, because it decides
				// whether an address follows the name.
				foreach (string strPart in input.Split(new char[] { ' ' }))
				{
					if (strPart == "AT")
					{
						withAddressSpec = true;
						break;
					}
				}

				// Find tagName
				index = input.IndexOf(' ');
				// For "Cmt_Fonctionnement_delest AT %MD206.1 : BOOL;" the name is
				// "Cmt_Fonctionnement_delest" and the rest is "AT %MD206.1 : BOOL;". A line
				// without any space gives index -1, Substring throws, and the catch returns null.
				tagInfo.tagName = input.Substring(0, index);
				input = input.Substring(index).Trim();
				// A line that starts with AT has no name; the rest already starts at the address,
				// so no extra word is skipped.
				if (tagInfo.tagName == "AT")
				{
					// No Name
					tagInfo.tagName = "";
				}
				else if (withAddressSpec)
				{
					index = input.IndexOf(' ');
					// Skips the "AT" token, leaving "%MD206.1 : BOOL;" in the example above.
					input = input.Substring(index).Trim();
				}

				if (withAddressSpec)
				{
					// Find tagAddress
					index = input.IndexOfAny(new char[] { ' ', ';' });
					// The address ends at the next blank or semicolon: "%MD206.1", leaving ":
					// BOOL;".
					tagInfo.tagAddress = input.Substring(0, index);
					input = input.Substring(index).Trim();
				}

				// At most three parts are read, in any order: type, comment and start value. A
				// part that matches no prefix leaves input unchanged, so the remaining passes also
				// do nothing.
				for (int j = 0; j < 3; j++)
				{
					// Find dataType
					if (input.Length < 2 || (input.StartsWith(";")))
					{
						return tagInfo;
					}
					else if (input.StartsWith(": "))
					{
						input = input.Substring(2).Trim();
						index = input.IndexOfAny(new char[] { ' ', ';' });
						// In the example, ": BOOL;" becomes dataType "BOOL" and the rest ";",
						// which ends parsing on the next pass.
						tagInfo.dataType = input.Substring(0, index);
						input = input.Substring(index).Trim();
					}

					// Find comment
					else if (input.StartsWith("(*"))
					{
						input = input.Substring(2).Trim();
						index = input.IndexOf("*)");
						// The comment is the text up to the first "*)"; without one, IndexOf gives
						// -1 and Substring throws, which the catch turns into null.
						tagInfo.comment = input.Substring(0, index);
						input = input.Substring(index + 2).Trim();
					}

					// Find startValue
					else if (input.StartsWith(":="))
					{
						// After ":=" the value is trimmed and its first character is dropped; the
						// start value is the text up to the next ")", and a missing ")" makes the
						// line return null.
						input = input.Substring(2).Trim().Substring(1);
						index = input.IndexOf(")");
						tagInfo.startValue = input.Substring(0, index);
						input = input.Substring(index + 1).Trim();
					}
				}
			}
			catch (ArgumentException)
			{
				// Substring range errors are ArgumentOutOfRangeException, a subclass of
				// ArgumentException, so any malformed line ends here as null.
				return null;
			}

			return tagInfo;
		}

		/// <summary>
		/// Write tag export info to output file
		/// </summary>
		/// <param name="tagInfo">TagInfo to write to file</param>
		private void WriteExportLine(TagInfo tagInfo)
		{
			if (tagInfo == null)
			{
				// A null from the SCY parser is dropped here without being written or counted in
				// iErrCount.
				return;
			}

			// On Modbus every PL7 tag, meaning every .scy tag and every new-format TXT tag, is
			// flagged at once, so all Prepare steps below skip it and only old-format TXT tags can
			// convert.
			if (tagInfo.isPL7Tag && connectionType == ConnectionTypes.Modicon_MODBUS_TCPIP)
			{
				tagInfo.comment += " <== " + ModbusPlugin.Resources.GlobalResources.PL7ProIncompat;
				tagInfo.comment = tagInfo.comment.Replace("<???>", this.modbusName);
				tagInfo.tagError = true;
			}

			// The order matters: PrepareStartValue needs the mapped type names and rewrites timer
			// addresses into the "%T " form that PrepareTagAddress checks, and PrepareTagName may
			// build a name from the final address.
			PrepareDataType(tagInfo);
			PrepareStartValue(tagInfo);
			PrepareTagAddress(tagInfo);
			PrepareTagName(tagInfo);

			// Double quotes are removed from the comment just before the output line is built,
			// after every step has appended its messages.
			tagInfo.comment = tagInfo.comment.Trim().Replace("\"", "");

			// Only name, connection, address, type, acquisition cycle, start value and comment are
			// filled; all other columns stay empty.
			string outputText = CreateTagOutputLine(tagInfo.tagName,
							  connectionName,
							  tagInfo.tagAddress,
							  tagInfo.dataType,
							  "",               // word swapping
							  "",               // string byte swapping
							  "",               // bit offset
							  this.selectedCycle,
							  "",               // first index
							  "",               // last index
							  "",               // first BCD digit
							  "",               // last BCD digit
							  "",               // first string char
							  "",               // last string char
							  "",               // first missing char
							  "",               // last missing char
							  "",               // last missing char
							  tagInfo.startValue,
							  "",               // LowLimit 
							  tagInfo.comment);

			// An error tag is still written in full, to the error writer, so its comment shows why
			// it was rejected.
			if (tagInfo.tagError)
			{
				iErrCount++;
				ErrTagWR.WriteLine(outputText);
			}
			else
			{
				TagWR.WriteLine(outputText);
			}
		}

		/// <summary>
		/// Prepare data type to correct WinCC data type
		/// </summary>
		/// <param name="tagInfo">tagInfo dataType to convert</param>
		private void PrepareDataType(TagInfo tagInfo)
		{
			if (tagInfo.tagError)
			{
				return;
			}
			// Matching is case-insensitive on the trimmed PLC type, and each known type is
			// replaced by a WinCC type name that later steps compare against.
			switch (tagInfo.dataType.ToUpperInvariant().Trim())
			{
				case "UINT":
					tagInfo.dataType = "Int";
					break;
				case "WORD":
					// WORD is signed for PL7 tags and unsigned for old-format tags.
					if (tagInfo.isPL7Tag)
					{
						tagInfo.dataType = "+/-Int";
					}
					else
					{
						tagInfo.dataType = "Int";
					}
					break;
				case "INT":
					tagInfo.dataType = "+/-Int";
					break;
				case "UDINT":
					// On Modbus the 32-bit types map to Double or +/-Double, on Uni-Telway to Long
					// or +/-Long.
					if (connectionType == ConnectionTypes.Modicon_MODBUS_TCPIP)
					{
						tagInfo.dataType = "Double";
					}
					else
					{
						tagInfo.dataType = "Long";
					}
					break;
				case "DWORD":
					if (connectionType == ConnectionTypes.Modicon_MODBUS_TCPIP)
					{
						if (tagInfo.isPL7Tag)
						{
							tagInfo.dataType = "+/-Double";
						}
						else
						{
							tagInfo.dataType = "Double";
						}
					}
					else
					{
						if (tagInfo.isPL7Tag)
						{
							tagInfo.dataType = "+/-Long";
						}
						else
						{
							tagInfo.dataType = "Long";
						}
					}
					break;
				case "DINT":
					if (connectionType == ConnectionTypes.Modicon_MODBUS_TCPIP)
					{
						tagInfo.dataType = "+/-Double";
					}
					else
					{
						tagInfo.dataType = "+/-Long";
					}
					break;
				case "REAL":
				case "FLOAT":
					tagInfo.dataType = "Float";
					break;
				case "BOOL":
				case "EBOOL":
					// Bits become "Bit" on Modbus and "Bool" on Uni-Telway.
					if (connectionType == ConnectionTypes.Modicon_MODBUS_TCPIP)
					{
						tagInfo.dataType = "Bit";
					}
					else
					{
						tagInfo.dataType = "Bool";
					}
					break;
				case "STRING":
					tagInfo.dataType = "ASCII";
					break;
				case "TM":
					// TM and C are accepted only for PL7 tags and become the intermediate "timer"
					// and "counter" types, which PrepareStartValue later turns into "Int".
					if (tagInfo.isPL7Tag)
					{
						tagInfo.dataType = "timer";
					}
					else
					{
						tagInfo.comment = tagInfo.comment + "??? <" + tagInfo.dataType + "> " + ModbusPlugin.Resources.GlobalResources.UnkDataType + " ???";
						tagInfo.dataType = "??? <" + tagInfo.dataType + "> " + ModbusPlugin.Resources.GlobalResources.UnkDataType + " ???";
						tagInfo.tagError = true;
					}
					break;
				case "C":
					if (tagInfo.isPL7Tag)
					{
						tagInfo.dataType = "counter";
					}
					else
					{
						tagInfo.comment = tagInfo.comment + "??? <" + tagInfo.dataType + "> " + ModbusPlugin.Resources.GlobalResources.UnkDataType + " ???";
						tagInfo.dataType = "??? <" + tagInfo.dataType + "> " + ModbusPlugin.Resources.GlobalResources.UnkDataType + " ???";
						tagInfo.tagError = true;
					}
					break;
				case "":
					// dataType is omitted - let's see which address type gives a hint about the data type
					if ((tagInfo.isPL7Tag) &&
						(tagInfo.tagAddress.ToUpperInvariant().StartsWith("%TM")))
					{
						// With no type given, a PL7 address starting with %TM is taken as a timer,
						// and the comment records that the type was inferred.
						tagInfo.dataType = "timer";
						tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.TagTypeAuto;
					}
					else
					{
						tagInfo.comment = tagInfo.comment + "??? <" + tagInfo.dataType + "> " + ModbusPlugin.Resources.GlobalResources.UnkDataType + " ???";
						tagInfo.dataType = "??? <" + tagInfo.dataType + "> " + ModbusPlugin.Resources.GlobalResources.UnkDataType + " ???";
						tagInfo.tagError = true;
					}
					break;
				default:
					tagInfo.comment = tagInfo.comment + "??? <" + tagInfo.dataType + "> " + ModbusPlugin.Resources.GlobalResources.UnkDataType + " ???";
					// The unknown type is written into both the comment and the data type, for
					// example "??? <BYTE> ... ???", and the tag is flagged as an error.
					tagInfo.dataType = "??? <" + tagInfo.dataType + "> " + ModbusPlugin.Resources.GlobalResources.UnkDataType + " ???";
					tagInfo.tagError = true;
					break;
			}
		}

		/// <summary>
		/// Prepare tag address to correct WinCC tag address
		/// </summary>
		/// <param name="tagInfo">tagInfo tagAddress to convert</param>
		private void PrepareTagAddress(TagInfo tagInfo)
		{
			if (tagInfo.tagError)
			{
				return;
			}
			if (tagInfo.tagAddress.Length == 0)
			{
				// An empty address, for example from a .scy line without AT, makes the tag an
				// error.
				tagInfo.comment += " <== " + ModbusPlugin.Resources.GlobalResources.EmptyTagAddr;
				tagInfo.tagError = true;
				return;
			}

			// Split tagType from rest
			char[] numbers = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
			// The address type is everything before the first digit: "%MW10" splits into "%MW" and
			// "10", and "%MD206.1" into "%MD" and "206.1".
			int indexNumbers = tagInfo.tagAddress.IndexOfAny(numbers);
			// An address without a digit has no number to map and goes to the error list.
			if (indexNumbers < 0)
			{
				tagInfo.comment += " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypNotSup;
				tagInfo.tagError = true;
				return;
			}
			string tagType = tagInfo.tagAddress.Substring(0, indexNumbers);
			string rest = tagInfo.tagAddress.Substring(indexNumbers);

			// On Modbus only %M and %MW addresses are accepted; any other address type is rejected
			// with a message naming the type and connection.
			if (((this.connectionType == ConnectionTypes.Modicon_MODBUS_TCPIP) &&
				(!(tagType.ToUpperInvariant() == "%M" || tagType.ToUpperInvariant() == "%MW"))))
			{
				tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsConn;
				tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
				tagInfo.comment = tagInfo.comment.Replace("(?CON?)", this.modbusName);
				tagInfo.tagError = true;
			}
			else
			{
				// Prepare tagType and check values
				switch (tagType.ToUpperInvariant())
				{
					case "%I":
					case "%S":
					case "%Q":
					case "%M":
						// Bit and input/output areas accept Bool, Bit, Int, +/-Int and ASCII, and
						// on Modbus also Double, +/-Double and Float.
						if (tagInfo.dataType != "Bool"
							&& tagInfo.dataType != "Bit"
							&& tagInfo.dataType != "Int"
							&& tagInfo.dataType != "+/-Int"
							&& tagInfo.dataType != "ASCII"
							&& (this.connectionType != ConnectionTypes.Modicon_MODBUS_TCPIP
							|| ((tagInfo.dataType != "Double")
							&& (tagInfo.dataType != "+/-Double")
							&& (tagInfo.dataType != "Float"))))
						{
							tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsData;
							tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
							tagInfo.comment = tagInfo.comment.Replace("(?DTP?)", tagInfo.dataType);
							tagInfo.tagError = true;
						}

						// On Uni-Telway, old-format tags may use only %M in this group; %I, %S and
						// %Q are rejected.
						if ((tagType.ToUpperInvariant() != "%M")
							&& !tagInfo.isPL7Tag
							&& this.connectionType == ConnectionTypes.Telemecanique_Uni_Telway)
						{
							tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsConn2;
							tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
							tagInfo.comment = tagInfo.comment.Replace("(?CON?)", this.unitelwayName);
							tagInfo.tagError = true;
						}

						if (tagType.ToUpperInvariant() == "%Q")
						{
							// %Q is renamed to %O before the address is rebuilt, and the dot count
							// below uses this name.
							tagType = "%O";
						}
						break;
					case "%SW":
					case "%MW":
					case "%KW":
						if (tagInfo.dataType != "Bool"
							&& tagInfo.dataType != "Bit"
							&& tagInfo.dataType != "Int"
							&& tagInfo.dataType != "+/-Int"
							&& tagInfo.dataType != "ASCII"
							&& (this.connectionType != ConnectionTypes.Modicon_MODBUS_TCPIP
							|| ((tagInfo.dataType != "Double")
							&& (tagInfo.dataType != "+/-Double")
							&& (tagInfo.dataType != "Float"))))
						{
							// For old-format Uni-Telway tags, a word address with a 32-bit or
							// float type is not rejected but moved to the matching double-word or
							// float area.
							if (!tagInfo.isPL7Tag
								&& this.connectionType != ConnectionTypes.Modicon_MODBUS_TCPIP
								&& (tagType.ToUpperInvariant() == "%MW" || tagType.ToUpperInvariant() == "%KW"))
							{
								if (tagInfo.dataType == "Long"
									|| tagInfo.dataType == "+/-Long")
								{
									// Double length WORD - convert to Double word
									tagType = tagType.ToUpperInvariant().Substring(0, 2) + "D";
								}
								else if (tagInfo.dataType == "Float")
								{
									// Float length WORD - convert to Float word
									tagType = tagType.ToUpperInvariant().Substring(0, 2) + "F";
								}
							}
							else
							{
								tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsData;
								tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
								tagInfo.comment = tagInfo.comment.Replace("(?DTP?)", tagInfo.dataType);
								tagInfo.tagError = true;
							}
						}
						break;
					case "%MF":
					case "%KF":
						// Float areas accept only the Float type.
						if (tagInfo.dataType != "Float")
						{
							tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsData;
							tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
							tagInfo.comment = tagInfo.comment.Replace("(?DTP?)", tagInfo.dataType);
							tagInfo.tagError = true;
						}
						break;
					case "%MD":
					case "%KD":
						// Double-word areas accept bit, 16-bit and 32-bit integer types, but not
						// Float or the Modbus Double types.
						if (tagInfo.dataType != "Bool"
							&& tagInfo.dataType != "Bit"
							&& tagInfo.dataType != "Int"
							&& tagInfo.dataType != "+/-Int"
							&& tagInfo.dataType != "Long"
							&& tagInfo.dataType != "+/-Long")
						{
							tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsData;
							tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
							tagInfo.comment = tagInfo.comment.Replace("(?DTP?)", tagInfo.dataType);
							tagInfo.tagError = true;
						}
						break;
					case "%C":
						// Counters are rejected for old-format Uni-Telway tags; for the rest, only
						// Int or +/-Int is valid, which PrepareStartValue has already set.
						if (!tagInfo.isPL7Tag
							&& this.connectionType == ConnectionTypes.Telemecanique_Uni_Telway)
						{
							tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsConn2;
							tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
							tagInfo.comment = tagInfo.comment.Replace("(?CON?)", this.unitelwayName);
							tagInfo.tagError = true;
						}
						if (tagInfo.dataType != "Int"
							&& tagInfo.dataType != "+/-Int")
						{
							tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsData;
							tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
							tagInfo.comment = tagInfo.comment.Replace("(?DTP?)", tagInfo.dataType);
							tagInfo.tagError = true;
						}
						break;
					case "%T ":
						// "%T " with a trailing blank comes from PrepareStartValue, which rewrites
						// "%TM10" into a form such as "%T 10ms10"; a raw timer address never
						// reaches this case.
						if (!tagInfo.isPL7Tag
							&& this.connectionType == ConnectionTypes.Telemecanique_Uni_Telway)
						{
							tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsConn2;
							tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
							tagInfo.comment = tagInfo.comment.Replace("(?CON?)", this.unitelwayName);
							tagInfo.tagError = true;
						}
						break;
					default:
						tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypeVsWinCC;
						tagInfo.comment = tagInfo.comment.Replace("?TYP?", tagType.ToUpperInvariant());
						tagInfo.tagError = true;
						break;
				}
			}

			if (tagInfo.isPL7Tag)
			{
				// PL7 bit syntax ":X" becomes ".", so "%MW10:X3" leaves rest "10.3".
				rest = rest.Replace(":X", ".");
			}
			if (tagInfo.tagError)
			{
				// An error tag keeps the address as rebuilt so far and skips the number checks.
				tagInfo.tagAddress = tagType + rest;
				return;
			}
			// Check rest for unvalid numeric characters and No of .
			string newtag = rest;
			if (tagType.ToUpperInvariant() == "%T ")
			{
				// The time unit inserted for timers is removed before the digit check, so
				// "100ms10" is checked as "10010".
				newtag = rest.Replace("ms", "");
				newtag = newtag.Replace("s", "");
				newtag = newtag.Replace("min", "");
			}

			// The address number may contain only digits, blanks and dots, and the dots are
			// counted for the checks below.
			char[] numchars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', ' ', '.' };
			ArrayList numlist = new ArrayList();
			foreach (char item in numchars)
			{
				numlist.Add(item);
			}

			int cntDots = 0;
			foreach (char item in newtag.ToCharArray())
			{
				if (!numlist.Contains(item))
				{
					tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.AddrTypNotSup;
					tagInfo.tagError = true;
					break;
				}
				else if (item == '.')
				{
					cntDots++;
				}
			}
            switch (tagType.ToUpperInvariant())
            {
                case "%I":
                case "%O":
                case "%S":
                    // Input, output and system bit addresses need exactly two dots; after this
                    // subtraction a correct address leaves zero.
                    cntDots -= 2;
                    if (tagInfo.isPL7Tag &&
                        cntDots == -1)
                    {
                        // "This is PL7 format (300001 as 30001)
                        try
                        {
                            string[] splitchars = rest.Split(new char[] { '.' });
                            int patrest = int.Parse(splitchars[0]);
                            // A PL7 address with one dot splits its first number by 100: "%I102.3"
                            // becomes rest "1.2.3" and is accepted; a parse failure leaves the
                            // count at -1 and the tag is rejected below.
                            rest = (patrest / 100) + "." + (patrest % 100) + "." + splitchars[1];
                            cntDots = 0;
                        }
                        catch (ArgumentException)
                        { }
                        catch (FormatException)
                        { }
                        catch (OverflowException)
                        { }
                    }
                    break;
                case "%SW":
                case "%MW":
                case "%KW":
                case "%C":
                case "%T ":
                case "%MF":
                case "%KF":
                case "%MD":
                case "%KD":
                    if (tagInfo.dataType == "Bool"
                        || tagInfo.dataType == "Bit")
                    {
                        // A bit access to a word or double-word area needs exactly one dot, as in
                        // "%MW10.3"; other types need none.
                        cntDots--;
                    }
                    break;
            }
			// Test bit correct address
			if (cntDots != 0)
			{
				// Any remaining count, such as "%MW10.3" typed Int or "%I1.2" without the PL7
				// split, is an error.
				tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.IncorNumAddrElem;
				tagInfo.tagError = true;
			}

			// The rebuilt address carries the renamed area, so "%Q" is written as "%O" and "%MW"
			// may be written as "%MD".
			tagInfo.tagAddress = tagType + rest;
		}

		/// <summary>
		/// Prepare tag name to correct WinCC tag name
		/// </summary>
		/// <param name="tagInfo">tagInfo tagname to convert</param>
		private void PrepareTagName(TagInfo tagInfo)
		{
			if (tagInfo.tagError)
			{
				return;
			}
			// The loop body runs once in practice, because an emptied name is replaced by one that
			// contains "_" and so is never empty.
			do
			{
				string prevtag = tagInfo.tagName;

				// The list separator and apostrophes are removed, and SCADA output also goes
				// through CleanTagNameForSCADA; any change is noted in the comment.
				tagInfo.tagName = tagInfo.tagName.Replace(Utils.ListSeparator, "");
				tagInfo.tagName = tagInfo.tagName.Replace("'", "");
				if (OutputType == OutputTypes.HMITagsforSCADA)
				{
					tagInfo.tagName = CleanTagNameForSCADA(tagInfo.tagName);
				}

				if (!tagInfo.tagName.Equals(prevtag))
				{
					tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.IllegalCharsRem2;
				}

				tagInfo.tagName = tagInfo.tagName.Trim();
				if (tagInfo.tagName.Length == 0)
				{
					// The replacement name uses the converted address, for example a connection
					// "PLC1" and "%MW10" give "PLC1_%MW10".
					tagInfo.tagName = connectionName + "_" + tagInfo.tagAddress;
					tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.TagNameCreated;
				}

			} while (tagInfo.tagName.Length == 0);
			// Duplicates get the first free numeric suffix: if "Pump" and "Pump_1" are taken, the
			// tag becomes "Pump_2".
			if (sdItemDic.ContainsKey(tagInfo.tagName))
			{
				int cnt = 1;
				string newTagName;
				do
				{
					newTagName = tagInfo.tagName + "_" + cnt;
					cnt++;

				} while (sdItemDic.ContainsKey(newTagName));
				tagInfo.tagName = newTagName;
				tagInfo.comment = tagInfo.comment + " <== " + ModbusPlugin.Resources.GlobalResources.TagNameModified;
			}

			// Only accepted tags are registered, so an error tag's name never blocks a later tag.
			sdItemDic.Add(tagInfo.tagName, this.iCount.ToString());
		}

		/// <summary>
		/// Prepare start Value 
		/// </summary>
		/// <param name="tagInfo">tagInfo StartValue to convert</param>
		private void PrepareStartValue(TagInfo tagInfo)
		{
			if (tagInfo.tagError)
			{
				return;
			}

			// Copy startValue as proper value
			if (tagInfo.isPL7Tag)
			{
				// PL7 start values can hold several comma-separated parts; counters and plain
				// types keep the first one.
				string[] part = tagInfo.startValue.Split(new char[] { ',' });
				switch (tagInfo.dataType)
				{
					case "counter":
						if (part.Length > 0)
						{
							tagInfo.startValue = part[0];
						}
						tagInfo.dataType = "Int";
						break;
					case "timer":
						// A timer value must have exactly four parts: the third is the start value
						// and the second is the time base, which is written into the address.
						if (part.Length == 4)
						{
							tagInfo.startValue = part[2];
							if (tagInfo.tagAddress.Length >= 3)
							{
								switch (part[1].ToUpperInvariant())
								{
									case "10 MS":
										// "%TM10" with base "10 MS" becomes "%T 10ms10"; every "M"
										// in the upper-cased address is replaced.
										tagInfo.tagAddress = tagInfo.tagAddress.ToUpperInvariant().Replace("M", " 10ms");
										break;
									case "100 MS":
										tagInfo.tagAddress = tagInfo.tagAddress.ToUpperInvariant().Replace("M", " 100ms");
										break;
									case "1 S":
										tagInfo.tagAddress = tagInfo.tagAddress.ToUpperInvariant().Replace("M", " 1s");
										break;
									case "1 M":
										tagInfo.tagAddress = tagInfo.tagAddress.ToUpperInvariant().Replace("M", " 1min");
										break;
									default:
										tagInfo.tagError = true;
										break;
								}
							}
							else
							{
								tagInfo.tagError = true;
								// This break leaves the switch before dataType is set to "Int", so
								// a too-short timer address keeps the type "timer" and is flagged
								// as an error.
								break;
							}
						}
						else
						{
							// Any other number of parts, or an unknown time base, flags the tag,
							// so PrepareTagAddress and PrepareTagName skip it.
							tagInfo.tagError = true;
						}
						tagInfo.dataType = "Int";
						break;
					default:
						if (part.Length > 0)
						{
							tagInfo.startValue = part[0];
						}
						break;
				}
			}

			// Do some special startValue stuff                
			switch (tagInfo.dataType)
			{
				case "Bool":
				case "Bit":
					// Prepare startValue to WinCC accepted format
					if (tagInfo.startValue.ToUpperInvariant() == "TRUE")
					{
						tagInfo.startValue = "1";
					}
					if (tagInfo.startValue.ToUpperInvariant() == "FALSE")
					{
						tagInfo.startValue = "0";
					}
					break;
			}
		}

		private void Telemecanique_Load(object sender, EventArgs e)
		{

		}

		#region TagInfo class

		/// <summary>
		/// TagInfo class
		/// </summary>
		private class TagInfo
		{
			internal string tagName = "";
			internal string tagAddress = "";
			internal string dataType = "";
			internal string startValue = "";
			internal string comment = "";
			internal bool isPL7Tag = false;
			internal bool tagError = false;
		}

		#endregion
    }
}
