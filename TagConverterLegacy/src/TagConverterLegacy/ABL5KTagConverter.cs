/*
 * Turns an L5K text export into tag output lines: one line for each supported tag or structure
 * member, and one error line for each tag it can't map. AnalyseL5KBlocks reads the whole input and
 * splits it with one large regular expression into the data type definitions, the controller TAG
 * block and each program's TAG block. It stores the definitions in m_AllDataTypeBlocks before any
 * tag is handled, because ConvertDatatypeStructure searches that string. ConvertControllerTags and
 * ConvertProgramTags sort each declaration; simple types go straight to WriteExportLine.
 * User-defined types are expanded by ConvertDatatypeStructure, which calls itself for nested
 * structures and grows a backslash-separated name prefix and a dot-separated address prefix at
 * each level. WriteExportLine maps the type, cleans the name and address, and writes to TagWR or
 * ErrTagWR.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using ModbusPlugin.Resources;

namespace TagConverterLegacy
{
    /// <summary>
    /// Implmentation of Tag Converter for Allen Bradley PLC L5K formatted data
    /// </summary>
    public class ABL5KTagConverter : TagConverterBase
    {
        //only fixed types used in file
        Hashtable DataTypeTable;

        //stringbuilder data combined in order as they come in file
        string m_AllDataTypeBlocks;

        /// <summary>
        /// Type names that are rejected outright. Callers uppercase the L5K type before
        /// Enum.IsDefined, and that test compares the exact member name, so an entry matches only
        /// when spelled exactly like the uppercased type, for example "timer" becomes "TIMER" and
        /// is rejected.
        /// </summary>
        private enum enUnsupportedL5KTypes
        {
            ALARM,
            AXIS_CONSUMED,
            AXIS_GENERIC,
            AXIS_GENERIC_DRIVE,
            AXIS_SERVO,
            AXIS_SERVO_DRIVE,
            AXIS_VIRTUAL,
            CAM,
            CAM_PROFILE,
            CONNECTION_STATUS,
            CONTROL,
            COORDINATE_SYSTEM,
            COUNTER,
            DEADTIME,
            DERIVATIVE,
            DISCRETE_2STATE,
            DISCRETE_3STATE,
            DIVERSE_INPUT,
            DOMINANT_RESET,
            DOMINANT_SET,
            EMERGENCY_STOP,
            ENABLE_PENDANT,
            EXT_ROUTINE_CONTROL,
            EXT_ROUTINE_PARAMETER,
            FBD_BIT_FIELD_DISTRIBUTE,
            FBD_BOOLEAN_AND,
            FBD_BOOLEAN_NOT,
            FBD_BOOLEAN_OR,
            FBD_BOOLEAN_XOR,
            FBD_COMPARE,
            FBD_CONVERT,
            FBD_COUNTER,
            FBD_LIMIT,
            FBD_LOGICAL,
            FBD_MASKED_MOVE,
            FBD_MASK_EQUAL,
            FBD_MATH,
            FBD_MATH_ADVANCED,
            FBD_ONESHOT,
            FBD_TIMER,
            FBD_TRUNCATE,
            FILTER_HIGH_PASS,
            FILTER_LOW_PASS,
            FILTER_NOTCH,
            FIVE_POS_MODE_SELECTOR,
            FLIP_FLOP_D,
            FLIP_FLOP_JK,
            FUNCTION_GENERATOR,
            HL_LIMIT,
            INTEGRATOR,
            LEAD_LAG,
            LEAD_LAG_SEC_ORDER,
            LIGHT_CURTAIN,
            MAXIMUM_CAPTURE,
            MESSAGE,
            MINIMUM_CAPTURE,
            MOTION_GROUP,
            MOTION_INSTRUCTION,
            MOVING_AVERAGE,
            MOVING_STD_DEV,
            MULTIPLEXER,
            OUTPUT_CAM,
            OUTPUT_COMPENSATION,
            PHASE,
            PHASE_INSTRUCTION,
            PID,
            PID_ENHANCED,
            PIDE_AUTOTUNE,
            POSITION_PROP,
            PROP_INT,
            PULSE_MULTIPLIER,
            RAMP_SOAK,
            RATE_LIMITER,
            REDUNDANT_INPUT,
            REDUNDANT_OUTPUT,
            S_CURVE,
            SCALE,
            SEC_ORDER_CONTROLLER,
            SELECT,
            SELECT_ENHANCED,
            SELECTABLE_NEGATE,
            SELECTED_SUMMER,
            SERIAL_PORT_CONTROL,
            SFC_ACTION,
            SFC_STEP,
            SFC_STOP,
            SPLIT_RANGE,
            TIMER,
            TOTALIZER,
            TWO_HAND_RUN_STATION,
            UP_DOWN_ACCUM
        }

        /// <summary>
        /// Class Constructor
        /// </summary>
        public ABL5KTagConverter()
        {
            // Both validation properties below flag ConnectionTypeInvalid unless this value is
            // still the Allen Bradley C-Logix type set here.
            this.connectionType = ConnectionTypes.Allen_Bradley_EIP_C_Logix;

            //prepare fixed data equivalents
            DataTypeTable = new Hashtable();
            // Keys are uppercase L5K type names and values are the output data type names. Every
            // lookup uppercases the L5K type first, so "dint" and "DINT" both map to "DInt".
            // Hashtable.Add throws on a duplicate key, so each key may be added only once.
            DataTypeTable.Add("BOOL", "Bool");
            // BIT members of a data type are handed on as "BOOL" by ConvertDatatypeStructure, so
            // this entry serves a BIT type name that reaches WriteExportLine some other way.
            DataTypeTable.Add("BIT", "Bool");	//until real bit addressing is handled
            DataTypeTable.Add("SINT", "SInt");
            DataTypeTable.Add("INT", "Int");
            DataTypeTable.Add("DINT", "DInt");
            DataTypeTable.Add("REAL", "Real");
            // A STRING tag also gets the fixed string length "82" in WriteExportLine.
            DataTypeTable.Add("STRING", "String");
        }

        /// <summary>
        /// Overridden method to validate if conversion can be executed
        /// </summary>
        protected override ConverterStates DoCanCreateConnectionOutput
        {
            get
            {
                // The base flags are kept and this class only ORs more bits in, so a failure found
                // by the base check is never cleared here.
                ConverterStates myState = base.DoCanCreateConnectionOutput;

                //check plugin type
                if (this.connectionType != ConnectionTypes.Allen_Bradley_EIP_C_Logix)
                {
                    // Adds the connection flag without overwriting any other flags the base set.
                    myState |= ConverterStates.ConnectionTypeInvalid;
                }

                return myState;
            }
        }

        /// <summary>
        /// Overridden method to validate if tag conversion can be executed
        /// </summary>
        protected override ConverterStates DoCanConvertTags
        {
            get
            {
                // Same flag-combining scheme as DoCanCreateConnectionOutput, with an extra check
                // on the input format.
                ConverterStates myState = base.DoCanConvertTags;

                //check input and plugin type
                if (this.InputFormat != InputFormats.L5K)
                {
                    // Only L5K input is accepted; DoConvertTags has no branch for any other
                    // format.
                    myState |= ConverterStates.InputFormatInvalid;
                }
                // Checked again here so that tag conversion also refuses a changed connection
                // type.
                if (this.connectionType != ConnectionTypes.Allen_Bradley_EIP_C_Logix)
                {
                    myState |= ConverterStates.ConnectionTypeInvalid;
                }

                // An unchanged value from the base means both checks passed.
                return myState;
            }
        }

        /// <summary>
        /// Overridden method to execute tag conversion
        /// </summary>
        protected override bool DoConvertTags()
        {
            bool myRetVal = false;
            // Only the L5K case does any work; any other input format leaves the result false.
            switch (this.inputFormat)
            {
                case InputFormats.L5K:
                    // The whole conversion, including all file output, happens inside
                    // AnalyseL5KBlocks.
                    myRetVal = AnalyseL5KBlocks();
                    break;
            }
            return myRetVal;
        }

        /// <summary>
        /// Overridden method to validate if input type matches
        /// </summary>
        public override bool IsMyFileType(string strFileName)
        {
            bool bRetVal = false;
            // Uppercasing and trimming only the end means "plant.l5k " and "PLANT.L5K" both match.
            // Leading whitespace has no effect on the extension test.
            string myFileName = strFileName.ToUpperInvariant().TrimEnd();
            if (myFileName.EndsWith(".L5K")) bRetVal = true;
            return bRetVal;
        }

        /// <summary>
        /// Write tag to output file
        /// </summary>
        private void WriteExportLine(
            string VarName,
            string VarAddress,
            string L5KDatatype,
            string ArrayElements,
            bool IsConvertError,
            string Comment)
        {
            //get opc datatype
            string myDataType = string.Empty;
            // Stays empty for every type except STRING, so only STRING tags carry a length in the
            // output line.
            string myStringLength = string.Empty;

            // A caller-flagged error skips the type lookup, the length check and the character
            // cleanup, so the line keeps the raw L5K type and name.
            if (IsConvertError)
            {
                //for unconverted tags use datatype from L5k
                myDataType = L5KDatatype;

                //plugin don't handle comma after ArrayElements
                ArrayElements = ArrayElements.Replace(",", "_");
            }
            else
            {
                // Maps the L5K type through DataTypeTable, for example "real" becomes "Real".
                if (DataTypeTable.ContainsKey(L5KDatatype.ToUpperInvariant()))
                {
                    myDataType = DataTypeTable[L5KDatatype.ToUpperInvariant()].ToString();

                    //extra address for string:  82  ... 50hex
                    if (L5KDatatype.ToUpperInvariant() == "STRING")
                    {
                        // The fixed string length passed with every STRING tag; it is not read
                        // from the L5K data.
                        myStringLength = "82";
                    }
                }
                else
                {
                    // A type with no table entry turns the line into an error even when the caller
                    // passed no error, and the reason is added to the comment.
                    IsConvertError = true;
                    // The error line shows the L5K type name, because no output type exists for
                    // it.
                    myDataType = L5KDatatype;
                    Comment = Comment + " <<< " + GlobalResources.Datatype + " <" + myDataType + "> " + GlobalResources.warnTypUnkUns;
                }


                //validate address considering used streamreader settings
                string vlog;
                // Addresses longer than 128 characters go to the error output with the L5K type,
                // and the reason is both logged and added to the comment.
                if (VarAddress.Length > 128)
                {
                    IsConvertError = true;
                    myDataType = L5KDatatype;
                    // The full address is logged so that the long tag can be found.
                    vlog = GlobalResources.LenOver128 + " <" + VarAddress + ">.";
                    WriteAction(SeverityLevels.DebugWarning, vlog);
                    // Added to any type warning already in the comment, so one line can carry
                    // several reasons.
                    Comment = Comment + " <<< " + GlobalResources.LenOver128;
                }
            }

            // Cleanup runs only for lines headed to the good output; error lines keep their names
            // and addresses unchanged.
            if (!IsConvertError)
            {   //for predefined datatypes:filter out special chars
                // Copies taken before cleanup, so the comment can say whether anything changed.
                string myNameProtocol, myAddressProtocol;
                myNameProtocol = VarName;

                // Spaces are removed, commas and both quote marks become underscores, and the list
                // separator is removed. For example, "Tag A,1" becomes "TagA_1".
                VarName = VarName.Replace(" ", "");
                VarName = VarName.Replace(",", "_");
                VarName = VarName.Replace("\"", "_");
                VarName = VarName.Replace("'", "_");
                VarName = VarName.Replace(Utils.ListSeparator, "");

                // SCADA output passes the name through CleanTagNameForSCADA as well; the address
                // does not go through it.
                if (OutputType == OutputTypes.HMITagsforSCADA)
                {
                    VarName = CleanTagNameForSCADA(VarName);
                }

                // Trimmed after all replacements so that no whitespace left by them stays at the
                // ends.
                VarName = VarName.Trim();

                // Same replacement rules as the name, applied to the address.
                myAddressProtocol = VarAddress;

                VarAddress = VarAddress.Replace(" ", "");
                VarAddress = VarAddress.Replace(",", "_");
                VarAddress = VarAddress.Replace("\"", "_");
                VarAddress = VarAddress.Replace("'", "_");
                VarAddress = VarAddress.Replace(Utils.ListSeparator, "");
                
                //trim after replacements
                VarAddress = VarAddress.Trim();

                //display renaming in comment
                if ((!VarAddress.Equals(myAddressProtocol)) || (!VarName.Equals(myNameProtocol)))
                {
                    // Added when either the name or the address changed, so a renamed tag can be
                    // traced back to its L5K source.
                    Comment = Comment + " <<< " + GlobalResources.IllegalCharsRem;
                }
            }

            //remove empty comments
            Comment = Comment.Trim();

            //create output
            string strOutput = CreateTagOutputLine(VarName, connectionName, VarAddress, myDataType, myStringLength, ArrayElements, "2",
                this.selectedCycle, "", "", "", "", "", "", "", "", "", "", "", Comment);

            //write output
            if (IsConvertError)
            {
                // Error lines go to ErrTagWR and count in iErrCount; good lines go to TagWR and
                // count in iCount. Each call writes exactly one line.
                ErrTagWR.WriteLine(strOutput);
                this.iErrCount += 1;
            }
            else
            {
                TagWR.WriteLine(strOutput);
                // iCount is shared by the whole run and is reported by ConvertDatatypeStructure as
                // the total written so far.
                this.iCount += 1;
            }
        }

        /// <summary>
        /// Convert output of datatypes recursive
        /// </summary>
        private int ConvertDatatypeStructure(string UserDataType, string WCF_TagNamePrefix, string WCF_TagAdressPrefix)
        {
            //sample: 
            //If L5K contains   DATATYPE                            "ST_USERTYPE01"
            //  WCF_TagNamePrefix:   "ST_USERTYPE01"
            //  WCF_TagAddressPrefix:"GADDR[0]."

            int TagCount = 0;
            // Per-call counters, reset on each recursive call and reported only in the debug
            // summary at the end of the method.
            int AliasConvertCount = 0;
            int OtherConvertCount = 0;
            int IoAddressTagConvertCount = 0;
            int HiddenMemberCount = 0;
            int RecursConvertCount = 0;
            int PredefinedTypesCount = 0;
            int SimpleArrayCount = 0;
            int MultiDimArrayCount = 0;

            // Results: 0 once all members are handled, 1 when the type definition is missing or
            // appears more than once, 2 when the definition has no members the member pattern can
            // match. Callers turn 1 and 2 into an error line for the parent tag.
            WriteAction(SeverityLevels.Debug, GlobalResources.ResolvingDatatypeStr + " <" + UserDataType + ">");

            // Finds one definition by name in m_AllDataTypeBlocks. The word boundaries keep
            // "Motor" from matching "Motor2". The optional parenthesised attributes are skipped,
            // and the lazy member group stops at the first END_DATATYPE that follows.
            string myRegexOuter =
                 string.Empty
                 + @"\bDATATYPE\b\s+"
                 + @"(?<DataTypeName>\b" + UserDataType + @"\b)\s+"
                 + @"(?<DataTypeAttributes>\(.*?\)\s+)?"
                 + @"(?<DataTypeMembers>.*?)"
                 + @"\bEND_DATATYPE\b";

            // Singleline lets "." cross line ends, which the multi-line member bodies need.
            Regex MyRegexDataTypeDefinition = new Regex(myRegexOuter, RegexOptions.Singleline);
            // Depends on AnalyseL5KBlocks having set m_AllDataTypeBlocks first; when no definition
            // block exists it is empty and every lookup returns 1.
            Match myMatchDataTypeDefinition = MyRegexDataTypeDefinition.Match(m_AllDataTypeBlocks);
            // A second match with the same name would make the layout unclear, so it is treated
            // the same as no match.
            if ((!myMatchDataTypeDefinition.Success) || (myMatchDataTypeDefinition.NextMatch().Success))
                return 1;

            //handle all members in datatype
            string myRegexCore = @"";

            //--io mapping example --------------
            myRegexCore = @"";
            // First alternative: an I/O-mapped member such as "Local:1:I.Data", captured whole as
            // IOAdress, with a one-letter kind of I, O, C or S in either case.
            myRegexCore += @"(?<IOAdress>\b\w+\b";                  //  MODULE_HW.Data_In1
            myRegexCore += @":\b\w+\b";                             //  MODULE_HW.
            myRegexCore += @":[iIoOcCsS]";                          //  MODULE_HW):C
            myRegexCore += @".\b\w+\b)";                            //  MODULE_HWData_In1

            // Skips the rest of that declaration up to its semicolon and the whitespace after it.
            myRegexCore += @"(?:.*?;" + @"\s+)";

            //--bit redefines --------------
            myRegexCore += @"|";
            // Second alternative: a BIT member, of which only the member name is kept; the rest of
            // the declaration up to ";" is skipped.
            myRegexCore += @"(?:" + @"\bBIT\b\s+";                  // BIT
            myRegexCore += @"(?<BitMemberName>\b\w+\b)" + @"\s+";   // bOnDelay
            myRegexCore += @".*?;" + @"\s+)";

            //--predefined or user-defined type --------------
            //alias types not handled

            myRegexCore += @"|";
            // Third alternative: "Type Name" with an optional "[size]" of digits and commas, and
            // everything else up to ";" kept in NonBitRemaining for the hidden-attribute test.
            // "[]" gives an empty size capture.
            myRegexCore += @"(?:" + @"(?<NonBitType>\b\w+\b)\s+";              //    FeedbackSinceLastStart DWORD  , BITFIELD_SINCE_LAST_START is param.type
            myRegexCore += @"(?<NonBitMemberName>\b\w+\b)";                    //      DWORD FeedbackSinceLastStart
            myRegexCore += @"(?:\[(?<NonBitArraySize>[0-9,]*)\])?";            //      when array...
            myRegexCore += @"(?<NonBitRemaining>.*?);\s+)";


            //get members
            Regex MyRegexMembers = new Regex(myRegexCore, RegexOptions.Singleline);
            // Alternatives are tried in order at each position, so a declaration that fits the I/O
            // form is never read as a plain "Type Name" member.
            MatchCollection myMatchMembers = MyRegexMembers.Matches(myMatchDataTypeDefinition.Groups["DataTypeMembers"].Value);
            // A definition with no matching members ends here without writing anything.
            if (myMatchMembers.Count < 1) return 2;

            //handle all members in datatype
            int BitIndexInHost = 0;
            // Reset for each member; bSkipTag means the member was expanded into child lines, and
            // bRegisterConvError sends its own line to the error output.
            bool bSkipTag, bRegisterConvError;
            foreach (Match myMembers in myMatchMembers)
            {
                // Counts every matched member, including ones that end up skipped or in the error
                // output.
                TagCount = TagCount + 1;

                bSkipTag = false;
                bRegisterConvError = false;

                //all below are targets of final  writeEXportline

                string myVarName = string.Empty;
                string myL5KTag = string.Empty;
                string myComment = string.Empty;

                //arrays not supported in SCADA output
                if (myMembers.Groups["NonBitArraySize"].Captures.Count == 1 && OutputType == OutputTypes.HMITagsforSCADA)
                {
                    // Checked first, so under SCADA output any array member is an error, whatever
                    // its type or dimensions.
                    WriteAction(SeverityLevels.DebugWarning, GlobalResources.ArrayUnsInRTProf + " <" + myMembers.Groups["NonBitMemberName"].Value + "[" + myMembers.Groups["NonBitArraySize"].Value + "]");
                    SimpleArrayCount = SimpleArrayCount + 1;
                    bRegisterConvError = true;
                    myVarName = myMembers.Groups["NonBitMemberName"].Value;
                    myL5KTag = myMembers.Groups["NonBitType"].Value;
                    myComment = " <<< " + GlobalResources.ArrayUnsInRTProf;
                }

                //multidimensional arrays not suported yet
                else if (myMembers.Groups["NonBitArraySize"].Captures.Count == 1 && myMembers.Groups["NonBitArraySize"].Value.Contains(","))
                {
                    // A size with a comma, such as "[2,3]", is multi-dimensional; WriteExportLine
                    // will pass it on as "2_3".
                    WriteAction(SeverityLevels.DebugWarning, GlobalResources.ErrMultiDimArray + " <" + myMembers.Groups["NonBitMemberName"].Value + "[" + myMembers.Groups["NonBitArraySize"].Value + "] " + GlobalResources.notSupported);
                    MultiDimArrayCount = MultiDimArrayCount + 1;
                    bRegisterConvError = true;
                    myVarName = myMembers.Groups["NonBitMemberName"].Value;
                    myL5KTag = myMembers.Groups["NonBitType"].Value;
                    myComment = " <<< " + GlobalResources.mdaNotSupported;
                }

                //array of predefined types not supported yet
                else if (myMembers.Groups["NonBitArraySize"].Captures.Count == 1 && "STRING,BOOL".Contains(myMembers.Groups["NonBitType"].Value.ToUpperInvariant()))
                {
                    // The test is a substring check against "STRING,BOOL"; of the types in
                    // DataTypeTable only STRING and BOOL pass it, so arrays of those become errors
                    // while DINT arrays go on.
                    WriteAction(SeverityLevels.DebugWarning, GlobalResources.Datatype + " <" + myMembers.Groups["NonBitType"].Value + "> " + GlobalResources.forArray + " <" + myMembers.Groups["NonBitMemberName"].Value + "[" + myMembers.Groups["NonBitArraySize"].Value + "]> " + GlobalResources.notSupported);
                    SimpleArrayCount = SimpleArrayCount + 1;
                    bRegisterConvError = true;
                    myVarName = myMembers.Groups["NonBitMemberName"].Value;
                    myL5KTag = myMembers.Groups["NonBitType"].Value;
                    myComment = " <<< " + GlobalResources.ArrayOfDataType + " <" + myMembers.Groups["NonBitType"].Value + "> " + GlobalResources.notSupported;
                }

                else if (myMembers.Groups["IOAdress"].Captures.Count == 1)
                {
                    // I/O-mapped members set no type, so the error line shows an empty L5K type.
                    WriteAction(SeverityLevels.DebugWarning, GlobalResources.IoAddrTagNotSup + " <" + myMembers.Groups["IOAdress"].Value + ">.");
                    IoAddressTagConvertCount = IoAddressTagConvertCount + 1;
                    bRegisterConvError = true;
                    myVarName = myMembers.Groups["IOAdress"].Value;
                    myComment = " <<< " + GlobalResources.IoAddrTagNotSup;
                }

                else if (myMembers.Groups["BitMemberName"].Captures.Count == 1)
                {
                    // BIT members are exported as plain BOOL tags named after the bit, with the
                    // host's address prefix.
                    BitIndexInHost = BitIndexInHost + 1;
                    bRegisterConvError = false;
                    myVarName = myMembers.Groups["BitMemberName"].Value;
                    // Setting BOOL here lets WriteExportLine map the member to "Bool" through
                    // DataTypeTable.
                    myL5KTag = "BOOL";
                }

                else
                {
                    // Reached for plain "Type Name" members, which are split by whether the type
                    // is known, rejected or user-defined.
                    if (myMembers.Groups["NonBitMemberName"].Captures.Count == 1)
                    {
                        // A type found in DataTypeTable is exported directly, unless it is hidden.
                        if (DataTypeTable.ContainsKey(myMembers.Groups["NonBitType"].Value.ToUpperInvariant()))
                        {
                            //predefined types   
                            if (myMembers.Groups["NonBitRemaining"].Value.ToUpperInvariant().Contains("Hidden := 1".ToUpperInvariant()))
                            {
                                WriteAction(SeverityLevels.DebugWarning, "<" + myMembers.Groups["NonBitMemberName"].Value.Trim() + "> " + GlobalResources.withHiddenAttUns);
                                HiddenMemberCount = HiddenMemberCount + 1;
                                // Hidden members of known types go to the error output with a
                                // note, not to the good output.
                                bRegisterConvError = true;

                                myVarName = myMembers.Groups["NonBitMemberName"].Value;
                                myL5KTag = myMembers.Groups["NonBitType"].Value;
                                myComment = " <<< BitHostMember " + GlobalResources.withHiddenAttUns;
                            }
                            else
                            {
                                // Plain member of a known type; its line is written after the
                                // branch chain.
                                BitIndexInHost = BitIndexInHost + 1;
                                bRegisterConvError = false;
                                myVarName = myMembers.Groups["NonBitMemberName"].Value;
                                myL5KTag = myMembers.Groups["NonBitType"].Value;
                            }
                        }

                        //unsupported predefined types
                        else if (System.Enum.IsDefined(typeof(enUnsupportedL5KTypes), myMembers.Groups["NonBitType"].Value.ToUpperInvariant()))
                        {
                            // Types listed in enUnsupportedL5KTypes, such as TIMER, become error
                            // lines without any attempt to expand them.
                            WriteAction(SeverityLevels.DebugWarning, GlobalResources.PredefinedType + " " + GlobalResources.notSupported + " <" + myMembers.Groups["NonBitMemberName"].Value + ", " + myMembers.Groups["NonBitType"].Value + ">.");
                            PredefinedTypesCount = PredefinedTypesCount + 1;
                            bRegisterConvError = true;
                            myVarName = myMembers.Groups["NonBitMemberName"].Value;
                            myL5KTag = myMembers.Groups["NonBitType"].Value;
                            myComment = " <<< " + GlobalResources.PredefinedType + " <" + myMembers.Groups["NonBitType"].Value + "> " + GlobalResources.notSupported;
                        }

                        //nested structure
                        else
                        {
                            // prevent endless recursion
                            if (WCF_TagAdressPrefix.Contains(@"." + myMembers.Groups["NonBitMemberName"].Value + @"."))
                            {
                                // Guard against a structure that contains itself: if the address
                                // prefix already holds ".Name." for this member name, no deeper
                                // expansion happens. For example, prefix "T[0].A." and member "A"
                                // stops here. The test compares member names, not types.
                                WriteAction(SeverityLevels.DebugWarning, GlobalResources.InfRecursionInDTS + " <" + WCF_TagAdressPrefix + "> with <" + myMembers.Groups["NonBitMemberName"].Value + ">.");
                                RecursConvertCount = RecursConvertCount + 1;
                                bRegisterConvError = true;

                                myVarName = myMembers.Groups["NonBitMemberName"].Value;
                                myL5KTag = myMembers.Groups["NonBitType"].Value;
                                myComment = " <<< " + GlobalResources.InfRecursionInDTS;
                            }

                            else
                            {
                                // Only the element index is added to the address; the name prefix
                                // stays without it.
                                string myIndexation = string.Empty;

                                //add arrayindex: the members of an array are addressed in its first element
                                if (myMembers.Groups["NonBitArraySize"].Captures.Count == 1) myIndexation = "[0]";

                                // Prefix example: tag T of an array type with member Sub gives
                                // name prefix "CONTROLLERTAGS\T\Sub\" and address prefix
                                // "T[0].Sub." for the next level.
                                myVarName = myMembers.Groups["NonBitMemberName"].Value;
                                myL5KTag = myMembers.Groups["NonBitType"].Value;


                                //recursive
                                int nested = ConvertDatatypeStructure(myL5KTag,
                                    WCF_TagNamePrefix + myVarName + @"\",
                                    WCF_TagAdressPrefix + myVarName + myIndexation + ".");

                                // 0 means the children were written, so no line is written for the
                                // member itself; 1 and 2 write the member as an error line with
                                // the reason.
                                switch (nested)
                                {
                                    case 0:
                                        //nested structures detected too and converted,
                                        bSkipTag = true;
                                        break;
                                    case 1:
                                        WriteAction(SeverityLevels.DebugWarning, GlobalResources.CouldNotIdDT + " <" + myL5KTag + ">. " + GlobalResources.MoreThan1Instance);
                                        bRegisterConvError = true;
                                        myComment = " <<< " + GlobalResources.CouldNotIdDT + " <" + myL5KTag + ">. " + GlobalResources.MoreThan1Instance;
                                        break;
                                    case 2:
                                        WriteAction(SeverityLevels.DebugWarning, GlobalResources.Datatype + " <" + myL5KTag + "> " + GlobalResources.hasNoMembers);
                                        bRegisterConvError = true;
                                        myComment = " <<< " + GlobalResources.Datatype + " <" + myL5KTag + "> " + GlobalResources.hasNoMembers;
                                        break;
                                }
                            }
                        }
                    }

                    //someting wrong found
                    else
                    {
                        // Fallback when no member name was captured; it counts toward
                        // RecursConvertCount, and the name and type are whatever the groups hold.
                        WriteAction(SeverityLevels.Warning, GlobalResources.unkTag);
                        RecursConvertCount = RecursConvertCount + 1;
                        bRegisterConvError = true;
                        myVarName = myMembers.Groups["NonBitMemberName"].Value;
                        myL5KTag = myMembers.Groups["NonBitType"].Value;
                        myComment = " <<< " + GlobalResources.unkTag;
                    }
                }

                //get array
                string myArraySize = string.Empty;
                // Array size for the output line: "[]" becomes "1", "[10]" stays "10", and no
                // brackets leave it empty.
                if (myMembers.Groups["NonBitArraySize"].Captures.Count == 1)
                {
                    if (string.IsNullOrEmpty(myMembers.Groups["NonBitArraySize"].Value))
                    {
                        myArraySize = "1";
                    }
                    else
                    {
                        myArraySize = myMembers.Groups["NonBitArraySize"].Value;
                    }
                }

                //cumulate output
                if (!bSkipTag)
                {
                    // Name and address are the prefixes plus the member name, without an index.
                    // For example, "CONTROLLERTAGS\T\" and "T[0]." with member Speed give
                    // "CONTROLLERTAGS\T\Speed" and "T[0].Speed".
                    WriteExportLine(WCF_TagNamePrefix + myVarName, WCF_TagAdressPrefix + myVarName,
                        myL5KTag, myArraySize, bRegisterConvError, myComment);
                }
            }

            //write to file
            WriteAction(SeverityLevels.Debug, GlobalResources.Datatype + ": " + UserDataType);
            // Debug summary for this data type only; each recursive call writes its own block.
            WriteAction(SeverityLevels.Debug, "  " + GlobalResources.infoConvTags + " " + TagCount.ToString());
            WriteAction(SeverityLevels.Debug, "  " + GlobalResources.infoUnsAliasTags + " " + AliasConvertCount.ToString());
            WriteAction(SeverityLevels.Debug, "  " + GlobalResources.infoUnsRecurs + " " + RecursConvertCount.ToString());
            WriteAction(SeverityLevels.Debug, "  " + GlobalResources.infoUnsPredefTypes + " " + PredefinedTypesCount.ToString());
            WriteAction(SeverityLevels.Debug, "  " + GlobalResources.infoUnsArrays + " " + SimpleArrayCount.ToString());
            WriteAction(SeverityLevels.Debug, "  " + GlobalResources.infoUnsMultiDim + " " + MultiDimArrayCount.ToString());
            WriteAction(SeverityLevels.Debug, "  " + GlobalResources.infoUnsOther + " " + OtherConvertCount.ToString());
            // iCount is the instance-wide total of good lines, not the count for this data type.
            WriteAction(SeverityLevels.Debug, "  " + GlobalResources.infoTotalConverted + " " + iCount.ToString());

            // Returns 0 even when some members were written as errors; only the early returns
            // report a failure.
            return 0;
        }

        /// <summary>
        /// Create output from L5K tags blocks
        /// </summary>
        private bool AnalyseL5KBlocks()
        {
            // Runs the whole L5K conversion and returns false on a structural problem or on one of
            // the caught exceptions.
            WriteAction(SeverityLevels.Info, GlobalResources.startConvL5k);
            Exception myException = null;
            try
            {
                WriteAction(SeverityLevels.Debug, GlobalResources.ReadFileInfoBuf);
                string inputBuffer;
                // Reads the whole stream into memory, since the block regex needs all of the text
                // at once; a failure here is caught below as IOException, OutOfMemoryException or
                // ObjectDisposedException.
                inputBuffer = this.InputSR.ReadToEnd();
                WriteAction(SeverityLevels.Debug, GlobalResources.LenOfBuf + " " + inputBuffer.Length.ToString());

                WriteAction(SeverityLevels.Debug, "Identify component-blocks: DATATYPE, CONTROLLER-Tags, PROGRAM-Tags...");
                string myRegex = string.Empty;

                // Lazily skips to the CONTROLLER keyword and captures the controller name.
                myRegex += @".*?" + @"\bCONTROLLER\b\s+(?<ControllerName>\b\w+\b)\s+";
                myRegex += @"(?<ControllerAttributes>\(.*?\)\s+)?";

                // The greedy ".*" runs from the first DATATYPE to the last END_DATATYPE the rest
                // of the pattern allows, so all definitions are normally captured as one string.
                myRegex += @"(?<DataTypeBlocksMerged>" + @"\bDATATYPE\b" + @"\s+.*" + @"\bEND_DATATYPE\b" + @"\s+)*";
                // MODULE blocks are consumed greedily as well, with nothing captured.
                myRegex += @"(?:" + @"\bMODULE\b" + @"\s+.*" + @"\bEND_MODULE\b" + @"\s+)*";

                // The lazy match stops at the first END_TAG, which closes the controller tag
                // block.
                myRegex += @"(?<ControllerTagBlock>" + @"\bTAG\b" + @"\s+.*?" + @"\bEND_TAG\b" + @"\s+)?";
                // Each PROGRAM repetition adds one ProgramName capture and one ProgramTagBody
                // capture, an empty one when it has no TAG block, so the index pairing below
                // holds.
                myRegex += @"(?:" + @"\bPROGRAM\b" + @"\s+(?<ProgramName>\b\w+\b)" + @"\s+";
                // Program attributes are skipped so that the optional TAG block can follow
                // directly.
                myRegex += @"(?<ProgramAttributes>\(.*?\)\s+)?";
                // The group can be empty, but it is still captured once for each program.
                myRegex += @"(?<ProgramTagBody>(?:" + @"\bTAG\b" + @"\s+.*?" + @"\bEND_TAG\b" + @"\s+)?)";
                // Lazily skips the rest of each program up to its END_PROGRAM.
                myRegex += @".*?" + @"\bEND_PROGRAM\b" + @"\s+)*";

                // END_CONTROLLER must exist, or the whole match fails.
                myRegex += @".*?" + @"\bEND_CONTROLLER\b" + @".*?";

                Regex myRegexMain = new Regex(myRegex, RegexOptions.Singleline);
                // The returned Match has one capture when the pattern matched and none when it
                // failed, so the test below is a success check.
                Match myMatch = myRegexMain.Match(inputBuffer);
                if (myMatch.Captures.Count != 1)
                {
                    WriteAction(SeverityLevels.Error, GlobalResources.ErrL5kBlkCorrupt);
                    return false;
                }
                WriteAction(SeverityLevels.Debug, GlobalResources.infoGotL5kBlk);

                // handle global datatype definitions ---------------------- 
                //     always a single match                               
                switch (myMatch.Groups["DataTypeBlocksMerged"].Captures.Count)
                {
                    // With no definitions the string is empty, so every user-defined type later
                    // returns 1 from ConvertDatatypeStructure.
                    case 0:
                        WriteAction(SeverityLevels.Debug, GlobalResources.infoNoDTB);
                        m_AllDataTypeBlocks = string.Empty;
                        break;

                    // The merged capture holds all definitions; ConvertDatatypeStructure picks
                    // each one out by name.
                    case 1:
                        WriteAction(SeverityLevels.Debug, GlobalResources.infoFoundDTB);
                        //handle one block containing multiple defs
                        m_AllDataTypeBlocks = myMatch.Groups["DataTypeBlocksMerged"].Value;
                        break;

                    // More than one capture does not fit the expected layout and stops the run.
                    default:
                        WriteAction(SeverityLevels.Error, GlobalResources.ErrL5kBlkCorrupt);
                        return false;
                }

                // handle global tags --------------------------------------
                switch (myMatch.Groups["ControllerTagBlock"].Captures.Count)
                {
                    // A file without controller tags is allowed, and the run goes on to the
                    // program tags.
                    case 0:
                        WriteAction(SeverityLevels.Debug, GlobalResources.DetNoCtlrTagBlk);
                        break;

                    case 1:
                        WriteAction(SeverityLevels.Debug, GlobalResources.DetCtlrTagBlk);
                        // Controller tags are converted before program tags, so their lines come
                        // first in the output.
                        if (!ConvertControllerTags(myMatch.Groups["ControllerTagBlock"].Value))
                        {
                            return false;
                        }
                        break;

                    // More than one controller tag block stops the run.
                    default:
                        WriteAction(SeverityLevels.Error, GlobalResources.ErrL5KCtlrTagBad);
                        return false;
                }

                // handle program tags --------------------------------------
                if (myMatch.Groups["ProgramTagBody"].Captures.Count == 0)
                {
                    // No PROGRAM sections were found at all.
                    WriteAction(SeverityLevels.Debug, GlobalResources.DetNoPgmTagBlk);
                }
                else
                {
                    WriteAction(SeverityLevels.Debug, GlobalResources.DetOnePgmTagBlk);

                    // Same declaration pattern as in ConvertControllerTags, built once here and
                    // used for every program.
                    string myRegexProgram = string.Empty;
                    myRegexProgram += @"(?:";
                    // A declaration "Name : Type" with exactly one whitespace character on each
                    // side of the colon.
                    myRegexProgram += @"(?<TagName>\b\w+\b)" + @"\s" + @":" + @"\s";
                    myRegexProgram += @"(?<TagType>\b\w+\b)";
                    myRegexProgram += @"(?:" + @"\[";         // array optional, not in VAR and VAR_INPUTS
                    myRegexProgram += @"(?<TagArraySize>[0-9,]*)";
                    myRegexProgram += @"\]" + @")?";
                    myRegexProgram += @".*?" + @";" + @")";
                    myRegexProgram += @"|";
                    myRegexProgram += @"(?:";
                    // Alias declarations of the form "Name OF Target"; the captured text is later
                    // used as the name of an error line.
                    myRegexProgram += @"(?<Alias>\b\w+\b" + @"\s" + @"OF" + @"\s" + @".*?)";
                    myRegexProgram += @"(?:" + @"\s+" + @".*?" + @")?" + @";" + @")";

                    Regex myRegexProg = new Regex(myRegexProgram, RegexOptions.Singleline);

                    // Program names and tag bodies are paired by index, which the capture scheme
                    // above keeps aligned.
                    for (int myProgIndex = 0; myProgIndex < myMatch.Groups["ProgramTagBody"].Captures.Count; myProgIndex++)
                    {
                        string myLocalProgName = myMatch.Groups["ProgramName"].Captures[myProgIndex].Value;
                        MatchCollection myProgMatches = myRegexProg.Matches(myMatch.Groups["ProgramTagBody"].Captures[myProgIndex].Value);

                        // A program whose tag body is empty or matches no declaration is only
                        // logged.
                        if (myProgMatches.Count > 0)
                        {
                            WriteAction(SeverityLevels.Info, GlobalResources.CvtTagsOfPgm + " " + myLocalProgName + "...");
                            // A false result stops the whole run after logging the program name.
                            if (!ConvertProgramTags(myProgMatches, myLocalProgName))
                            {
                                WriteAction(SeverityLevels.Error, GlobalResources.ErrCvtTagsOfPgm + " " + myLocalProgName);
                                return false;
                            }
                        }
                        else
                        {
                            WriteAction(SeverityLevels.Debug, GlobalResources.DetNoTagsInPgm + " " + myLocalProgName);
                        }
                    }
                }

            }
            catch (ArgumentException e)
            {
                // The caught exceptions are only recorded; the single log line and the result are
                // handled after the try block.
                myException = e;
            }
            catch (IOException e)
            {
                myException = e;
            }
            catch (OutOfMemoryException e)
            {
                myException = e;
            }
            catch (ObjectDisposedException e)
            {
                myException = e;
            }

            // write to file
            if (myException != null) WriteAction(SeverityLevels.Error, GlobalResources.ErrConvFailed + " " + myException.ToString());

            // True only when no listed exception occurred; the early returns above give false
            // directly, and other exception types are not caught.
            return myException == null;
        }

        /// <summary>
        /// Extract controller tags into L5K file for further processing
        /// </summary>
        private bool ConvertControllerTags(string ControllerTagBlock)
        {

            // Parses each declaration in the controller TAG block and writes its line, or expands
            // its structure.
            WriteAction(SeverityLevels.Info, GlobalResources.CvtCtlrTags);
            string myRegexController = string.Empty;
            // First alternative: "Name : Type" with an optional "[size]"; second alternative:
            // "Name OF ..." aliases.
            myRegexController += @"(?:";
            myRegexController += @"(?<TagName>\b\w+\b)" + @"\s" + @":" + @"\s";
            myRegexController += @"(?<TagType>\b\w+\b)";
            myRegexController += @"(?:" + @"\[";        // array optional if BOOL
            myRegexController += @"(?<TagArraySize>[0-9,]*)";
            myRegexController += @"\]" + @")?";
            myRegexController += @".*?" + @";" + @")";
            myRegexController += @"|";
            myRegexController += @"(?:";
            myRegexController += @"(?<Alias>\b\w+\b" + @"\s" + @"OF" + @"\s" + @".*?)";
            myRegexController += @"(?:" + @"\s+" + @".*?" + @")?" + @";" + @")";

            Regex regexController = new Regex(myRegexController, RegexOptions.Singleline);

            // Each match is one declaration up to its semicolon.
            MatchCollection myMatchController = regexController.Matches(ControllerTagBlock);
            foreach (Match myTag in myMatchController)
            {
                // Per-tag state, reset for every declaration.
                bool bRegisterConvError = false;
                bool bSkipTag = false;
                string myTagName = string.Empty;
                string myComment = string.Empty;
                string myWCF_TagArraySize = string.Empty;

                // A declared tag; the branches below are tried in order and the first one that
                // fits decides the result.
                if (myTag.Groups["TagName"].Captures.Count == 1)
                {
                    // Trimmed name used in log messages and in the output line.
                    myTagName = myTag.Groups["TagName"].Value.Trim();
                    if (myTag.Groups["TagArraySize"].Captures.Count == 1)
                    {
                        myWCF_TagArraySize = myTag.Groups["TagArraySize"].Value;
                    }

                    // Under SCADA output any non-empty array size is an error before the type is
                    // looked at.
                    if (!string.IsNullOrEmpty(myWCF_TagArraySize) && this.OutputType == OutputTypes.HMITagsforSCADA)
                    {
                        WriteAction(SeverityLevels.DebugWarning, GlobalResources.ArrayUnsInRTProf + @" <" + myTagName + "[" + myWCF_TagArraySize + "]");
                        bRegisterConvError = true;
                        myComment = " <<< " + GlobalResources.ArrayUnsInRTProf;
                    }
                    else if (myWCF_TagArraySize.Contains(","))
                    {
                        // Arrays not yet supported
                        bRegisterConvError = true;
                        // Multi-dimensional sizes such as "2,3" become errors.
                        myComment = " <<< " + GlobalResources.mdaNotSupported;
                    }
                    else if (!string.IsNullOrEmpty(myWCF_TagArraySize) && "STRING,BOOL".Contains(myTag.Groups["TagType"].Value.ToUpperInvariant()))
                    {
                        // Same "STRING,BOOL" substring test as in ConvertDatatypeStructure: arrays
                        // of these two types become errors.
                        bRegisterConvError = true;
                        myComment = " <<< " + GlobalResources.ArrayOfDataType + " <" + myTag.Groups["TagType"].Value + "> " + GlobalResources.notSupported;
                    }
                    //unsupported predefined types
                    else if (System.Enum.IsDefined(typeof(enUnsupportedL5KTypes), myTag.Groups["TagType"].Value.ToUpperInvariant()))
                    {
                        // Types in enUnsupportedL5KTypes are rejected without a search for a
                        // definition.
                        bRegisterConvError = true;
                        myComment = " <<< " + GlobalResources.PredefinedType + " <" + myTag.Groups["TagType"].Value + "> " + GlobalResources.notSupported;
                    }
                    else if (DataTypeTable.ContainsKey(myTag.Groups["TagType"].Value.ToUpperInvariant()))
                    {
                        // Supported tags
                        bRegisterConvError = false;
                    }
                    else
                    {
                        // get array
                        string myIndexation = string.Empty;
                        if (myTag.Groups["TagArraySize"].Captures.Count == 1)
                        {
                            // An array of structures is addressed through its first element, for
                            // example "Recipes[0].".
                            myIndexation = @"[0]";
                        }

                        myTagName = myTag.Groups["TagName"].Value;

                        string myDataTypeName = myTag.Groups["TagType"].Value;

                        // Starts the recursion with name prefix "CONTROLLERTAGS\Tag\" and address
                        // prefix "Tag." or "Tag[0].".
                        int iConvertFinish = ConvertDatatypeStructure(myDataTypeName, "CONTROLLERTAGS" + @"\" + myTagName + @"\", myTagName + myIndexation + ".");
                        switch (iConvertFinish)
                        {
                            case 0:
                                // The members were written, so no line is written for the tag
                                // itself.
                                bSkipTag = true;
                                break;
                            case 1:
                                WriteAction(SeverityLevels.DebugWarning, GlobalResources.CouldNotIdDT + " <" + myDataTypeName + ">. " + GlobalResources.MoreThan1Instance);
                                bRegisterConvError = true;
                                myComment = " <<< " + GlobalResources.CouldNotIdDT + " <" + myDataTypeName + ">. " + GlobalResources.MoreThan1Instance;
                                break;
                            case 2:
                                WriteAction(SeverityLevels.DebugWarning, GlobalResources.Datatype + " <" + myDataTypeName + "> " + GlobalResources.hasNoMembers);
                                bRegisterConvError = true;
                                myComment = " <<< " + GlobalResources.Datatype + " <" + myDataTypeName + "> " + GlobalResources.hasNoMembers;
                                break;
                        }
                    }
                }

                else if (myTag.Groups["Alias"].Captures.Count == 1)
                {
                    // Alias tags are not resolved; the whole "Name OF target" text becomes the
                    // name of an error line with an empty type.
                    bRegisterConvError = true;
                    myTagName = myTag.Groups["Alias"].Value;
                    myComment = " <<< " + GlobalResources.AliasTagNotSup;
                }

                else
                {
                    // Fallback for a match with no captured name or alias.
                    bRegisterConvError = true;
                    myTagName = myTag.Groups["TagName"].Value;
                    myComment = " <<< " + GlobalResources.unkTag;
                }

                // get array size
                string myArrayElements = string.Empty;
                // "[]" becomes "1" and "[10]" stays "10"; with no brackets the element count stays
                // empty.
                if (myTag.Groups["TagArraySize"].Captures.Count == 1)
                {
                    if (string.IsNullOrEmpty(myTag.Groups["TagArraySize"].Value))
                    {
                        myArrayElements = "1";
                    }
                    else
                    {
                        myArrayElements = myTag.Groups["TagArraySize"].Value;
                    }
                }

                if (!bSkipTag)
                {
                    // For example, "Counts : DINT[10]" gives name "CONTROLLERTAGS\Counts", address
                    // "Counts", type "DInt" and 10 elements.
                    WriteExportLine("CONTROLLERTAGS" + @"\" + myTagName, myTagName,
                        myTag.Groups["TagType"].Value, myArrayElements, bRegisterConvError, myComment);
                }
            }

            // Declarations that fail are written as error lines, so this method itself only ever
            // reports success.
            return true;
        }

        /// <summary>
        /// Extract program tags into L5K file for further processing
        /// </summary>
        private bool ConvertProgramTags(MatchCollection AllPgmTags, string ProgramName)
        {
            // Matches were produced by the caller's program regex, so the group names are the same
            // as in ConvertControllerTags.
            foreach (Match myTag in AllPgmTags)
            {
                bool bRegisterConvError = false;
                bool bSkipTag = false;
                string myTagName = string.Empty;
                string myComment = string.Empty;
                string myWCF_TagArraySize = string.Empty;

                // Same branch order as ConvertControllerTags: SCADA arrays, multi-dimensional
                // arrays, STRING or BOOL arrays, rejected types, known types, then user-defined
                // structures.
                if (myTag.Groups["TagName"].Captures.Count == 1)
                {
                    // Unlike the controller path, the name is not trimmed here.
                    myTagName = myTag.Groups["TagName"].Value;
                    if (myTag.Groups["TagArraySize"].Captures.Count == 1)
                    {
                        myWCF_TagArraySize = myTag.Groups["TagArraySize"].Value;
                    }


                    // Any array is an error under SCADA output.
                    if (!string.IsNullOrEmpty(myWCF_TagArraySize) && this.OutputType == OutputTypes.HMITagsforSCADA)
                    {
                        WriteAction(SeverityLevels.DebugWarning, GlobalResources.ArrayUnsInRTProf + @" <" + myTagName + "[" + myWCF_TagArraySize + "]");
                        bRegisterConvError = true;
                        myComment = " <<< " + GlobalResources.ArrayUnsInRTProf;
                    }
                    else if (myTag.Groups["TagArraySize"].Captures.Count == 1 && myTag.Groups["TagArraySize"].Value.Contains(","))
                    {
                        // A comma in the size marks a multi-dimensional array.
                        bRegisterConvError = true;
                        myComment = " <<< " + GlobalResources.mdaNotSupported;
                    }
                    else if (myTag.Groups["TagArraySize"].Captures.Count == 1 && "STRING,BOOL".Contains(myTag.Groups["TagType"].Value.ToUpperInvariant()))
                    {
                        // Arrays whose type passes the "STRING,BOOL" substring test are errors.
                        bRegisterConvError = true;
                        myComment = " <<< " + GlobalResources.ArrayOfDataType + " <" + myTag.Groups["TagType"].Value + "> " + GlobalResources.notSupported;
                    }
                    //unsupported predefined type
                    else if (System.Enum.IsDefined(typeof(enUnsupportedL5KTypes), myTag.Groups["TagType"].Value.ToUpperInvariant()))
                    {
                        // Types listed in enUnsupportedL5KTypes are rejected.
                        bRegisterConvError = true;
                        myComment = " <<< " + GlobalResources.PredefinedType + " <" + myTag.Groups["TagType"].Value + "> " + GlobalResources.notSupported;
                    }

                    else if (DataTypeTable.ContainsKey(myTag.Groups["TagType"].Value.ToUpperInvariant()))
                    {
                        //predefined types
                        bRegisterConvError = false;
                    }
                    //   nested structures
                    else
                    {
                        // get array
                        string myIndexation = string.Empty;

                        // Structure arrays are expanded through element 0.
                        if (myTag.Groups["TagArraySize"].Captures.Count == 1) myIndexation = @"[0]";

                        // Becomes the name looked up in m_AllDataTypeBlocks.
                        string myLocalDataTypeName = myTag.Groups["TagType"].Value;

                        // The program address uses the "Program:tag" scope form with a dot after
                        // it for members, for example "MainProgram:T[0].".
                        int iConvertFinish = ConvertDatatypeStructure(myLocalDataTypeName, ProgramName + @"\" + myTagName + @"\", ProgramName + ":" + myTagName + myIndexation + @".");
                        // Same result handling as for controller tags: 0 skips the tag's own line,
                        // 1 and 2 write it as an error line.
                        switch (iConvertFinish)
                        {
                            case 0:
                                bSkipTag = true;
                                break;
                            case 1:
                                WriteAction(SeverityLevels.DebugWarning, GlobalResources.CouldNotIdDT + " <" + myLocalDataTypeName + ">. " + GlobalResources.MoreThan1Instance);
                                bRegisterConvError = true;
                                myComment = " <<< " + GlobalResources.CouldNotIdDT + " <" + myLocalDataTypeName + ">. " + GlobalResources.MoreThan1Instance;
                                break;
                            case 2:
                                WriteAction(SeverityLevels.DebugWarning, GlobalResources.Datatype + " <" + myLocalDataTypeName + "> " + GlobalResources.hasNoMembers);
                                bRegisterConvError = true;
                                myComment = " <<< " + GlobalResources.Datatype + " <" + myLocalDataTypeName + "> " + GlobalResources.hasNoMembers;
                                break;
                        }
                    }
                }

                else if (myTag.Groups["Alias"].Captures.Count == 1)
                {
                    // Alias tags become error lines named by the full alias text.
                    bRegisterConvError = true;
                    myTagName = myTag.Groups["Alias"].Value;
                    myComment = " <<< " + GlobalResources.AliasTagNotSup;
                }

                else
                {
                    // Fallback for a match with neither a tag name nor an alias.
                    bRegisterConvError = true;
                    myTagName = myTag.Groups["TagName"].Value;
                    myComment = " <<< " + GlobalResources.unkTag;
                }

                //array size
                string myArrayElements = string.Empty;
                // Empty brackets count as one element.
                if (myTag.Groups["TagArraySize"].Captures.Count == 1)
                {
                    if (string.IsNullOrEmpty(myTag.Groups["TagArraySize"].Value))
                    {
                        myArrayElements = "1";
                    }
                    else
                    {
                        myArrayElements = myTag.Groups["TagArraySize"].Value;
                    }
                }

                if (!bSkipTag)
                {
                    // Program tags are named "Program\Tag" and addressed as "Program:Tag", for
                    // example "MainProgram\Level" and "MainProgram:Level".
                    WriteExportLine(ProgramName + @"\" + myTagName, ProgramName + ":" + myTagName,
                        myTag.Groups["TagType"].Value, myArrayElements, bRegisterConvError, myComment);
                }
            }

            // Failures are written as error lines, so the caller's false branch is never reached
            // from this method.
            return true;
        }
    }
}
