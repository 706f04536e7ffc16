/*
 * Starts TagConverter.exe from the test folder as a child process and checks its exit code and
 * standard output. Run launches the current process's executable with the exe's path as its first
 * argument. It reads all output before waiting and fails the test if the child has not exited
 * within 60 seconds.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TagConverter.Tests.Main
{
    /// <summary>
    /// TagConverter.exe -q run as a process: help and argument errors end with exit code 1.
    /// </summary>
    public class CommandLineTests
    {
        private static int Run(string args, out string output)
        {
            string bin = System.AppDomain.CurrentDomain.BaseDirectory;
            // Input is redirected as well, so the child does not read from the test runner's
            // console.
            ProcessStartInfo info = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + Path.Combine(bin, "TagConverter.exe") + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                WorkingDirectory = bin
            };
            using (Process process = Process.Start(info))
            {
                // Output is read to the end before waiting; a child blocked on a full output pipe
                // would never exit.
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return process.ExitCode;
            }
        }

        [Fact]
        public void HelpPrintsOptionsAndExitsWithOne()
        {
            // -h lists the long options and still ends with exit code 1.
            Assert.Equal(1, Run("-q -h", out string output));
            foreach (string option in new[] { "--quiet", "--help", "--format", "--project", "--output", "--cov", "--newcov" })
                Assert.Contains(option, output);
        }

        [Fact]
        public void UnknownArgumentPrintsErrorAndHelpAndExitsWithOne()
        {
            Assert.Equal(1, Run("-q -x", out string output));
            // An unknown argument prints an error naming it, followed by the help text.
            Assert.Contains("-x is invalid arguments", output);
            Assert.Contains("--project", output);
        }
    }
}
