/*
 * Runs ValraTro.exe's settings export and import as a child process through HostFixture, using /e
 * or /i with /s and /file, then checks the scratch registry and files. One test exports from one
 * fixture and imports into a second one, after deleting values and files there, and checks they
 * come back at that user's own paths. Others check that a zip without settings, or a package of
 * another release or language, leaves every compared file byte-identical. The last checks that a
 * registered vertical migrator gets its calls in order and that its variable reaches
 * MigrationDataFile.xml.
 */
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
        /// <summary>
        /// The one value name that the tests delete, read and compare, so each test names the same
        /// registry value.
        /// </summary>
        const string CursorSize = HostLayout.ExportCursorSizeValue;

        /// <summary>
        /// Gives the same key path to DeleteValue and ReadValue, e.g. RegRoot + "\" + ProfileKey +
        /// "\General", so the value removed is the value checked.
        /// </summary>
        static string General(Release r) => r.RegRoot + @"\" + r.ProfileKey + @"\General";

        /// <summary>
        /// Lets paths compare whatever their separators: "a\b\" and "a/b" both become "a/b". A null
        /// path gives null, so a missing registry value fails the Equal instead of throwing.
        /// </summary>
        static string Normalize(string path) => path?.Replace('\\', '/').TrimEnd('/');

        /// <summary>The user's registry and the release's user files (its log folder aside), path and content.</summary>
        static string[] Snapshot(HostFixture host, Release r)
        {
            // The trailing separator makes the prefix match only files inside the Migration
            // folder, not a sibling whose name merely starts with Migration.
            string log = Path.Combine(r.RoamingDir, "Migration") + Path.DirectorySeparatorChar;
            // Folders that don't exist are skipped. The ordinal sort lines two snapshots up entry
            // by entry, and each entry is the path, a newline and the base64 content, so
            // Assert.Equal fails on any added, removed or changed file.
            return new[] { Path.Combine(host.Home, ".mono", "registry"), r.RoamingDir, r.LocalDir }.Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "*", SearchOption.AllDirectories))
                .Where(f => Path.GetFileName(f) != "last-btime" && !f.StartsWith(log, StringComparison.Ordinal))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => f + "\n" + Convert.ToBase64String(File.ReadAllBytes(f))).ToArray();
        }

        [Fact]
        public void ExportThenImportIntoAFreshUserBringsBackProfileValuesAndFilesAtTheUsersOwnPaths()
        {
            // Two fixtures have separate HOME folders and registries, so the import runs for a
            // user who never had the source's values.
            using (var source = new HostFixture())
            using (var target = new HostFixture())
            {
                string zip = Path.Combine(source.Dir, "settings.zip");
                // The child's output is passed as the assertion message, so a failed run shows
                // what the program printed.
                var (exitCode, output) = source.Run("/e", "/s", "/file", zip);
                Assert.True(exitCode == 0 && File.Exists(zip), output);

                // The values and files are removed from the target first so that only the import
                // can bring them back; DeleteValue does nothing when a value is already absent.
                Release r = target.Newer;
                foreach (string value in new[] { CursorSize, "PrinterConfigDir", "QnewTemplate" })
                    target.DeleteValue(RegistryHive.CurrentUser, General(r), value);
                string userFile = Path.Combine(r.RoamingDir, "Support", HostLayout.ExportUserFile);
                // The layout's relative path uses backslashes; turning them into slashes lets
                // Path.Combine build a path that works under Mono.
                string library = Path.Combine(r.RoamingDir, HostLayout.ExportMaterialLibrary.Replace('\\', '/'));
                string template = HostLayout.ExportTemplateFile(target.Home);
                foreach (string file in new[] { userFile, library, template })
                    File.Delete(file);

                (exitCode, output) = target.Run("/i", "/s", "/file", zip);

                Assert.True(exitCode == 0, output);
                // ReadValue returns an int for values stored with type "int", so 25 is compared as
                // an int.
                Assert.Equal(25, target.ReadValue(RegistryHive.CurrentUser, General(r), CursorSize));
                // The folder must point under the target user's roaming folder, which proves that
                // the import rewrote the path rather than copying the source's path.
                Assert.Equal(Normalize(Path.Combine(r.RoamingDir, "Plotters")),
                    Normalize((string)target.ReadValue(RegistryHive.CurrentUser, General(r), "PrinterConfigDir")));
                Assert.Equal(Normalize(template), Normalize((string)target.ReadValue(RegistryHive.CurrentUser, General(r), "QnewTemplate")));
                foreach (string file in new[] { userFile, library, template })
                    Assert.True(File.Exists(file), file + "\n" + output);
            }
        }

        [Fact]
        public void ImportOfAZipThatIsNoSettingsPackageChangesNothing()
        {
            using (var host = new HostFixture())
            {
                string other = Path.Combine(host.Dir, "other.zip");
                // The archive holds only readme.txt and has no MigrationDataFile.xml, so the
                // program cannot take it as a settings package.
                using (var archive = ZipFile.Open(other, ZipArchiveMode.Create))
                    using (var writer = new StreamWriter(archive.CreateEntry("readme.txt").Open()))
                        writer.Write("not settings");
                string[] before = Snapshot(host, host.Newer);

                var (exitCode, output) = host.Run("/i", "/s", "/file", other);

                // A silent run drops the message and ends normally.
                Assert.True(exitCode == 0, output);
                Assert.Equal(before, Snapshot(host, host.Newer));
            }
        }

        [Fact]
        public void ImportOfAPackageOfAnotherReleaseOrLanguageIsRefused()
        {
            using (var host = new HostFixture())
            {
                Release r = host.Newer;
                string older = Path.Combine(host.Dir, "older.zip");
                // /product and /language make this export a package of the older release.
                var (exitCode, output) = host.Run("/product", "R24.0", "/language", "en-US", "/e", "/s", "/file", older);
                Assert.True(exitCode == 0 && File.Exists(older), output);
                string otherLanguage = Path.Combine(host.Dir, "language.zip");
                (exitCode, output) = host.Run("/e", "/s", "/file", otherLanguage);
                Assert.True(exitCode == 0, output);
                // The package's language tag is changed in place. The entry is deleted and created
                // again, so the saved XML goes into a new entry and is not written over the old
                // bytes.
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
                // Without the value a package that got imported would change the registry.
                host.DeleteValue(RegistryHive.CurrentUser, General(r), CursorSize);
                string[] before = Snapshot(host, r);

                // Each refused package must leave the snapshot exactly as it was before either
                // import.
                foreach (string zip in new[] { older, otherLanguage })
                {
                    // A silent run drops the message and ends normally.
                    (exitCode, output) = host.Run("/i", "/s", "/file", zip);
                    Assert.True(exitCode == 0, output);
                    Assert.Equal(before, Snapshot(host, r));
                }
            }
        }

        [Fact]
        public void AVerticalProductsMigratorGetsTheZipCallsAndAddsItsVariables()
        {
            using (var host = new HostFixture())
            {
                Release r = host.Newer;
                // The machine key names the migrator's assembly file and the full type name.
                host.SetValue(RegistryHive.LocalMachine, r.RegRoot, "VerticalMigratorAssembly", typeof(TestVerticalMigrator).Assembly.Location);
                host.SetValue(RegistryHive.LocalMachine, r.RegRoot, "VerticalMigratorType", typeof(TestVerticalMigrator).FullName);
                string zip = Path.Combine(host.Dir, "vertical.zip");

                var (exitCode, output) = host.Run("/e", "/s", "/file", zip);
                Assert.True(exitCode == 0, output);
                (exitCode, output) = host.Run("/i", "/s", "/file", zip);
                Assert.True(exitCode == 0, output);

                // The child runs with HOME set to host.Home, so the migrator's Note writes its
                // calls file there.
                string[] calls = File.ReadAllLines(Path.Combine(host.Home, TestVerticalMigrator.CallsFile));
                // The export and the import each call VerticalEnvironmentVariables once.
                // UnZipPreProcess carries an extract folder the test does not know, so only its
                // call name is compared.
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
            // HOME is read when the call runs, which in a child run is the fixture's Home folder.
            File.AppendAllText(Path.Combine(Environment.GetEnvironmentVariable("HOME"), CallsFile), call + "\n");
        }

        public void ZipPreProcess(string zipFile, string regRootKey) => Note("ZipPreProcess " + zipFile);

        public void ZipPostProcess() => Note("ZipPostProcess");

        public void UnZipPreProcess(string extractDir, string regRootKey) => Note("UnZipPreProcess " + extractDir);

        public void UnZipPostProcess() => Note("UnZipPostProcess");

        public void VerticalEnvironmentVariables(StringDictionary variables)
        {
            Note("VerticalEnvironmentVariables");
            // StringDictionary.Add throws if the key is already present, so this method adds its
            // variable once for each dictionary it is given.
            variables.Add(Variable, Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Vertical"));
        }
    }
}
