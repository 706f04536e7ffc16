/*
 * Holds the settings, streams and counters a tag conversion needs, and turns records into
 * separator-delimited lines for the tag, unsupported-tag and connection outputs. A caller sets the
 * properties, then reads CanConvertTags or CanCreateConnectionOutput. Each check collects every
 * missing or invalid setting as flags, and only on Go should the caller call ConvertTags or
 * CreateConnectionOutput. ConvertTags hands off to DoConvertTags, which derived converters
 * override to read InputSR and write rows built by CreateTagOutputLine. Progress and errors go
 * through WriteAction to the optional Info sink.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using TagConverterPlugin;
using ModbusPlugin.Resources;

namespace TagConverterLegacy
{
    public class TagConverterBase : ITagConverter
	{
 		internal bool ignoreComments = false;
        internal string connectionName;
        internal ConnectionTypes connectionType = ConnectionTypes.UNKNOWN;
        internal string selectedCycle;
		private IInfoOutput info;

		// File objects
		internal TextReader InputSR ;
		/// <summary>
		/// TagWR receives converted rows, ErrTagWR receives rows the converter cannot map, and
		/// ConnWR receives the connection line; each must be set before the matching operation, and
		/// the checks below test them for null.
		/// </summary>
		internal TextWriter TagWR ;
		internal TextWriter ErrTagWR ;
        internal TextWriter ConnWR ;

		// Conversion types
		internal InputFormats inputFormat;
		internal OutputFormats outputFormat;
        internal OutputTypes outputType;

        /// <summary>
        /// Counters of converted and unsupported tags; nothing in this class resets them, so the
        /// caller zeroes them through ConvertedTags and UnsupportedTags before each run.
        /// </summary>
        internal int iCount = 0;
        internal int iErrCount = 0;

		// Item descriptions
		internal StringDictionary sdItemDic = new StringDictionary();

        public bool IgnoreComments
        {
            get { return ignoreComments; }
            set { ignoreComments = value; }
        }

        public TagConverterBase()
        {
        }

        public ConverterStates CanCreateConnectionOutput
        {
            get
            {
                return DoCanCreateConnectionOutput;
            }
        }

        /// <summary>
        /// Writes a single connection line whose comment column names the source file; ConnWR is
        /// used without a null check, so CanCreateConnectionOutput should report Go first.
        /// </summary>
        public void CreateConnectionOutput(string srcFileName)
        {
            string strComment = GlobalResources.ConnCreatedFrom + " " + srcFileName;
            string strLine = CreateConnectionOutputLine(connectionName, ConnectionTypesTypeConverter.TypeToString(connectionType), strComment);
            ConnWR.WriteLine(strLine);
        }

        public ConverterStates CanConvertTags
        {
            get
            {
                return DoCanConvertTags;
            }
        }

        /// <summary>
        /// The result comes from the DoConvertTags override; the base version returns false, which
        /// callers treat as a failed conversion.
        /// </summary>
        public bool ConvertTags()
        {
            return DoConvertTags();
        }

        public string ConnectionName
        {
            get { return connectionName; }
            set { connectionName = value; }
        }

        public ConnectionTypes ConnectionType
        {
            get { return connectionType; }
            set { connectionType = value; }
        }

        public string SelectedCycle
        {
			get { return selectedCycle; }
			set { selectedCycle = value; }
        }

 		public IInfoOutput Info
		{
			get { return info; }
			set { info = value; }
		}

        public InputFormats InputFormat
        {
            get { return inputFormat; }
            set { inputFormat = value; }
        }

        public TextReader InputStream
        {
            get { return InputSR; }
            set { InputSR = value; }
        }

		public OutputFormats OutputFormat
		{
			get { return outputFormat; }
			set { outputFormat = value; }
		}

        public OutputTypes OutputType
        {
            get { return outputType; }
            set { outputType = value; }
        }

        public TextWriter TagsOutputStream
        {
            get { return TagWR; }
            set { TagWR = value; }
        }

        public TextWriter UnsupportedTagsOutputStream
        {
            get { return ErrTagWR; }
            set { ErrTagWR = value; }
        }

        public TextWriter ConnectionOutputStream
        {
            get { return ConnWR; }
            set { ConnWR = value; }
        }

        public int ConvertedTags
        {
            get { return iCount; }
            set { iCount = value; }
        }

        public int UnsupportedTags
        {
            get { return iErrCount; }
            set { iErrCount = value; }
        }

        protected virtual ConverterStates DoCanCreateConnectionOutput
        {
            get
            {
                // Starts from Go and ORs in one flag per failed check, so a single read reports
                // every problem at once and the caller compares the result against Go.
                ConverterStates convCondition = ConverterStates.Go;

                // Connection output is refused for the TIA Portal V11 and V11 SP1 output formats
                // even when everything else is set.
                if ((this.OutputFormat == OutputFormats.TIAPortalV11) || (this.OutputFormat == OutputFormats.TIAPortalV11SP1))
                {
                    convCondition |= ConverterStates.OutputFormatInvalid;
                }

                if (String.IsNullOrEmpty(this.connectionName))
                {
                    convCondition |= ConverterStates.ConnectionNameMissing;
                }

                if (this.ConnWR == null)
                {
                    convCondition |= ConverterStates.ConnectionOutputStreamInvalid;
                }

                return convCondition;
            }
        }

        protected virtual ConverterStates DoCanConvertTags
        {
            get
            {
                ConverterStates convCondition = ConverterStates.Go;

                if (this.OutputFormat == OutputFormats.UNKNOWN)
                {
                    convCondition |= ConverterStates.OutputFormatInvalid;
                }

                if (this.InputFormat == InputFormats.UNKNOWN)
                {
                    convCondition |= ConverterStates.InputFormatInvalid;
                }

                if (String.IsNullOrEmpty(this.connectionName))
                {
                    convCondition |= ConverterStates.ConnectionNameMissing;
                }

                if (String.IsNullOrEmpty(this.selectedCycle))
                {
                    convCondition |= ConverterStates.SelectedCycleMissing;
                }

                // XML and L5X input need no InputSR, so a missing reader is flagged only for other
                // input formats.
                if ((this.InputFormat != InputFormats.XML) && (this.InputFormat != InputFormats.L5X) && (this.InputSR == null))
                {
                    convCondition |= ConverterStates.InputStreamInvalid;
                }

                if (this.TagWR == null)
                {
                    convCondition |= ConverterStates.TagOutputStreamInvalid;
                }

                if (this.ErrTagWR == null)
                {
                    convCondition |= ConverterStates.UnsupportedTagOutputStreamInvalid;
                }

                return convCondition;
            }
        }

        /// <summary>
        /// Derived converters override this to do the real work; returning false here means the
        /// base class alone converts nothing.
        /// </summary>
        protected virtual bool DoConvertTags()
        {
            return false;
        }

        public virtual bool IsMyFileType(string strFileName)
        {
            return false;
        }

        //////////////////////////////////////////////////
		// internal functions
		//

		// messages
		protected void WriteAction(SeverityLevels level, string Action)
		{
            // Messages are dropped silently when no Info sink has been assigned.
            if (info != null)
            {
                info.WriteAction(level, Action);
            }
		}


        /// <summary>
        /// Builds the name, driver and comment as three columns joined by Utils.ListSeparator.
        /// Example with ';' as the separator: name "Plc;1", driver "D" and comment "c" give
        /// "Plc1;D;c". A null name becomes "Connection_1".
        /// </summary>
        protected string CreateConnectionOutputLine(string connectionName, string communicationDriver, string comment)
        {
            string line = "";

            // connection name
            if (connectionName != null)
            {
                // Apostrophes and separators are removed from the name so that it stays a single
                // column.
                line += connectionName.Replace("'", "").Replace(Utils.ListSeparator, "");
            }
            else
            {
                line += "Connection_1";
            }

            // communication driver - note listseparator is always needed to place text in comment column
            line += PrepareOutputLinePart(communicationDriver);

            // comment - must start a new colummn
            line += PrepareOutputLinePart(comment, Utils.ListSeparator);

            return line;
        }

        /// <summary>
        /// Produces one tag row of twenty columns: the name, then eighteen fields, each prefixed by
        /// a separator and with any separator inside it removed, then the comment column. Null
        /// fields become empty columns, so every row has the same column count, and a null tag name
        /// falls back to "Tag_1".
        /// </summary>
        protected string CreateTagOutputLine(
            string tagName,
            string connection,
            string address,
            string dataType,
            string length,
            string arrayCount,
            string acquisitionMode,
            string acquisitionCycle,
            string upperLimit,
            string additionalUpperLimit,
            string additionalLowerLimit,
            string lowerLimit,
            string linearScaling,
            string upperPLCScaling,
            string lowerPLCScaling,
            string upperHMIScaling,
            string lowerHMIScaling,
            string startValue,
            string updateId,
            string comment
            )
		{

			string line="";

			// tag name
            if (tagName != null)
            {
                line += tagName.Replace("'", "").Replace(Utils.ListSeparator, "");
            }
            else
            {
                line += "Tag_1";
            }

			// connection
            line += PrepareOutputLinePart(connection, Utils.ListSeparator);

            // address
            line += PrepareOutputLinePart(address, Utils.ListSeparator);

			// data type
            line += PrepareOutputLinePart(dataType, Utils.ListSeparator);

            // length
            line += PrepareOutputLinePart(length, Utils.ListSeparator);

			// array count
            line += PrepareOutputLinePart(arrayCount, Utils.ListSeparator);

			// acquisition mode
            line += PrepareOutputLinePart(acquisitionMode, Utils.ListSeparator);

			// acquisition cycle
            line += PrepareOutputLinePart(acquisitionCycle, Utils.ListSeparator);

            // upper limit
            line += PrepareOutputLinePart(upperLimit, Utils.ListSeparator);

			// additional upper limit
            line += PrepareOutputLinePart(additionalUpperLimit, Utils.ListSeparator);

			// additional lower limit
            line += PrepareOutputLinePart(additionalLowerLimit, Utils.ListSeparator);

			// lower limit
            line += PrepareOutputLinePart(lowerLimit, Utils.ListSeparator);

			// linear scaling
            line += PrepareOutputLinePart(linearScaling, Utils.ListSeparator);

			// upper PLC scaling
            line += PrepareOutputLinePart(upperPLCScaling, Utils.ListSeparator);

			// lower PLC scaling
            line += PrepareOutputLinePart(lowerPLCScaling, Utils.ListSeparator);

			// upper HMI scaling
            line += PrepareOutputLinePart(upperHMIScaling, Utils.ListSeparator);

			// lower HMI scaling
            line += PrepareOutputLinePart(lowerHMIScaling, Utils.ListSeparator);

			// start value
            line += PrepareOutputLinePart(startValue, Utils.ListSeparator);

			// update ID
            line += PrepareOutputLinePart(updateId, Utils.ListSeparator);

			// comment
            line += Utils.ListSeparator;	// must start a new colummn
			// A null comment leaves the row ending with the separator. Otherwise, separators are
			// stripped and the text is cut to its first 500 characters, so a 620-character comment
			// keeps characters 0 to 499.
			if (comment != null)
			{
				comment = comment.Replace(Utils.ListSeparator, "");
				if (comment.Length > 500)
					comment = comment.Substring(0, 500);
				line += comment;
			}

            return line;

		}

        /// <summary>
        /// Returns the separator followed by the element, with every string in partsToDelete
        /// removed; a null element gives just the separator. Example with ';': ("a;b", ";") gives
        /// ";ab", while ("a;b") with nothing to delete gives ";a;b". That second form is how the
        /// driver column in CreateConnectionOutputLine keeps its text unchanged.
        /// </summary>
        private string PrepareOutputLinePart(string element, params string[] partsToDelete)
        {
            string result = element;

            if (element != null)
            {
                foreach(string part in partsToDelete)
                {
                    result = result.Replace(part, "");
                }
            }
            else
            {
                result = "";
            }

            return Utils.ListSeparator + result;
        }


        /// <summary>
        /// Removes spaces and replaces each listed punctuation character with an underscore,
        /// leaving letters, digits and other characters untouched. Example: "Motor 1.Speed(%)"
        /// becomes "Motor1_Speed___".
        /// </summary>
        protected string CleanTagNameForSCADA(string TagName)
        {
            StringBuilder s = new StringBuilder(TagName);
            s.Replace(" ", "");
            s.Replace('.', '_');
            s.Replace(',', '_');
            s.Replace(';', '_');
            s.Replace(':', '_');
            s.Replace('!', '_');
            s.Replace('?', '_');
            s.Replace('"', '_');
            s.Replace('\'', '_');
            s.Replace('+', '_');
            s.Replace('=', '_');
            s.Replace('/', '_');
            s.Replace('\\', '_');
            s.Replace('@', '_');
            s.Replace('*', '_');
            s.Replace('(', '_');
            s.Replace(')', '_');
            s.Replace('<', '_');
            s.Replace('>', '_');
            s.Replace('%', '_');


            return s.ToString();
        }
 
	}

}
