/*
 * Tests ConsoleCommandParser in two stages. SetArgsFromConsole reads the argument array into
 * properties and returns whether every token was accepted. Validate then checks the resulting
 * options and files and prints its complaints to the console.
 */
using System;
using System.IO;
using TagConverterDll;
using Xunit;

namespace TagConverter.Tests.Core
{
    public class ConsoleCommandParserTests
    {
        [Fact]
        public void GoodLineIsParsedAndValid()
        {
            ConsoleCommandParser parser = new ConsoleCommandParser();
            // Short and long option forms are mixed. -n selects a new cov file, so IsOpenCovFile
            // stays false.
            Assert.True(parser.SetArgsFromConsole(new[] { "-q", "--format", "S7", "-p", "x.s7p", "-o", "out.xlsx", "-n", "new.cov" }));
            Assert.True(parser.IsQuiet);
            Assert.Equal("x.s7p", parser.ProjectFile);
            Assert.Equal("out.xlsx", parser.OutputFile);
            Assert.True(parser.IsCreateCovFile);
            Assert.False(parser.IsOpenCovFile);
            Assert.Equal("new.cov", parser.ConvFile);
            Assert.True(parser.Validate());
        }

        [Fact]
        public void BadArgumentStillSeesLaterQuiet()
        {
            ConsoleCommandParser parser = new ConsoleCommandParser();
            // -x and the -p followed by another option both end up in InvalidArgs, joined by
            // single spaces. Parsing still goes on and applies the trailing -q.
            Assert.False(parser.SetArgsFromConsole(new[] { "-x", "-p", "-q" }));
            Assert.True(parser.IsQuiet);
            Assert.Equal("-x -p", parser.InvalidArgs);
        }

        [Fact]
        public void WrongFormatAndMissingFilesAreRefused()
        {
            // Validate writes to Console.Out, so the output is captured in a StringWriter, and the
            // old writer is restored in finally even if the assertion fails.
            TextWriter old = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            ConsoleCommandParser parser = new ConsoleCommandParser();
            // Parsing accepts the unknown format name AB. Only Validate refuses it, together with
            // the missing project and output options and the cov file that does not exist.
            Assert.True(parser.SetArgsFromConsole(new[] { "-q", "-f", "AB", "-c", "missing.cov" }));
            try { Assert.False(parser.Validate()); }
            finally { Console.SetOut(old); }
            string text = output.ToString();
            Assert.Contains("AB", text);
            Assert.Contains("Project file", text);
            Assert.Contains("Output file", text);
            Assert.Contains("missing.cov", text);
        }
    }
}
