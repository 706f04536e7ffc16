/*
 * Reads a separator-delimited UTF-16 text file into a table of translations per language. The
 * first non-empty line, after '#' comments are stripped, names the languages. Each later line
 * holds a key followed by one translation per language, in header order. FormatProvider only
 * carries a label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System;

namespace Language {
    public class FormatProvider : IFormatProvider {
        public string Label;

        /// <summary>
        /// Returns null for every format type, so it supplies no formatting object of its own.
        /// </summary>
        public object GetFormat(Type formatType) {
            return null;
        }

        public FormatProvider(string labelString) {
            Label = labelString;
        }
    }

    public static class LanguageDataBaseConnection {
        /// <summary>
        /// Cuts at the first comment sign and trims trailing spaces only, e.g. "hello  # note"
        /// gives "hello"; lines without the sign come back untouched.
        /// </summary>
        public static string EliminateCommentsFromString(string origString, char commentSign) {
            if (origString.Contains(commentSign.ToString())) {
                origString = origString.Substring(0, origString.IndexOf(commentSign));
                origString = origString.TrimEnd(new char[] { ' ' });
            }
            return origString;
        }

        public static Dictionary<string, Dictionary<string, string>> ReadLanguageCSV(string path, char seperator) {
            Dictionary<string, Dictionary<string, string>> langDic = new Dictionary<string, Dictionary<string, string>>();

            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs, Encoding.Unicode);


            try {
                string readLine = "";
                while (!sr.EndOfStream) {
                    readLine = EliminateCommentsFromString(sr.ReadLine(), '#');
                    // Skips leading blank or comment-only lines; an empty file leaves readLine ""
                    // and no languages.
                    if(readLine!="")
                        break;
                }
                string[] readArray = readLine.Split(new char[] { seperator });
                foreach (string s in readArray) {
                    // Empty cells are skipped, so a trailing separator adds no language; a
                    // repeated language name throws.
                    if (s != "")
                        langDic.Add(s, new Dictionary<string, string>());
                }
                int numOfLangs = langDic.Count;


                while (sr.Peek() != -1) {
                    readLine = EliminateCommentsFromString(sr.ReadLine(), '#');
                    if (readLine != "") {
                        readArray = readLine.Split(new char[] { seperator });
                        bool key = true;
                        string keyString = "";
                        int numTrans = 0;
                        foreach (string s in readArray) {
                            if (key) {
                                keyString = s;
                                key = false;
                            }
                            else {
                                // Cells beyond the language count are ignored; short rows leave
                                // later languages without that key.
                                if (numTrans == numOfLangs)
                                    break;
                                // The nth translation goes to the nth language by enumeration
                                // position; a repeated key throws.
                                langDic.ElementAt(numTrans).Value.Add(keyString, s);
                                numTrans++;
                            }
                        }
                    }
                }
            }
            finally {
                // Runs even when Add throws, so the file is released.
                fs.Close();
            }
            return langDic;
        }
    }
}
