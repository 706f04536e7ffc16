using System.Collections.Generic;
using System.ComponentModel;
using Language;
using Xunit;

namespace TagConverter.Tests.Core
{
    public class LanguageServiceTests
    {
        [Fact]
        public void TableReadInTwoLanguagesFollowsTheSharedLanguage()
        {
            LanguageService dialog = new LanguageService("Dialog");
            dialog.ReadInLanguages("\\testdata\\Core\\data\\test.lang", ';', dialog.ActualLanguageString, "English (United States);Deutsch (Deutschland)");
            List<string> raised = new List<string>();
            dialog.LanguageChanged += (s, e) => raised.Add(((LanguageService)s).GetLanguageStringByIdentifier("T_HELLO"));
            Assert.Equal("Hello", dialog.GetLanguageStringByIdentifier("T_HELLO"));

            LanguageService window = new LanguageService("Window");
            try
            {
                window.ActualLanguageString = "Deutsch (Deutschland)";
                Assert.Equal(new[] { "Hallo" }, raised);
                Assert.Equal("Deutsch (Deutschland)", dialog.ActualLanguageString);
                Assert.Equal("T_ONLYEN", dialog.GetLanguageStringByIdentifier("T_ONLYEN"));
                // A language the table lacks falls back to the first offered one.
                window.ActualLanguageString = "Italiano (Italia)";
                Assert.Equal("Hello", dialog.GetLanguageStringByIdentifier("T_HELLO"));
            }
            finally
            {
                window.ActualLanguageString = "English (United States)";
            }
        }
    }
}
