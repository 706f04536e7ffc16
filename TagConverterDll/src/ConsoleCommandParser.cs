using System;
using System.Collections.Generic;
using System.IO;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    /// <summary>
    /// Parses the command line of TagConverter:
    /// -q/--quiet, -h/--help, -f/--format FORMAT (only S7), -p/--project FILE,
    /// -o/--output FILE (.xlsx or .xml), -c/--cov FILE (open), -n/--newcov FILE (create).
    /// </summary>
    public class ConsoleCommandParser : ICommandParser
    {
        private static ConsoleCommandParser g_CommandParser;

        private class Option
        {
            public string Short, Long, Description;
        }

        private readonly List<Option> m_Options = new List<Option>();
        private string[] m_Args = new string[] { };
        private string m_OpenCov, m_NewCov;

        public ConsoleCommandParser()
        {
            ((ICommandParser)this)
                .AppendArg("-q", "--quiet", "Convert on the command line, without the window")
                .AppendArg("-h", "--help", "Show this help")
                .AppendArg("-f", "--format", "FORMAT  Input format of the project (only S7)")
                .AppendArg("-p", "--project", "FILE    Project file to convert")
                .AppendArg("-o", "--output", "FILE    Output file (.xlsx or .xml)")
                .AppendArg("-c", "--cov", "FILE    Open this conversion file (.cov)")
                .AppendArg("-n", "--newcov", "FILE    Create this conversion file (.cov)");
        }

        /// <summary>
        /// Created on first access; every later read returns that same object.
        /// </summary>
        public static ConsoleCommandParser CommandInstance
        {
            get
            {
                if (g_CommandParser == null)
                    g_CommandParser = new ConsoleCommandParser();
                return g_CommandParser;
            }
        }

        public bool IsQuiet { get; private set; }
        public bool IsPrintHelp { get; private set; }
        public bool IsOpenCovFile { get; private set; }
        public bool IsCreateCovFile { get; private set; }
        public string InputFormat { get; private set; }
        public string ProjectFile { get; private set; }
        public string OutputFile { get; private set; }
        /// <summary>
        /// The .cov of -c, else of -n; null means the temporary default.cov.
        /// </summary>
        public string ConvFile { get; set; }
        /// <summary>
        /// The arguments that were not understood, separated by spaces.
        /// </summary>
        public string InvalidArgs { get; private set; }

        /// <summary>
        /// Stores the arguments and parses them; false when one is unknown or misses its value.
        /// </summary>
        public bool SetArgsFromConsole(string[] args)
        {
            m_Args = args ?? new string[] { };
            return ParseArgs();
        }

        /// <summary>
        /// Goes on after a bad argument, so that a later -q is still seen.
        /// </summary>
        public bool ParseArgs()
        {
            IsQuiet = IsPrintHelp = IsOpenCovFile = IsCreateCovFile = false;
            InputFormat = ProjectFile = OutputFile = ConvFile = m_OpenCov = m_NewCov = null;
            List<string> invalid = new List<string>();

            for (int i = 0; i < m_Args.Length; i++)
            {
                string option = LongForm(m_Args[i]);
                if (option == "--quiet")
                    IsQuiet = true;
                else if (option == "--help")
                    IsPrintHelp = true;
                else if (option == null || i + 1 >= m_Args.Length || LongForm(m_Args[i + 1]) != null)
                    invalid.Add(m_Args[i]);
                else
                {
                    string value = m_Args[++i];
                    switch (option)
                    {
                        case "--format": InputFormat = value; break;
                        case "--project": ProjectFile = value; break;
                        case "--output": OutputFile = value; break;
                        case "--cov": m_OpenCov = value; IsOpenCovFile = true; break;
                        case "--newcov": m_NewCov = value; IsCreateCovFile = true; break;
                    }
                }
            }
            ConvFile = m_OpenCov ?? m_NewCov;
            InvalidArgs = string.Join(" ", invalid);
            return invalid.Count == 0;
        }

        private string LongForm(string arg)
        {
            foreach (Option option in m_Options)
            {
                if (arg == option.Short || arg == option.Long)
                    return option.Long;
            }
            return null;
        }

        ICommandParser ICommandParser.AppendArg(string shortform, string longform, string description)
        {
            m_Options.Add(new Option { Short = shortform, Long = longform, Description = description });
            return this;
        }

        public void PrintHelp()
        {
            Console.WriteLine();
            Console.WriteLine("Usage: TagConverter -q -f S7 -p PROJECT -o OUTPUT [-c COVFILE | -n COVFILE]");
            foreach (Option option in m_Options)
            {
                Console.WriteLine("  {0}, {1,-10} {2}", option.Short, option.Long, option.Description);
            }
        }

        /// <summary>
        /// Same check as ValidateCommandInput.
        /// </summary>
        public bool Validate()
        {
            return ValidateCommandInput();
        }

        /// <summary>
        /// Refuses a format other than S7, a project or output file not given, and a .cov to open
        /// that does not exist; each reason is printed. A project that cannot be read is reported
        /// by the converter.
        /// </summary>
        public bool ValidateCommandInput()
        {
            bool isOk = true;
            if (InputFormat != "S7")
            {
                PrintError("Error: ", "Invalid input format '" + InputFormat + "', supported: S7");
                isOk = false;
            }
            if (string.IsNullOrEmpty(ProjectFile))
            {
                PrintError("Error: ", "Project file missing (-p FILE)");
                isOk = false;
            }
            if (string.IsNullOrEmpty(OutputFile))
            {
                PrintError("Error: ", "Output file missing (-o FILE.xlsx or FILE.xml)");
                isOk = false;
            }
            if (IsOpenCovFile && !File.Exists(ConvFile))
            {
                PrintError("Error: ", "Conversion file '" + ConvFile + "' not found");
                isOk = false;
            }
            return isOk;
        }

        public string ToStr()
        {
            return string.Format("Input format    : {0}{4}Project file    : {1}{4}Output file     : {2}{4}Conversion file : {3}",
                InputFormat, ProjectFile, OutputFile, ConvFile ?? "(temporary)", Environment.NewLine);
        }

        /// <summary>
        /// Writes the parts as one red line.
        /// </summary>
        public void PrintError(params string[] parts)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(string.Concat(parts));
            Console.ForegroundColor = ConsoleColor.Gray;
        }
    }
}
