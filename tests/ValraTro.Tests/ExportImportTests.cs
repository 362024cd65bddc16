using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using HostInstall;
using Microsoft.Win32;
using Xunit;

namespace ValraTro.Tests
{
    /// <summary>
    /// Export (/e /s /file zip) and import (/i /s /file zip) of the stand-in host's settings.
    /// </summary>
    public class ExportImportTests
    {
        const string CursorSize = HostLayout.ExportCursorSizeValue;

        static string General(Release r) => r.RegRoot + @"\" + r.ProfileKey + @"\General";

        static string Normalize(string path) => path?.Replace('\\', '/').TrimEnd('/');

        [Fact]
        public void ExportThenImportIntoAFreshUserBringsBackProfileValuesAndFilesAtTheUsersOwnPaths()
        {
            using (var source = new HostFixture())
            using (var target = new HostFixture())
            {
                string zip = Path.Combine(source.Dir, "settings.zip");
                var (exitCode, output) = source.Run("/e", "/s", "/file", zip);
                Assert.True(exitCode == 0 && File.Exists(zip), output);

                Release r = target.Newer;
                foreach (string value in new[] { CursorSize, "PrinterConfigDir", "QnewTemplate" })
                    target.DeleteValue(RegistryHive.CurrentUser, General(r), value);
                string userFile = Path.Combine(r.RoamingDir, "Support", HostLayout.ExportUserFile);
                string library = Path.Combine(r.RoamingDir, HostLayout.ExportMaterialLibrary.Replace('\\', '/'));
                string template = HostLayout.ExportTemplateFile(target.Home);
                foreach (string file in new[] { userFile, library, template })
                    File.Delete(file);

                (exitCode, output) = target.Run("/i", "/s", "/file", zip);

                Assert.True(exitCode == 0, output);
                Assert.Equal(25, target.ReadValue(RegistryHive.CurrentUser, General(r), CursorSize));
                Assert.Equal(Normalize(Path.Combine(r.RoamingDir, "Plotters")),
                    Normalize((string)target.ReadValue(RegistryHive.CurrentUser, General(r), "PrinterConfigDir")));
                Assert.Equal(Normalize(template), Normalize((string)target.ReadValue(RegistryHive.CurrentUser, General(r), "QnewTemplate")));
                foreach (string file in new[] { userFile, library, template })
                    Assert.True(File.Exists(file), file + "\n" + output);
            }
        }

        [Fact]
        public void ImportOfAZipThatIsNoSettingsPackageOrNoZipChangesNothing()
        {
            using (var host = new HostFixture())
            {
                Release r = host.Newer;
                host.DeleteValue(RegistryHive.CurrentUser, General(r), CursorSize);
                string other = Path.Combine(host.Dir, "other.zip");
                using (var archive = ZipFile.Open(other, ZipArchiveMode.Create))
                    using (var writer = new StreamWriter(archive.CreateEntry("readme.txt").Open()))
                        writer.Write("not settings");
                string broken = Path.Combine(host.Dir, "broken.zip");
                File.WriteAllText(broken, "not a zip");

                foreach (string zip in new[] { other, broken })
                {
                    var (_, output) = host.Run("/i", "/s", "/file", zip);
                    Assert.Null(host.ReadValue(RegistryHive.CurrentUser, General(r), CursorSize));
                    Assert.DoesNotContain("Exception", output);
                }
            }
        }

        [Fact]
        public void ImportOfAPackageOfAnotherReleaseOrLanguageIsRefused()
        {
            using (var host = new HostFixture())
            {
                Release r = host.Newer;
                string older = Path.Combine(host.Dir, "older.zip");
                var (exitCode, output) = host.Run("/product", "R24.0", "/language", "en-US", "/e", "/s", "/file", older);
                Assert.True(exitCode == 0 && File.Exists(older), output);
                string otherLanguage = Path.Combine(host.Dir, "language.zip");
                (exitCode, output) = host.Run("/e", "/s", "/file", otherLanguage);
                Assert.True(exitCode == 0, output);
                using (var archive = ZipFile.Open(otherLanguage, ZipArchiveMode.Update))
                {
                    var entry = archive.GetEntry("MigrationDataFile.xml");
                    XDocument data;
                    using (var stream = entry.Open())
                        data = XDocument.Load(stream);
                    data.Root.Element("Product").SetAttributeValue("LanguageTag", "de-DE");
                    entry.Delete();
                    using (var stream = archive.CreateEntry("MigrationDataFile.xml").Open())
                        data.Save(stream);
                }
                host.DeleteValue(RegistryHive.CurrentUser, General(r), CursorSize);

                foreach (string zip in new[] { older, otherLanguage })
                {
                    (exitCode, output) = host.Run("/i", "/s", "/file", zip);
                    Assert.Null(host.ReadValue(RegistryHive.CurrentUser, General(r), CursorSize));
                }
            }
        }

        [Fact]
        public void AVerticalProductsMigratorGetsTheZipCallsAndAddsItsVariables()
        {
            using (var host = new HostFixture())
            {
                Release r = host.Newer;
                string values = Path.Combine(host.MachineRegistryDir, "LocalMachine",
                    Path.Combine(r.RegRoot.ToLowerInvariant().Split('\\')), "values.xml");
                var doc = XDocument.Load(values);
                doc.Root.Add(new XElement("value", new XAttribute("name", "VerticalMigratorAssembly"), new XAttribute("type", "string"),
                    typeof(TestVerticalMigrator).Assembly.Location));
                doc.Root.Add(new XElement("value", new XAttribute("name", "VerticalMigratorType"), new XAttribute("type", "string"),
                    typeof(TestVerticalMigrator).FullName));
                doc.Save(values);
                string zip = Path.Combine(host.Dir, "vertical.zip");

                var (exitCode, output) = host.Run("/e", "/s", "/file", zip);
                Assert.True(exitCode == 0, output);
                (exitCode, output) = host.Run("/i", "/s", "/file", zip);
                Assert.True(exitCode == 0, output);

                string[] calls = File.ReadAllLines(Path.Combine(host.Home, TestVerticalMigrator.CallsFile));
                Assert.Equal(new[] { "ZipPreProcess " + zip, "VerticalEnvironmentVariables", "ZipPostProcess",
                    "UnZipPreProcess", "VerticalEnvironmentVariables", "UnZipPostProcess" },
                    calls.Select(c => c.StartsWith("UnZipPreProcess") ? "UnZipPreProcess" : c));
                using (var archive = ZipFile.OpenRead(zip))
                using (var stream = archive.GetEntry("MigrationDataFile.xml").Open())
                {
                    var variables = XDocument.Load(stream).Descendants("Variable");
                    // A StringDictionary keeps its keys in lower case.
                    Assert.Contains(variables, v => string.Equals((string)v.Attribute("Name"), TestVerticalMigrator.Variable, StringComparison.OrdinalIgnoreCase));
                }
            }
        }
    }

    /// <summary>
    /// A vertical product's migrator as the vertical registers it: notes each call in a file of
    /// the user's home folder and adds one folder variable.
    /// </summary>
    public class TestVerticalMigrator
    {
        public const string CallsFile = "vertical-calls.txt";
        public const string Variable = "VerticalContentFolder";

        static void Note(string call)
        {
            File.AppendAllText(Path.Combine(Environment.GetEnvironmentVariable("HOME"), CallsFile), call + "\n");
        }

        public void ZipPreProcess(string zipFile, string regRootKey) => Note("ZipPreProcess " + zipFile);

        public void ZipPostProcess() => Note("ZipPostProcess");

        public void UnZipPreProcess(string extractDir, string regRootKey) => Note("UnZipPreProcess " + extractDir);

        public void UnZipPostProcess() => Note("UnZipPostProcess");

        public void VerticalEnvironmentVariables(StringDictionary variables)
        {
            Note("VerticalEnvironmentVariables");
            variables.Add(Variable, Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Vertical"));
        }
    }
}
