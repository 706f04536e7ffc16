/*
 * Turns an exported L5X XML document of controller and program tags into tag output lines. Each
 * accepted tag is written to TagWR, and each rejected tag is written to ErrTagWR with its reason
 * appended to the comment. DoConvertTags runs AnalyseL5XBlocks, which checks for a single root
 * element and stores every DataType element in m_AllDataTypeBlocks, then passes controller tags to
 * ConvertControllerTags and each program's tags to ConvertProgramTags. A tag whose type is neither
 * in DataTypeTable nor in enUnsupportedL5XTypes is expanded through ConvertDatatypeStructure,
 * which recurses through nested structure members. Every line, accepted or rejected, goes through
 * WriteExportLine, which maps the type, cleans the name and address and counts the line.
 * InputXmlDoc must be set before conversion.
 */
using System;
using System.IO;
using System.Xml;
using Resources = ModbusPlugin.Resources;

namespace TagConverterLegacy
{
	/// <summary>
	/// Converts tags which are exported as L5X at a <tt>Allen Bradley EIP C-Logix</tt>.
	/// Procedure to export tags: Go to ControllerTags at the organizer, right click, follow "Export Controller Tags"
	/// <ul>
	/// <li>Scans tags down to the members of user defined data types</li>
	/// </ul>
	/// </summary>
	public class ABL5XTagConverter : TagConverterBase
	{
		/// <summary>
		/// Hash of valid L5X datatypes and their Citect equivalent.
		/// </summary>
		private System.Collections.Hashtable DataTypeTable;

		/// <summary>
		/// All DataType blocks of the input document.
		/// </summary>
		private XmlNodeList m_AllDataTypeBlocks;

		/// <summary>
		/// Input XML document
		/// </summary>
		private XmlDocument inputXmlDoc;

		/// <summary>
		/// Sets the connection type that both capability checks below require, and fills
		/// DataTypeTable. Keys are upper-case, so every lookup upper-cases the L5X type first;
		/// Hashtable.Add throws on a repeated key, so each key can be added only once.
		/// </summary>
		public ABL5XTagConverter() : base()
		{
			connectionType = ConnectionTypes.Allen_Bradley_EIP_C_Logix;

			//hashtable DataType Conversion
			DataTypeTable = new System.Collections.Hashtable();
			// BOOL and BIT map to the same output type, so a bit and a boolean produce identical
			// type fields.
			DataTypeTable.Add("BOOL","Bool");
			DataTypeTable.Add("BIT","Bool");
			// SINT Allen Bradley 8-bit Signed Integer
			// INT Allen Bradley 16-bit Signed Integer
			// DINT Allen Bradley 32-bit Signed Integer
			DataTypeTable.Add("SINT","SInt");
			DataTypeTable.Add("INT","Int");
			DataTypeTable.Add("DINT","DInt");
			DataTypeTable.Add("REAL","Real");
			// A type outside this table is rejected as predefined or expanded as a structure by
			// the tag converters; if it reaches WriteExportLine as accepted, it is rejected there
			// as unknown.
			DataTypeTable.Add("STRING","String");
		}

		/// <summary>
		/// Checks whether a connection output can be created.<br/>
		///  - connectionTypeIsNotCompatible
		/// </summary>
		/// <returns>Returns the converter states collected by the checks.</returns>
		protected override ConverterStates DoCanCreateConnectionOutput
		{
			get
			{
				// Starts from the base class states and only adds flags, so a failure found by the
				// base check is never cleared here.
				ConverterStates states = base.DoCanCreateConnectionOutput;
				if (connectionType != ConnectionTypes.Allen_Bradley_EIP_C_Logix)
				{
					states |= ConverterStates.ConnectionTypeInvalid;
				}

				return states;
			}
		}

		/// <summary>
		/// Checks whether the tags can be converted.<br/>
		///  - inputFormatInvalid<br/>
		///  - connectionTypeIsNotCompatible<br/>
		/// </summary>
		/// <returns>Returns the converter states collected by the checks.</returns>
		protected override ConverterStates DoCanConvertTags
		{
			get
			{
				ConverterStates states = base.DoCanConvertTags;
				// Both the L5X format and a loaded document are required; a missing document is
				// reported as an invalid input format rather than as a separate state.
				if (InputFormat != InputFormats.L5X || InputXmlDoc == null)
				{
					states |= ConverterStates.InputFormatInvalid;
				}

				if (connectionType != ConnectionTypes.Allen_Bradley_EIP_C_Logix)
				{
					states |= ConverterStates.ConnectionTypeInvalid;
				}

				return states;
			}
		}

		/// <summary>
		/// Does conversion respecting the member data.
		/// </summary>
		/// <returns>Returns success of conversion process.</returns>
		protected override bool DoConvertTags()
		{
			bool convertProcessSuccess = false;
			// Only L5X is handled; any other input format leaves the result false without writing
			// output.
			switch (inputFormat)
			{
				case InputFormats.L5X:
					convertProcessSuccess = AnalyseL5XBlocks();
					break;
			}

			return convertProcessSuccess;
		}

		/// <summary>
		/// Evaluates if a name has a file type of this tag converter.
		/// Whether or not it exists is not examined.
		/// </summary>
		/// <param name="strFileName">File name.</param>
		/// <returns></returns>
		public override bool IsMyFileType(string strFileName)
		{
			bool isMine = false;
			// Case and trailing whitespace are ignored, so "Plant.l5x " matches while
			// "Plant.l5x.bak" does not.
			string fileName = strFileName.ToUpperInvariant().TrimEnd();
			if (fileName.EndsWith(".L5X")) isMine = true;

			return isMine;
		}

		/// <summary>
		/// Writes a tag line in the citect syntax.
		/// Rejected tags are written to ErrTagWR.
		/// </summary>
		/// <param name="VarName">Tag name</param>
		/// <param name="VarAddress">Tag address</param>
		/// <param name="L5XDatatype">Data type in the L5X file</param>
		/// <param name="ArrayElements">Array dimension</param>
		/// <param name="IsConvertError">True if the tag is rejected</param>
		/// <param name="Comment">A comment</param>
		private void WriteExportLine(string VarName, string VarAddress,
			string L5XDatatype, string ArrayElements, bool IsConvertError, string Comment)
		{
			string strNewTagListLine = string.Empty;
			string citectDatatype = string.Empty;
			string stringLen = string.Empty;

			// A tag that the caller has already rejected keeps its L5X type and its raw name and
			// address; only commas in its dimension text become underscores, e.g. "2,3" becomes
			// "2_3".
			if (IsConvertError)
			{
				citectDatatype = L5XDatatype;
				ArrayElements = ArrayElements.Replace(",","_");
			}
			else
			{
				// A type missing from DataTypeTable turns an accepted tag into a rejected one; the
				// L5X type is kept and the reason is appended to the caller's comment.
				if (DataTypeTable.ContainsKey(L5XDatatype.ToUpperInvariant()))
				{
					citectDatatype = DataTypeTable[L5XDatatype.ToUpperInvariant()].ToString();
					if (L5XDatatype.ToUpperInvariant() == "STRING")
					{
						// Only STRING gets a length value; every other type leaves the length
						// field empty.
						stringLen = "82";
					}
				}
				else
				{
					IsConvertError = true;
					citectDatatype = L5XDatatype;
					Comment = Comment + " <<< "
						+ Resources.GlobalResources.Datatype + " <"+ citectDatatype + "> "
						+ Resources.GlobalResources.warnTypUnkUns;
				}

				//Tag Length <=128
				if (VarAddress.Length > 128)
				{
					// The length check also runs after an unknown-type rejection, so both reasons
					// can be appended, each after its own " <<< " marker. A long address usually
					// comes from a deeply nested member path.
					IsConvertError = true;
					citectDatatype = L5XDatatype;
					WriteAction(SeverityLevels.DebugWarning,
						Resources.GlobalResources.LenOver128 + " <" + VarAddress + ">.");
					Comment = Comment + " <<< " + Resources.GlobalResources.LenOver128;
				}
			}

			//  Strip illegal characters and whitespace from tag name and tag address
			if (!IsConvertError) 
			{
				// Cleaning runs only for tags still accepted at this point; t and u keep the
				// originals so that any change can be reported. Example: name "CONTROLLERTAGS\Tank
				// Level,1" becomes "CONTROLLERTAGS\TankLevel_1".
				string t = VarName;
				VarName = VarName.Replace(" ", ""); // whitespace
				VarName = VarName.Replace(",", "_");
				VarName = VarName.Replace("\"", "_");
				VarName = VarName.Replace("'", "_");
				// Utils.ListSeparator is removed outright, unlike commas and quotes, which become
				// underscores.
				VarName = VarName.Replace(Utils.ListSeparator, "");
				// Citect variant
				if (OutputType == OutputTypes.HMITagsforSCADA)
				{
					// For HMITagsforSCADA output the name also passes through
					// CleanTagNameForSCADA; the address never does.
					VarName = CleanTagNameForSCADA(VarName);
				}
				VarName = VarName.Trim(); // leading/trailing, again

				string u = VarAddress;
				VarAddress = VarAddress.Replace(" ","");
				VarAddress = VarAddress.Replace(",","_");
				VarAddress = VarAddress.Replace("\"","_");
				VarAddress = VarAddress.Replace("'","_");
				VarAddress = VarAddress.Replace(Utils.ListSeparator,"");
				VarAddress = VarAddress.Trim();

				// Any difference, including trimmed outer whitespace, appends a single note that
				// does not say which characters were removed.
				if (!VarAddress.Equals(u) || !VarName.Equals(t))
					Comment = Comment + " <<< " + Resources.GlobalResources.IllegalCharsRem;
			}

			// Trimming drops the leading space of " <<< " when the comment passed in was empty.
			Comment = Comment.Trim();
			// CreateTagOutputLine builds the line from positional fields. The connection name and
			// selectedCycle come from the converter's own state, and the run of blank fields is
			// empty for every tag.
			strNewTagListLine = CreateTagOutputLine(
				VarName, connectionName,
				VarAddress, citectDatatype,
				stringLen, ArrayElements,
				"2", selectedCycle,
				"", "", "", "", "", "", "", "", "", "", "",
				Comment);

			// Each line goes to exactly one writer and increments exactly one counter, so iCount
			// plus iErrCount equals the number of lines written.
			if (IsConvertError)
			{
				ErrTagWR.WriteLine(strNewTagListLine);
				iErrCount++;
			}
			else
			{
				TagWR.WriteLine(strNewTagListLine);
				iCount++;
			}
		} // function

		/// <summary>
		/// Converts tags inside a udt block recursively.
		/// </summary>
		/// <param name="UserDataType">UDT identifier to lookup in XML file</param>
		/// <param name="WCF_TagNamePrefix">Tag name prefix with "\" as namespace separator</param>
		/// <param name="WCF_TagAdressPrefix">Tag address prefix with ".member" as namespace separator</param>
		/// <returns>0=OK, 1=Datatype defined more than once, 2=Datatype not found or without members</returns>
		private int ConvertDatatypeStructure(string UserDataType,
			string WCF_TagNamePrefix, string WCF_TagAdressPrefix)
		{
			// statistics
			int convStatTotalConv = 0;
			int convStatUnsuppAliasTag = 0;
			int convStatUnsuppOther = 0;
			int convStatUnsuppHidden = 0;
			int convStatUnsuppRecursive = 0;
			int convStatUnsuppPredef = 0;
			int convStatUnsuppArrays = 0;
			int convStatUnsuppMultiDim = 0;

			WriteAction(SeverityLevels.Debug, 
				Resources.GlobalResources.ResolvingDatatypeStr + " <" + UserDataType + ">");

			// When AnalyseL5XBlocks found no DataType elements, every structure reference is
			// reported as not found (2) and the caller rejects its tag.
			if (m_AllDataTypeBlocks == null)
			{
				return 2;
			}

			// locate the udt block withing the array of udt blocks we found at the root element
			XmlNode DataTypeBlockAtKey = null;
			// The name match ignores case, and the scan returns 1 at a second match, so a
			// duplicated type name rejects every tag of that type instead of picking one.
			foreach (XmlNode eachDatatypeBlock in m_AllDataTypeBlocks)
			{
				if (eachDatatypeBlock.Attributes.GetNamedItem("Name").Value.ToUpperInvariant() == UserDataType.ToUpperInvariant())
				{
					if (DataTypeBlockAtKey != null)
					{
						return 1;
					}
					else
					{
						DataTypeBlockAtKey = eachDatatypeBlock;
					}
				}
			}
			if (DataTypeBlockAtKey == null)
			{
				return 2;
			}

			// look for members within a udt
			XmlNode OldDT_NodeOfMembers = DataTypeBlockAtKey["Members"];
			// A type without a Members element, or with an empty one, cannot be expanded and
			// returns 2, the same code as a type that was not found.
			if (OldDT_NodeOfMembers == null)
			{
				return 2;
			}
			if (OldDT_NodeOfMembers.ChildNodes.Count < 1)
			{
				return 2;
			}

			int numHiddenBoolHostMembersFound = 0;
			// Each child of Members yields either exactly one written line or, when it is a
			// structure that expands, the lines of its own members.
			foreach (XmlNode OldDT_NodeOfEach_Member in OldDT_NodeOfMembers.ChildNodes)
			{
				convStatTotalConv++;
				bool isConvertError = false;
				bool writeThisTag = true;
				string m_VarName = string.Empty;
				string CitectReasonForRejection = string.Empty;

				XmlNode NodeDimension = OldDT_NodeOfEach_Member.Attributes.GetNamedItem("Dimension");
				m_VarName = OldDT_NodeOfEach_Member.Attributes.GetNamedItem("Name").Value;
				string tagOriginalType = OldDT_NodeOfEach_Member.Attributes.GetNamedItem("DataType").Value;
				string CitectTypeOfVar = tagOriginalType.ToUpperInvariant();
				string m_BitNumber = "";
				XmlNode BitNumberAttribute = OldDT_NodeOfEach_Member.Attributes.GetNamedItem("BitNumber");
				if (BitNumberAttribute != null)
				{
					m_BitNumber = BitNumberAttribute.Value;
				}

				string m_Dimension1 = "";
				int m_Dimension1Value = 0;
				// A Dimension of "0" means a scalar. TryParse leaves the value at 0 when the text
				// is not a single number, e.g. "2 3"; the first check below then does not fire,
				// and the multi-dimension check catches it.
				if ((NodeDimension != null) && (NodeDimension.Value.Trim() != "0"))
				{
					m_Dimension1 = NodeDimension.Value.Trim();
					int.TryParse(m_Dimension1, out m_Dimension1Value);
				}
				// Hidden is read here but is only consulted for members whose type is in
				// DataTypeTable. The branches below are tested in order and the first match
				// decides, so array checks come before any type lookup.
				XmlNode NodeHidden = OldDT_NodeOfEach_Member.Attributes.GetNamedItem("Hidden");

				// Datatype checks...............
				if ((m_Dimension1Value != 0) && OutputType == OutputTypes.HMITagsforSCADA)
				{
					WriteAction(SeverityLevels.Info, 
						Resources.GlobalResources.ArrayUnsInRTProf + " <" + m_VarName + "[" + m_Dimension1 + "]");
					convStatUnsuppArrays++;
					isConvertError = true;
					CitectReasonForRejection = " <<< " + Resources.GlobalResources.ArrayUnsInRTProf;
				}
				else if (m_Dimension1.Contains(" ") || m_Dimension1.Contains(","))
				{
					// multidim array
					WriteAction(SeverityLevels.Info,
						Resources.GlobalResources.ErrMultiDimArray + " <" + m_VarName + m_BitNumber + "[" + m_Dimension1 + "] " + Resources.GlobalResources.notSupported);
					convStatUnsuppMultiDim++;
					isConvertError = true;
					CitectReasonForRejection = " <<< " + Resources.GlobalResources.mdaNotSupported;
				}
				else if ((m_Dimension1Value != 0) && ((CitectTypeOfVar.Contains("STRING")) || (CitectTypeOfVar.Contains("BOOL"))))
				{
					// Arrays of strings or booleans are rejected; Contains also matches any type
					// whose name merely includes STRING or BOOL.
					WriteAction(SeverityLevels.Info, 
						Resources.GlobalResources.Datatype + " <" + tagOriginalType +
						"> " + Resources.GlobalResources.forArray + " <" + m_VarName +
						"[" + m_Dimension1 + "]> " + Resources.GlobalResources.notSupported);
					convStatUnsuppArrays++;
					isConvertError = true;
					CitectReasonForRejection = 
						" <<< " + Resources.GlobalResources.ArrayOfDataType + " <" + tagOriginalType + "> " + Resources.GlobalResources.notSupported;
				}
				else if (!string.IsNullOrEmpty(m_BitNumber))
				{
					// A member with a BitNumber is accepted as a boolean whatever its declared
					// DataType says, and BOOL replaces that type for the output line.
					numHiddenBoolHostMembersFound++;
					isConvertError = false;
					tagOriginalType = "BOOL";
				}
				else if (!string.IsNullOrEmpty(m_VarName))
				{
					if (DataTypeTable.ContainsKey(CitectTypeOfVar))
					{
						// A table-typed member whose Hidden attribute is "true", compared without
						// case, is rejected; other table-typed members are accepted as they are.
						if ((NodeHidden != null) && (NodeHidden.Value.ToUpperInvariant() == "TRUE"))
						{
							WriteAction(SeverityLevels.DebugWarning, 
								"<" + m_VarName.Trim() + "> " + Resources.GlobalResources.withHiddenAttUns);
							convStatUnsuppHidden++;
							isConvertError = true;
							CitectReasonForRejection = 
								" <<< BitHostMember " + Resources.GlobalResources.withHiddenAttUns;
						}
						else
						{
							numHiddenBoolHostMembersFound++;
							isConvertError = false;
						}
					}
					else
					{
						// Enum.IsDefined compares names case-sensitively, which works because the
						// type text was upper-cased. Predefined structures listed there are
						// rejected instead of being expanded.
						if (Enum.IsDefined(typeof(enUnsupportedL5XTypes), CitectTypeOfVar))
						{
							WriteAction(SeverityLevels.Info, 
								Resources.GlobalResources.PredefinedType + " " + Resources.GlobalResources.notSupported
								+ " <" + m_VarName + ", " + tagOriginalType + ">.");
							convStatUnsuppPredef++;
							isConvertError = true;
							CitectReasonForRejection = 
								" <<< " + 
								Resources.GlobalResources.PredefinedType + " <" + tagOriginalType + "> " + Resources.GlobalResources.notSupported;
						}
						else
						{
							// Recursion stops when the member's name already appears between dots
							// in the address prefix, e.g. member "Level" under "Tank.Level." is
							// rejected. The match is by member name, not by type name, and the
							// first segment of the prefix has no leading dot.
							if (WCF_TagAdressPrefix.Contains("." + m_VarName + "."))
							{
								WriteAction(SeverityLevels.Info, 
									Resources.GlobalResources.InfRecursionInDTS + " <"
									+ WCF_TagAdressPrefix + "> with <" + m_VarName + ">.");
								convStatUnsuppRecursive++;
								isConvertError = true;
								CitectReasonForRejection = " <<< " + Resources.GlobalResources.InfRecursionInDTS;
							}
							else
							{
								//Udts
								string m_Dimension1_Print = string.Empty;
								// Only the first element of an array member is expanded, so its
								// nested members are written once, with index [0] in the address.
								if (!string.IsNullOrEmpty(m_Dimension1))
								{
									m_Dimension1_Print = "[0]";
								}

								// This recurses into the member's own structure. The name prefix
								// gets "\" and the address prefix gets "." per level, e.g. name
								// "CONTROLLERTAGS\Tank\Level\" and address "Tank.Level.". Array
								// members are addressed in their first element, as in
								// "Tank.Level[0].".
								int retVal = ConvertDatatypeStructure(tagOriginalType,
									WCF_TagNamePrefix + m_VarName + "\\", WCF_TagAdressPrefix + m_VarName + m_Dimension1_Print + ".");

								// Code 0 means the nested call wrote its own lines, so this member
								// gets none. Codes 1 and 2 reject the member with a reason, and it
								// is then written as a single line.
								switch (retVal)
								{
									case 0:
										writeThisTag = false;
										break;
									case 1:
										WriteAction(SeverityLevels.Info, 
											Resources.GlobalResources.CouldNotIdDT + " <" + tagOriginalType + 
											">. " + Resources.GlobalResources.MoreThan1Instance);
										isConvertError = true;
										CitectReasonForRejection = 
											" <<< " + Resources.GlobalResources.CouldNotIdDT + " <" + tagOriginalType + 
											">. " + Resources.GlobalResources.MoreThan1Instance;
										break;
									case 2:
										WriteAction(SeverityLevels.Info, 
											Resources.GlobalResources.Datatype + " <" + tagOriginalType + "> " + Resources.GlobalResources.hasNoMembers);
										isConvertError = true;
										CitectReasonForRejection = 
											" <<< " + Resources.GlobalResources.Datatype + " <" + tagOriginalType + "> " + Resources.GlobalResources.hasNoMembers;
										break;
									default:
										break;
								}
							}
						}
					}
				}
				else
				{
					// A member with an empty Name is rejected as an unknown tag.
					WriteAction(SeverityLevels.Error, Resources.GlobalResources.unkTag);
					convStatUnsuppRecursive++;
					isConvertError = true;
					CitectReasonForRejection = " <<< " + Resources.GlobalResources.unkTag;
				}
				//This conversion will as often as possible detach members from udts and export them each
				//into Citect Datatypes if possible.

				string arrayDimEqualsTo = string.Empty;
				// Scalar members are written with an array size of "1"; array members keep their
				// dimension text.
				if (string.IsNullOrEmpty(m_Dimension1))
				{
					arrayDimEqualsTo = "1";
				}
				else
				{
					arrayDimEqualsTo = m_Dimension1;
				}

				// writeThisTag is false only after a successful structure expansion. All other
				// members, accepted or rejected, fall through and get exactly one line.
				if (!writeThisTag) continue;

				// The address of this member itself never carries the [0] index; that index
				// appears only in the addresses of members expanded below an array member.
				WriteExportLine(
					WCF_TagNamePrefix + m_VarName,
					WCF_TagAdressPrefix + m_VarName,
					tagOriginalType,
					arrayDimEqualsTo, isConvertError, CitectReasonForRejection);

			} // OldDT_NodeOfEach_Member

			// Statistics
			WriteAction(SeverityLevels.Debug,
				Resources.GlobalResources.Datatype + ": " + UserDataType);
			// These statistics are logged per structure, after the lines and statistics of any
			// nested structures. iCount is the running total for the whole conversion, not for
			// this structure.
			WriteAction(SeverityLevels.Debug, 
				"  " + Resources.GlobalResources.infoConvTags + " " + convStatTotalConv.ToString());
			WriteAction(SeverityLevels.Debug,
				"  " + Resources.GlobalResources.infoUnsAliasTags + " " + convStatUnsuppAliasTag.ToString());
			WriteAction(SeverityLevels.Debug,
				"  " + Resources.GlobalResources.infoUnsRecurs + " " + convStatUnsuppRecursive.ToString());
			WriteAction(SeverityLevels.Debug,
				"  " + Resources.GlobalResources.infoUnsPredefTypes + " " + convStatUnsuppPredef.ToString());
			WriteAction(SeverityLevels.Debug,
				"  " + Resources.GlobalResources.infoUnsArrays + " " + convStatUnsuppArrays.ToString());
			WriteAction(SeverityLevels.Debug, 
				"  " + Resources.GlobalResources.infoUnsMultiDim + " " + convStatUnsuppMultiDim.ToString());
			WriteAction(SeverityLevels.Debug, 
				"  " + Resources.GlobalResources.infoUnsOther + " " + convStatUnsuppOther.ToString());
			WriteAction(SeverityLevels.Debug, 
				"  " + Resources.GlobalResources.infoTotalConverted + " " + iCount.ToString());

			// Returns 0 whenever the members were scanned, even if every member was rejected;
			// rejections appear only in the error output.
			return 0;
		} //func

		/// <summary>
		/// Converts an XML document which was loaded from an L5X file into the tag export.
		/// </summary>
		/// <returns></returns>
		private bool AnalyseL5XBlocks()
		{
			WriteAction(SeverityLevels.Info, Resources.GlobalResources.startConvL5x);
			// declare exception type holders
			Exception caughtExceptions = null;

			try
			{
				//search for Controller tag-blocks and Program tag-blocks
				WriteAction(SeverityLevels.Debug, "Identify component-blocks: DataType, Controller/Tags, Program/Tags...");

				// Exactly one root element is required; zero, or several, stops the conversion
				// before anything is written.
				XmlNodeList rootElementsInFile = InputXmlDoc.GetElementsByTagName("RSLogix5000Content");
				if (rootElementsInFile.Count != 1)
				{
					WriteAction(SeverityLevels.Error, "L5x file format invalid");
					return false;
				}
				else
				{
					WriteAction(SeverityLevels.Debug, "Valid L5x header");
				}

				// Get Datatypes
				XmlNodeList DT_AllDataTypeBlocks;
				// GetElementsByTagName searches the whole document, so DataType elements at any
				// depth are collected. They must be stored before any tag is converted, because
				// ConvertDatatypeStructure reads m_AllDataTypeBlocks.
				DT_AllDataTypeBlocks = InputXmlDoc.GetElementsByTagName("DataType");
				int numDataTypeBlocksFound = DT_AllDataTypeBlocks.Count;
				if (numDataTypeBlocksFound == 0)
				{
					WriteAction(SeverityLevels.Debug, Resources.GlobalResources.infoNoDTB);
					// Setting the field to null also discards blocks kept from a previously
					// converted document.
					m_AllDataTypeBlocks = null;
				}
				else
				{
					WriteAction(SeverityLevels.Debug, Resources.GlobalResources.infoFoundDTB);
					m_AllDataTypeBlocks = DT_AllDataTypeBlocks;
				}

				//Controller
				XmlNodeList listControllerTagBlocks;
				// Controller tags are converted before program tags, so controller lines come
				// first in both outputs.
				listControllerTagBlocks = InputXmlDoc.SelectNodes("//Controller/Tags/Tag");
				int numTagBlocksFound = listControllerTagBlocks.Count;
				if (numTagBlocksFound == 0)
				{
					WriteAction(SeverityLevels.Debug, 
						Resources.GlobalResources.DetNoCtlrTagBlk);
				}
				else
				{
					WriteAction(SeverityLevels.Debug, 
						Resources.GlobalResources.DetCtlrTagBlk);
					if (!ConvertControllerTags(listControllerTagBlocks)) return false;
				}

				//Program
				XmlNodeList listProgramTagBlocks;
				listProgramTagBlocks = InputXmlDoc.SelectNodes("//Program/Tags/Tag");
				if (listProgramTagBlocks.Count == 0)
				{
					WriteAction(SeverityLevels.Debug, 
						Resources.GlobalResources.DetNoPgmTagBlk);
				}
				else
				{
					WriteAction(SeverityLevels.Debug, 
						Resources.GlobalResources.DetOnePgmTagBlk);
					// Each Program element is queried again by its Name attribute, so that its
					// tags are converted with that program name as prefix; programs without tags
					// are logged and skipped.
					XmlNodeList ProgramElements = InputXmlDoc.GetElementsByTagName("Program");
					if (ProgramElements == null || ProgramElements.Count == 0)
					{
						return false;
					}

					string foundProgramName="";
					string queryForTagBlockOfProgram = "";
					XmlNodeList tagsOfPgm;
					foreach (XmlNode PrgElem in ProgramElements)
					{
						//Query2: find Tag children of Program
						foundProgramName = PrgElem.Attributes.GetNamedItem("Name").Value;
						// The name is placed in double quotes inside the XPath expression, e.g.
						// //Program[@Name = "Main"]/Tags/Tag.
						queryForTagBlockOfProgram = "//Program[@Name = \"" + foundProgramName + "\"]/Tags/Tag";
						tagsOfPgm = InputXmlDoc.SelectNodes(queryForTagBlockOfProgram);
						if (tagsOfPgm.Count > 0)
						{
							WriteAction(SeverityLevels.Info, 
								Resources.GlobalResources.CvtTagsOfPgm + " " 
								+ foundProgramName + "...");
							if (!ConvertProgramTags(tagsOfPgm, foundProgramName))
							{
								WriteAction(SeverityLevels.Error, 
									Resources.GlobalResources.ErrCvtTagsOfPgm + " "
									+ foundProgramName);
								return false;
							}
						}
						else
						{
							WriteAction(SeverityLevels.Debug, 
								Resources.GlobalResources.DetNoTagsInPgm + " " + foundProgramName);
							continue;
						} // elsif numTagBlocksFound
					} // foreach PrgElem
				} //elsif listTagBlocks.Count
			}
			catch (XmlException xe)
			{
				// Only these exception types become a logged failure; any other exception
				// propagates to the caller.
				caughtExceptions = xe;
			}
			catch (ArgumentException ae)
			{
				caughtExceptions = ae;
			}
			catch (IOException ie)
			{
				caughtExceptions = ie;
			}
			catch (OutOfMemoryException oe)
			{
				caughtExceptions = oe;
			}
			catch (System.ObjectDisposedException oe)
			{
				caughtExceptions = oe;
			}

			// The listed exceptions are logged and reported as a failed conversion.
			if (caughtExceptions != null)
			{
				WriteAction(SeverityLevels.Error, 
					Resources.GlobalResources.ErrConvFailed + " " + caughtExceptions.ToString());
			} // if OK

			// The early returns above report false without the conversion-failed message; they log
			// their own message or, when no Program element is found, none at all.
			return caughtExceptions == null;
		} // function

		/// <summary>
		/// Converts top-level controller tags. Each is named "CONTROLLERTAGS\&lt;name&gt;" and
		/// addressed by its bare name. Unlike in program tags, TagType is required and is compared
		/// case-sensitively with "Base" and "Alias".
		/// </summary>
		private bool ConvertControllerTags(XmlNodeList ControllerTagBlock)
		{
			WriteAction(SeverityLevels.Info, Resources.GlobalResources.CvtCtlrTags);

			foreach (XmlNode e in ControllerTagBlock)
			{
				bool isConvertError = false;
				bool writeThisTag = true;
				string m_VarName = string.Empty;
				string CitectReasonForRejection = string.Empty;
				string L5XDatatype = "";

				m_VarName = e.Attributes.GetNamedItem("Name").Value;
				XmlNode NodeDimensions = e.Attributes.GetNamedItem("Dimensions");
				// There might be no dimension key in a base-tag (not struct/array) at all
				string m_Dimensions = NodeDimensions == null ? "" : NodeDimensions.Value.Trim().Replace(" ", ",");
				// Dimensions lists sizes separated by spaces, which become commas: "2 3" becomes
				// "2,3" and is then caught by the multi-dimension check. A value of "0" means a
				// scalar.
				if (m_Dimensions == "0")
				{
					m_Dimensions = "";
				}
				//##This is for tags of type BASE
				if (e.Attributes.GetNamedItem("TagType").Value == "Base")
				{
					// The type is upper-cased so that the table and enum lookups match. The
					// branches below are tested in order and the first match decides, so arrays
					// are screened before the type is looked up.
					L5XDatatype = e.Attributes.GetNamedItem("DataType").Value.ToUpperInvariant();
					// skip arrays flag as incompletely converted when in RTProfile and do not convert to udt
					if ((!string.IsNullOrEmpty(m_Dimensions)) && OutputType == OutputTypes.HMITagsforSCADA)
					{
						WriteAction(SeverityLevels.Info, 
							Resources.GlobalResources.ArrayUnsInRTProf + " <" + m_VarName + "[" + m_Dimensions + "]");
						isConvertError = true;
						CitectReasonForRejection = " <<< " + Resources.GlobalResources.ArrayUnsInRTProf;
					}
					else if (m_Dimensions.Contains(","))
					{
						// multidim array
						isConvertError = true;
						CitectReasonForRejection = " <<< " + Resources.GlobalResources.mdaNotSupported;
					}
					else if ((m_Dimensions.Length > 0) && ((L5XDatatype.Contains("STRING")) || (L5XDatatype.Contains("BOOL"))))
					{
						isConvertError = true;
						CitectReasonForRejection =
							" <<< " + Resources.GlobalResources.ArrayOfDataType + " <" + L5XDatatype + "> " + Resources.GlobalResources.notSupported;
					}
					// skip specific unsupported types
					else if (Enum.IsDefined(typeof(enUnsupportedL5XTypes), L5XDatatype))
					{
						isConvertError = true;
						CitectReasonForRejection = 
							" <<< " + 
							Resources.GlobalResources.PredefinedType + " <" + L5XDatatype + "> " + Resources.GlobalResources.notSupported;
					}
					else if (DataTypeTable.ContainsKey(L5XDatatype))
					{
						isConvertError = false;
					}
					else
					{
						//#### udts
						string m_DimensionString = string.Empty;
						// An array structure tag expands only element [0], e.g. tag "Tank" with
						// dimension 4 gives address prefix "Tank[0].".
						if (m_Dimensions.Length > 0)
						{
							m_DimensionString = "[0]";
						}

						string tmpL5XDatatype = L5XDatatype;

						int retVal = ConvertDatatypeStructure(tmpL5XDatatype,
							"CONTROLLERTAGS\\" + m_VarName + "\\", m_VarName + m_DimensionString + ".");
						// Code 0 means the members were written, so this tag gets no line of its
						// own; ConvertDatatypeStructure returns only 0, 1 or 2.
						switch (retVal)
						{
							case 0:
								writeThisTag = false;
								break;
							case 1:
								WriteAction(SeverityLevels.Info, 
									Resources.GlobalResources.CouldNotIdDT + " <" + tmpL5XDatatype + ">. "
									+ Resources.GlobalResources.MoreThan1Instance);
								isConvertError = true;
								CitectReasonForRejection = " <<< " + Resources.GlobalResources.CouldNotIdDT
									+ " <" + tmpL5XDatatype + ">. " + Resources.GlobalResources.MoreThan1Instance;
								break;
							case 2:
								WriteAction(SeverityLevels.Info, 
									Resources.GlobalResources.Datatype + " <" + tmpL5XDatatype + "> " +
									Resources.GlobalResources.hasNoMembers);
								isConvertError = true;
								CitectReasonForRejection = 
									" <<< " + Resources.GlobalResources.Datatype + " <" + tmpL5XDatatype + "> " +
									Resources.GlobalResources.hasNoMembers;
								break;
						}
					}
				}
				//##Aliases
				else if (e.Attributes.GetNamedItem("TagType").Value == "Alias")
				{
					//Y UNSUPPORTED
					isConvertError = true;
					// Alias tags are always rejected. L5XDatatype stays empty for them, so their
					// error line carries no type.
					CitectReasonForRejection =
						" <<< "+ Resources.GlobalResources.AliasTagNotSup;
				}
				//##Other tag types
				else
				{
					isConvertError = true;
					CitectReasonForRejection = " <<< " + Resources.GlobalResources.unkTag;
				}

				string arrayDimEqualsTo = string.Empty;
				// Scalar controller tags get an empty array size here, while program tags and
				// structure members get "1".
				if (NodeDimensions != null && !string.IsNullOrEmpty(NodeDimensions.Value))
				{
					arrayDimEqualsTo = NodeDimensions.Value.Trim().Replace(" ", ",");
					if (arrayDimEqualsTo == "0")
					{
						arrayDimEqualsTo = "";
					}
				}

				if (!writeThisTag) continue;

				WriteExportLine(
					"CONTROLLERTAGS\\" + m_VarName, m_VarName, L5XDatatype,
					arrayDimEqualsTo, isConvertError, CitectReasonForRejection);
			} //foreach
			return true;
		} //function

		/// <summary>
		/// Converts the tags of one program: names become "&lt;program&gt;\&lt;tag&gt;" and
		/// addresses "&lt;program&gt;:&lt;tag&gt;". The checks follow ConvertControllerTags, except
		/// that a missing TagType counts as BASE and is compared without case, and a missing
		/// DataType becomes empty.
		/// </summary>
		private bool ConvertProgramTags(XmlNodeList nodesPgmTags, string ProgramName)
		{
			foreach (XmlNode NodeTagEach in nodesPgmTags)
			{
				bool isConvertError = false;
				bool writeThisTag = true;
				string m_VarName = string.Empty;
				string CitectReasonForRejection = string.Empty;

				m_VarName = NodeTagEach.Attributes.GetNamedItem("Name").Value;
				XmlNode NodeTagType = NodeTagEach.Attributes.GetNamedItem("TagType");
				string tagType = (NodeTagType == null) ? "BASE" : NodeTagType.Value.ToUpperInvariant();
				XmlNode NodeDimensions = NodeTagEach.Attributes.GetNamedItem("Dimensions");
				// Dimensions might not exist for base Tags (not for struct/array) at all
				string m_Dimensions = (NodeDimensions == null) ? "" : NodeDimensions.Value.Trim();
				// Spaces between sizes become commas, so the comma check below detects a
				// multi-dimensional tag.
				m_Dimensions = m_Dimensions.Replace(" ", ",");
				if (m_Dimensions == "0")
				{
					m_Dimensions = "";
				}

				XmlNode NodeDataType = NodeTagEach.Attributes.GetNamedItem("DataType");
				string L5XDatatype = (NodeDataType == null) ? "" : NodeDataType.Value.Trim().ToUpperInvariant();
				//## For tags of type BASE (or nothing; defaults to BASE)
				if (tagType == "BASE")
				{
					if ((!string.IsNullOrEmpty(m_Dimensions)) && OutputType == OutputTypes.HMITagsforSCADA)
					{
						WriteAction(SeverityLevels.Info, 
							Resources.GlobalResources.ArrayUnsInRTProf + " <" + m_VarName + "[" + m_Dimensions + "]");
						isConvertError = true;
						CitectReasonForRejection = " <<< " + Resources.GlobalResources.ArrayUnsInRTProf;
					}
					else if (m_Dimensions.Contains(","))
					{
						// multidim array
						isConvertError = true;
						CitectReasonForRejection = " <<< " + Resources.GlobalResources.mdaNotSupported;
					}
					else if ((m_Dimensions.Length > 0) && (L5XDatatype.Contains("STRING") || L5XDatatype.Contains("BOOL")))
					{
						isConvertError = true;
						CitectReasonForRejection =
							" <<< " + Resources.GlobalResources.ArrayOfDataType + " <" + L5XDatatype + "> " + Resources.GlobalResources.notSupported;
					}
					else if (Enum.IsDefined(typeof(enUnsupportedL5XTypes), L5XDatatype))
					{
						//Y UNSUPPORTED
						isConvertError = true;
						CitectReasonForRejection =
							" <<< " + Resources.GlobalResources.PredefinedType + " <" + L5XDatatype + "> " + Resources.GlobalResources.notSupported;
					}
					else if (DataTypeTable.ContainsKey(L5XDatatype))
					{
						isConvertError = false;
					}
					else
					{
						//#### udts
						string m_DimensionString = string.Empty;
						if (m_Dimensions.Length > 0)
						{
							m_DimensionString = "[0]";
						}
						string tmpL5XDatatype = L5XDatatype;
						// The address keeps the program scope, e.g. program "MainProgram" with tag
						// "Pump" of a structure type gives name prefix "MainProgram\Pump\" and
						// address prefix "MainProgram:Pump.".
						int retVal = ConvertDatatypeStructure(tmpL5XDatatype,
							ProgramName + "\\" + m_VarName + "\\",
							ProgramName + ":" + m_VarName + m_DimensionString + ".");
						switch (retVal)
						{
							case 0:
								writeThisTag = false;
								break;
							case 1:
								WriteAction(SeverityLevels.Info, 
									Resources.GlobalResources.CouldNotIdDT + " <" + tmpL5XDatatype + ">. "
									+ Resources.GlobalResources.MoreThan1Instance);
								isConvertError = true;
								CitectReasonForRejection =
									" <<< " + Resources.GlobalResources.CouldNotIdDT + " <" + tmpL5XDatatype + ">. " + Resources.GlobalResources.MoreThan1Instance;
								break;
							case 2:
								WriteAction(SeverityLevels.Info, 
									Resources.GlobalResources.Datatype + " <" + tmpL5XDatatype + "> " + Resources.GlobalResources.hasNoMembers);
								isConvertError = true;
								CitectReasonForRejection = " <<< " + Resources.GlobalResources.Datatype + " <" + tmpL5XDatatype + "> " + Resources.GlobalResources.hasNoMembers;
								break;
						}
					}
				}
				//## For aliases
				else if (tagType == "ALIAS")
				{
					//Y UNSUPPORTED
					isConvertError = true;
					// Aliases are rejected as in ConvertControllerTags, but here the line keeps
					// the data type read above.
					CitectReasonForRejection = " <<< " + Resources.GlobalResources.AliasTagNotSup;
				}
				//## Other tag types
				else
				{
					isConvertError = true;
					CitectReasonForRejection = " <<< " + Resources.GlobalResources.unkTag;
				}

				string arrayDimEqualsTo = string.Empty;
				// A scalar program tag is written with an array size of "1".
				if (string.IsNullOrEmpty(m_Dimensions))
				{
					arrayDimEqualsTo = "1";
				}
				else
				{
					arrayDimEqualsTo = m_Dimensions;
				}

				if (!writeThisTag) continue;

				WriteExportLine(
					ProgramName + "\\" + m_VarName,
					ProgramName + ":" + m_VarName,
					L5XDatatype,
					arrayDimEqualsTo,
					isConvertError,
					CitectReasonForRejection);
			} //foreach
			return true;
		} //function

		#region Properties
		/// <summary>
		/// Input XML Document.<br/>
		/// </summary>
		public XmlDocument InputXmlDoc
		{
			// Must be set before conversion; DoCanConvertTags reports a null document as an
			// invalid input format.
			get { return inputXmlDoc; }
			set { inputXmlDoc = value; }
		}
		#endregion

		/// <summary>
		/// Predefined L5X datatypes which are not supported.
		/// </summary>
		private enum enUnsupportedL5XTypes
		{
			/// <summary>
			/// Entries are matched by exact name against the upper-cased type text, so every entry
			/// must be upper-case. A type listed here is rejected instead of being looked up among
			/// the DataType elements.
			/// </summary>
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
	} //class

} // namespace
