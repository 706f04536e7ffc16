/*
 * Checks that LanguageService instances with different names share one current language. Setting
 * ActualLanguageString on the Window instance raises LanguageChanged on the Dialog instance, whose
 * texts come from a table read by ReadInLanguages. The finally block sets English again because
 * the shared language outlives the test.
 */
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
            // The table's fields are split on ';', and the last argument lists the two languages
            // it holds, English first.
            dialog.ReadInLanguages("\\testdata\\Core\\data\\test.lang", ';', dialog.ActualLanguageString, "English (United States);Deutsch (Deutschland)");
            List<string> raised = new List<string>();
            // The handler reads the text back through the sender, so each recorded value shows the
            // language in effect when the event fired.
            dialog.LanguageChanged += (s, e) => raised.Add(((LanguageService)s).GetLanguageStringByIdentifier("T_HELLO"));
            Assert.Equal("Hello", dialog.GetLanguageStringByIdentifier("T_HELLO"));

            LanguageService window = new LanguageService("Window");
            try
            {
                window.ActualLanguageString = "Deutsch (Deutschland)";
                // Exactly one event with the German text proves the change made on the other
                // instance reached this one.
                Assert.Equal(new[] { "Hallo" }, raised);
                Assert.Equal("Deutsch (Deutschland)", dialog.ActualLanguageString);
                // A text or a language the table lacks comes from its first language.
                Assert.Equal("Only English", dialog.GetLanguageStringByIdentifier("T_ONLYEN"));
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
