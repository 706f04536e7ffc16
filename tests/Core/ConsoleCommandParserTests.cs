using System;
using System.IO;
using TagConverterDll;
using Xunit;

namespace TagConverter.Tests.Core
{
    public class ConsoleCommandParserTests
    {
        private static string Run(Func<ConsoleCommandParser, bool> action, out bool result)
        {
            TextWriter old = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try { result = action(new ConsoleCommandParser()); }
            finally { Console.SetOut(old); }
            return output.ToString();
        }

        [Fact]
        public void GoodLineIsParsedAndValid()
        {
            string project = Path.GetTempFileName();
            ConsoleCommandParser parser = new ConsoleCommandParser();
            Assert.True(parser.SetArgsFromConsole(new[] { "-q", "--format", "S7", "-p", project, "-o", "out.xlsx", "-n", "new.cov" }));
            Assert.True(parser.IsQuiet);
            Assert.Equal(project, parser.ProjectFile);
            Assert.Equal("out.xlsx", parser.OutputFile);
            Assert.True(parser.IsCreateCovFile);
            Assert.False(parser.IsOpenCovFile);
            Assert.Equal("new.cov", parser.ConvFile);
            Assert.True(parser.Validate());
            File.Delete(project);
        }

        [Fact]
        public void BadArgumentStillSeesLaterQuiet()
        {
            ConsoleCommandParser parser = new ConsoleCommandParser();
            Assert.False(parser.SetArgsFromConsole(new[] { "-x", "-p", "-q" }));
            Assert.True(parser.IsQuiet);
            Assert.Equal("-x -p", parser.InvalidArgs);
        }

        [Fact]
        public void HelpListsTheOptions()
        {
            bool ok;
            string text = Run(p => p.SetArgsFromConsole(new[] { "-q", "-h" }) && p.IsPrintHelp && Print(p), out ok);
            Assert.True(ok);
            foreach (string option in new[] { "--quiet", "--help", "--format", "--project", "--output", "--cov", "--newcov" })
                Assert.Contains(option, text);
        }

        private static bool Print(ConsoleCommandParser parser)
        {
            parser.PrintHelp();
            return true;
        }

        [Fact]
        public void WrongFormatAndMissingFilesAreRefused()
        {
            bool ok;
            string text = Run(p => p.SetArgsFromConsole(new[] { "-q", "-f", "AB", "-p", "missing.s7p", "-c", "missing.cov" }) & p.Validate(), out ok);
            Assert.False(ok);
            Assert.Contains("AB", text);
            Assert.Contains("missing.s7p", text);
            Assert.Contains("Output file", text);
            Assert.Contains("missing.cov", text);
        }
    }
}
