/*
 * Picks an output writer from a file extension and, as a side effect, sets the shared column names
 * that writer expects.
 */
using System;
using System.Collections.Generic;

namespace TagConverterDll
{
    public class OutFactory
    {

        public static List<String> SchemaData { get; set; }

        public static GenerateFile GetOutFormat(String type)
        {

            // Matching ignores case, so ".XLSX" also selects the spreadsheet writer; an unknown
            // extension returns null and leaves SchemaData as it was.
            switch (type.ToLower()) {

              case ".xml":
                GenerateFile xmlOutput = new XmlOutput();
                SchemaData = new List<String>{"name", "type", "addr", "remark"};
                return xmlOutput;
              case ".xlsx":
                GenerateFile xlsxOutput = new XlsxOutput();
                SchemaData = new List<String>(){ "Name", "Connection", "DataType","Address", "Comment"};
                return xlsxOutput;
              default:
                return null;
            }

        }
    }
}
