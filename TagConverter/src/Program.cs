/*
 * Runs the tag conversion from the command line when the parsed arguments ask for quiet mode, and
 * otherwise opens the main window. In quiet mode the process attaches to its parent's console,
 * then parses and validates the arguments. Next it loads conversion data from one of three sources
 * and converts. SetArgsFromConsole must run before IsQuiet is read, and Validate must pass before
 * a TagConverterCore is built.
 */
using System;
using System.Windows.Forms;
using TagConverterDll;
using System.IO;
using System.Runtime.InteropServices;
using Application = System.Windows.Forms.Application;


namespace TagConverter
{
    static class Program
    {
        [DllImport("kernel32.dll")]
        static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        static extern bool FreeConsole();

        // en: Stdio(C Standard library) can send to console if you call AttachConsole.
        [DllImport("kernel32", SetLastError = true)]
        static extern bool AttachConsole(int dwProcessId);

        [DllImport("user32.dll")]

        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]

        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);


        [STAThread]
        static void Main(string[] Args)
        {
           
            // The parser is a shared instance, and the same object is passed to TagConverterCore
            // below.
            ConsoleCommandParser commandParser = ConsoleCommandParser.CommandInstance;
            bool isOk = commandParser.SetArgsFromConsole(Args);
            // IsQuiet is only known after SetArgsFromConsole; in window mode the isOk result is
            // not checked here.
            if (commandParser.IsQuiet)
            {
                // An argument of -1 attaches to the parent process's console, so Console output
                // reaches the terminal that started the program.
                AttachConsole(-1);
                if (!isOk)
                {
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("{0} is invalid arguments follow the help given below", commandParser.InvalidArgs);
                    Console.ForegroundColor = ConsoleColor.Gray;
                    commandParser.PrintHelp();
                    FreeConsole();
                    // Invalid arguments and a help request both end the process with exit code 1.
                    Environment.Exit(1);
                }
                else if (commandParser.IsPrintHelp)
                {
                    commandParser.PrintHelp();
                    FreeConsole();
                    Environment.Exit(1);
                }
                 // Validate is reached only when parsing succeeded and no help was asked for.
                 isOk = commandParser.Validate();
                 if (!isOk)
                 {
                     Console.WriteLine("Press Enter key to exit...");
                     FreeConsole();
                     Environment.Exit(1);
                 }    
                Console.WriteLine(commandParser.ToStr());
                TagConverterCore converter = new TagConverterCore(commandParser);
                // Exactly one source is loaded: an existing conversion file, a new one, or else
                // the project file. Convert then runs in all three cases.
                if (commandParser.IsOpenCovFile)
                {
                    converter.OpenCovFile(commandParser.ConvFile);
                }
                else if (commandParser.IsCreateCovFile)
                {
                    converter.CreateCovFile();
                }
                else
                {
                    converter.OpenPrjFile();
                }
                converter.Convert();
                // The temporary conversion file is deleted after converting; one the user named
                // with -c or -n stays.
                if (!commandParser.IsOpenCovFile && !commandParser.IsCreateCovFile && File.Exists(commandParser.ConvFile))
                {
                    File.Delete(commandParser.ConvFile);
                }
                Console.WriteLine("Press Enter key to exit...");
             
                FreeConsole();
                // Returning here keeps the window setup below from running in quiet mode.
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMainForm());     
        }
    }
}
