/*
 * Checks that a conversion file (.cov) keeps its contents across Configuration's New, Save, Open
 * and SaveAs. The first test creates the file through the first installed plug-in that offers a
 * converter. It then edits the file on disk with ConverterSettings, saves again from the same
 * Configuration and reopens it with a fresh one. The second test writes a file by hand whose
 * plug-in is not resolved, then checks that Open and SaveAs still carry its header and extra
 * elements through. Each test deletes its temporary files in a finally block.
 */
using System.IO;
using System.Linq;
using System.Xml;
using TagConverterDll;
using TagConverterDll.Interfaces;
using Xunit;

namespace TagConverter.Tests.Core
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Only builds a unique temp path ending in .cov and creates no file, so File.Delete in
        /// finally meets either a saved file or an absent path, which it ignores.
        /// </summary>
        private static string TempCov()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cov");
            return file;
        }

        // Through an installed plug-in: New, Save, the page's settings beside, Open restores the converter.
        [Fact]
        public void CovWrittenAndReadBackRestoresTheConverter()
        {
            // First throws if no installed plug-in has a converter, so this test needs at least
            // one such plug-in deployed with the tests.
            IPluginInfo pluginInfo = Application.Instance.Plugins.PluginInfos.First(p => p.ConverterInfos.Length > 0);
            IConverterInfo converterInfo = pluginInfo.ConverterInfos[0];
            string file = TempCov();
            try
            {
                Configuration configuration = new Configuration();
                // New takes the target as a folder plus a file name, so the temp path is split
                // back into those two parts.
                Assert.True(configuration.New(new ConfigurationInfo { Name = "x", FileName = Path.GetFileName(file), FilePath = Path.GetDirectoryName(file), SourcePath = "/p/project.s7p", PluginInfo = pluginInfo, ConverterInfo = converterInfo }));
                Assert.True(configuration.Save());

                ConverterSettings settings = new ConverterSettings();
                Assert.True(settings.Load(file));
                // The element goes under the root, where the final check finds it as
                // Settings/Configuration.
                settings.Document.DocumentElement.AppendChild(settings.Document.CreateElement("Configuration")).InnerText = "page";
                Assert.True(settings.Save(file));
                // SourcePath changes after the file was edited on disk, so the final checks need
                // both the new path and the added element to survive the second Save.
                configuration.SourcePath = "/p/other.s7p";
                Assert.True(configuration.Save());

                Configuration opened = new Configuration();
                Assert.True(opened.Open(file));
                Assert.Equal("/p/other.s7p", opened.SourcePath);
                Assert.NotNull(opened.Converter);
                // The converter is resolved again from the ids stored in the file by the new
                // Configuration.
                Assert.Equal(converterInfo.Id, opened.Converter.Id);
                XmlDocument document = new XmlDocument();
                // The file is reloaded as plain XML, so the check does not depend on
                // ConverterSettings.
                document.Load(file);
                Assert.Equal("page", document.SelectSingleNode("Settings/Configuration").InnerText);
            }
            finally { File.Delete(file); }
        }

        // A missing plug-in still opens (Converter null); SaveAs keeps the ids and the page's settings.
        [Fact]
        public void MissingPluginOpensAndSaveAsKeepsEverything()
        {
            string file = TempCov(), copy = TempCov();
            // Single-quoted attributes are valid XML. The Connection element is not part of the
            // TagConverter header, yet it must come through SaveAs unchanged.
            File.WriteAllText(file, "<Settings><TagConverter Name='n' PluginId='11111111-2222-3333-4444-555555555555' ConverterId='11111111-2222-3333-4444-666666666666' SourcePath='/p/a.L5X'/><Connection Value='c'/></Settings>");
            try
            {
                Configuration configuration = new Configuration();
                Assert.True(configuration.Open(file));
                // Open still returns true when the plug-in is not found; only Converter stays
                // null.
                Assert.Null(configuration.Converter);
                Assert.Equal("/p/a.L5X", configuration.SourcePath);
                Assert.True(configuration.SaveAs(copy));

                XmlDocument document = new XmlDocument();
                document.Load(copy);
                XmlElement header = (XmlElement)document.SelectSingleNode("Settings/TagConverter");
                Assert.Equal("11111111-2222-3333-4444-555555555555", header.GetAttribute("PluginId"));
                Assert.Equal("11111111-2222-3333-4444-666666666666", header.GetAttribute("ConverterId"));
                Assert.Equal("/p/a.L5X", header.GetAttribute("SourcePath"));
                Assert.Equal("c", ((XmlElement)document.SelectSingleNode("Settings/Connection")).GetAttribute("Value"));
                // Open on a path that does not exist returns false instead of throwing.
                Assert.False(new Configuration().Open(copy + ".none"));
            }
            finally { File.Delete(file); File.Delete(copy); }
        }
    }
}
