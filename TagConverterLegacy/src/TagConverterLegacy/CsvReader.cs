using System;
using System.Text;
using System.Collections;
using System.IO;

namespace TagConverterLegacy
{
    /// <summary>
    /// A Csv/Semi-Colon Separator Value/Tab Separate ReValue file reader
    /// </summary>
    public class CsvReader : IDisposable
    {
        // end of file char
        const int EOF = 65535;

        /// <summary>
        /// Lines whose first field holds this character are treated as comments; Read also returns
        /// a single field holding it for a line that is only a carriage return, so callers can skip
        /// such lines the same way.
        /// </summary>
        const char StartCharacterOfCommentLine = '#';

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filePath">path to the file to open</param>
        /// <param name="bufsize">buffer to set in memory</param>
        public CsvReader(string filePath, int bufsize)
        {
            // When the file does not exist no reader is opened and _textReader stays null, so the
            // first Read will throw on the null reader instead of the constructor failing.
            try
            {
                if (File.Exists(filePath))
                {
                    // The true argument lets StreamReader pick the encoding from a byte order
                    // mark, falling back to UTF-8 when there is none.
                    this._textReader = new StreamReader(filePath,true);//get correct encoding
                }
            }
            catch (Exception)
            {
                this._textReader = null;
                throw;
            }
            this._buffer = new char[bufsize];
            this._values = new ArrayList();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stm">stream to open</param>
        /// <param name="bufsize">buffer to set in memory</param>
        public CsvReader(Stream stm, int bufsize)
        {
            this._textReader = new StreamReader(stm, true);//get correct encoding
            this._buffer = new char[bufsize];
            this._values = new ArrayList();
        }

        /// <summary>
        /// The caller keeps ownership of the TextReader passed in; Close and Dispose on this reader
        /// still close it.
        /// </summary>
        public CsvReader(TextReader stm, int bufsize)
        {
            this._textReader = stm;
            this._buffer = new char[bufsize];
            this._values = new ArrayList();
        }

        /// <summary>
        /// Read the stream
        /// </summary>
        public TextReader Reader
        {
            get
            {
                return this._textReader;
            }
        }

        /// <summary>
        /// Current file list values, ship by the delimiter previously set
        /// </summary>
        public ArrayList CurrentValues
        {
            get
            {
                return this._values;
            }
        }

        /// <summary>
        /// Automatic quote mode delimiter (default to "), set to 0 to disable
        /// </summary>
        public char QuoteChar
        {
            get
            {
                return this._quoteChar;
            }
            set
            {
                this._quoteChar = value;
            }
        }

        /// <summary>
        /// Type of delimiter to use (0 to auto detect)
        /// </summary>
        public char Delimiter
        {
            get
            {
                return this._colDelim;
            }
            set
            {
                this._colDelim = value;
            }
        }

        /// <summary>
        /// Number of field in the current list file values
        /// </summary>
        public int FieldCount
        {
            get
            {
                return this._fields;
            }
        }

        private void StringBuilderTrimEnd(StringBuilder sb)
        {
            int overEnd = sb.Length - 1;
            int i = overEnd;
            // The loop stops at index 1, so a lone whitespace character at index 0 is never
            // removed: a field of "  " trims to " ", not to an empty string.
            for (i = overEnd; i > 0; --i)
            {
                if (!char.IsWhiteSpace(sb[i]))
                {
                    break;
                }
            }

            // Removes the overEnd - i trailing characters after the last non-blank one; for "ab  "
            // (length 4) i ends at 1 and two characters go.
            sb.Remove(i + 1, overEnd - i);
        }

        /// <summary>
        /// Read a signe line from the stream
        /// </summary>
        /// <returns>true if success, false on failure (eof)</returns>
        public bool Read()
        {
            // reset current fields count
            this._fields = 0;

            // read the first meaning full char of the string
            char c = this.ReadChar();
            // ReadChar returns 0 at end of stream, so an empty input or a stream already read to
            // the end gives false here.
            if (c == 0)
                return false;

            // Leading line feeds and spaces are skipped; a carriage return instead ends the call
            // at once with the comment marker as the only field, which makes blank CRLF lines look
            // like comment lines.
            while (c == '\r' || c == '\n' || (c == ' ' && c != this._colDelim))
            {
                // manage the end of line
                if (c == '\r')
                {
                    StringBuilder newField = this.AddField();
                    newField.Append(StartCharacterOfCommentLine);
                    return true;
                }

                c = this.ReadChar();
            }

            // if we got a end of file before the file delimiter
            if (c == 0)
                return false;

            // Each pass of this loop builds one field; it ends on end of stream or on a line break
            // left in c, and that break is consumed as the first character of the next Read.
            do
            {
                // is this char or string delimiter ignoring ?
                while (char.IsWhiteSpace(c) && c != '\r' && c != '\n' && c != this._colDelim)
                {
                    c = this.ReadChar();
                }

                // new field
                StringBuilder field = this.AddField();

                // string delimiter handling
                if (c == this._quoteChar)
                {
                    // get the first char
                    c = this.ReadChar();

                    // quote check
                    bool endQuote = false;

                    // Inside quotes, delimiters and line breaks are kept as text, so a quoted
                    // field may span several lines; an unclosed quote runs to end of stream.
                    while (!endQuote && c != 0)
                    {
                        // for all the string, strings should be like "xxxx""xxx" for a single " in a string
                        while (c != 0 && c != this._quoteChar)
                        {
                            // append the char
                            field.Append(c);
                            c = this.ReadChar();
                        }

                        // quote found
                        if (c == this._quoteChar)
                        {
                            endQuote = true;

                            // find second one, if there is, quote is ok, else end of string
                            char cPeek = this.ReadChar();
                            // A doubled quote stands for one literal quote: "a""b" yields a"b.
                            if (cPeek == this._quoteChar)
                            {
                                endQuote = false;

                                // this char
                                field.Append(cPeek);

                                // now the next
                                c = this.ReadChar();
                            }
                            else
                            {
                                // ignore space after the quote before the delimiter
                                while (char.IsWhiteSpace(cPeek) && cPeek != '\r' && cPeek != '\n' && cPeek != this._colDelim)
                                {
                                    cPeek = this.ReadChar();
                                }

                                // error only according to csv
                                if (this._colDelim != 0 &&
                                    cPeek != this._colDelim &&
                                    cPeek != 0 &&
                                    cPeek != '\n' &&
                                    cPeek != '\r')
                                {
                                    // its not a valid string
                                    endQuote = false;
                                    // A closing quote followed by anything other than a delimiter,
                                    // a line end or end of stream is kept as text together with
                                    // that character, and reading stays in quoted mode.
                                    field.Append(c);
                                    field.Append(cPeek);
                                    c = this.ReadChar();
                                }
                                else
                                    c = cPeek;
                            }
                        }
                    }
                }
                else
                {
                    // read to the next string delimiter
                    while (c != 0 && c != '\n' && c != '\r')
                    {
                        // for ASCII CSV, stop to the first delimiter
                        if (c == this._colDelim)
                            break;

                        // auto, just support common delimiter
                        if (this._colDelim == 0 &&
                            (c == ',' || c == ';' || c == '\t' || c == '|'))
                            break;

                        // add until the delimiter
                        field.Append(c);

                        // next char
                        c = this.ReadChar();
                    }

                    // remove spaces on end
                    StringBuilderTrimEnd(field);
                }

                // do we got a new set ?
                if (c == this._colDelim ||
                    (this._colDelim == 0 &&
                     (c == ',' || c == ';' || c == '\t' || c == '|')))
                {
                    // auto detection
                    this._colDelim = c;
                    // When the delimiter is still 0, the first separator found (, ; tab or |)
                    // becomes the delimiter for the rest of the stream, including later lines.
                    c = this.ReadChar();

                    // A delimiter directly before the line end or the end of stream adds one
                    // empty trailing field, so "a,b," gives three fields.
                    if (c == '\n' || c == '\r' || c == 0)
                        field = AddField();
                }
            }
            while (c != 0 && c != '\r' && c != '\n');

            return true;
        }

        /// <summary>
        /// Get the value of the field by index
        /// </summary>
        public string this[int i]
        {
            get
            {
                return ((StringBuilder)this._values[i]).ToString();
            }
        }

        /// <summary>
        /// Get a char, before we need to load to the buffer, after, just return it
        /// 0 on EOS
        /// </summary>
        /// <returns></returns>
        private char ReadChar()
        {
            // The buffer is refilled only when fully consumed; TextReader.Read returns 0 at end,
            // which leaves _pos equal to _used and makes the next check return 0.
            if (this._pos == this._used)
            {
                this._pos = 0;
                this._used = this._textReader.Read(this._buffer, 0, this._buffer.Length);
            }

            if (this._pos == this._used)
            {
                return '\0';
            }

            return this._buffer[this._pos++];
        }

        /// <summary>
        /// Set a new file values
        /// </summary>
        /// <returns></returns>
        private StringBuilder AddField()
        {
            // StringBuilders in _values are reused across lines, so CurrentValues may hold more
            // entries than FieldCount; only the first FieldCount are valid for the current line.
            if (this._fields == this._values.Count)
            {
                this._values.Add(new StringBuilder());
            }

            StringBuilder sb = (StringBuilder)this._values[this._fields++];
            sb.Length = 0;

            return sb;
        }

        public void Close()
        {
            this._textReader.Close();
        }

        /// <summary>
        /// Dispose is explicit, so it is only reachable through IDisposable, such as a using block;
        /// it tolerates a reader that is already null, whereas Close does not.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this._textReader != null)
            {
                this._textReader.Dispose();
                this._textReader = null;
            }
        }

        /// <summary>
        /// The reader stream
        /// </summary>
        private TextReader _textReader = null;

        /// <summary>
        /// The buffer
        /// </summary>
        private char[] _buffer = null;

        /// <summary>
        /// Position and buffer lenght
        /// </summary>
        private int _pos = 0, _used = 0;

        /// <summary>
        /// Custom field delimiter (like ; or |), 0 to auto detect
        /// </summary>
        private char _colDelim;

        /// <summary>
        /// Quote Character delimiter (like "), default to " set to 0 to disable
        /// </summary>
        private char _quoteChar = '"';

        /// <summary>
        /// List values which will be filed each time we read a line
        /// </summary>
        private ArrayList _values;

        /// <summary>
        /// Current field number
        /// </summary>
        private int _fields;
    }
}
