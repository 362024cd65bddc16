/*
 * Runs the silent release-to-release migration (/s /from) as a child process through HostFixture
 * and checks the newer release's registry values, files and Migration.xml log. The tests cover a
 * full migration run twice, a program copy whose ValraTro.xml is deleted, an unknown source, and a
 * source taken from HostLayout's PreCui release. The last test calls the LIN, PGP and PAT file
 * migrators and FileMigrator.CopyFilesToNewDir directly on files in a temp folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.CustomMigrator;
using HostInstall;
using Microsoft.Win32;
using Xunit;

namespace ValraTro.Tests
{
    /// <summary>
    /// The silent release-to-release migration (/s /from) as the program runs it, and the merge
    /// rules of its support file steps.
    /// </summary>
    public class MigrationTests
    {
        static string Support(Release r, string file) => Path.Combine(r.RoamingDir, "Support", file);

        /// <summary>
        /// An empty subKey leaves a trailing backslash; KeyDir drops empty parts, so the path then
        /// names the profile key itself.
        /// </summary>
        static string Profile(Release r, string profile, string subKey) => r.RegRoot + @"\Profiles\" + profile + @"\" + subKey;

        /// <summary>The migration log of the last run, in the newer release's migration folder.</summary>
        static XDocument MigrationLog(HostFixture host)
        {
            // The log is read from the newer release's roaming Migration folder.
            return XDocument.Load(Path.Combine(host.Newer.RoamingDir, "Migration", "Migration.xml"));
        }

        [Fact]
        public void SilentMigrationCarriesProfilesMenusFilesAndLogsThem()
        {
            using (var host = new HostFixture())
            {
                var run = host.Run("/s", "/from", host.Older.ProductName);
                Assert.True(run.ExitCode == 0, run.Output);

                // Profiles and their settings arrive; the main menu file is merged and pointed to.
                Assert.Equal(100, host.ReadValue(RegistryHive.CurrentUser, Profile(host.Newer, HostLayout.SecondProfile, "General"), "CursorSize"));
                foreach (string profile in new[] { host.Newer.Profile, HostLayout.SecondProfile })
                {
                    string menuFile = (string)host.ReadValue(RegistryHive.CurrentUser, Profile(host.Newer, profile, "General Configuration"), "MenuFile");
                    // The registry value may hold backslashes, so it is turned to slashes before
                    // the prefix check against the roaming folder.
                    Assert.StartsWith(host.Newer.RoamingDir, menuFile.Replace('\\', '/'));
                    Assert.Contains("UID=\"POP_USER_TOOLS\"", File.ReadAllText(menuFile));
                    Assert.NotNull(host.ReadValue(RegistryHive.CurrentUser, Profile(host.Newer, profile, "General Configuration"), "EnterpriseMenuFile"));
                }
                // The profile storage files: the source's properties over the shipped file's.
                string[] storage = Directory.GetFiles(Path.Combine(host.Newer.RoamingDir, "Support", "Profiles"), "Profile.aws", SearchOption.AllDirectories);
                // One storage file for each of the two profiles.
                Assert.Equal(2, storage.Length);
                Assert.All(storage, f => Assert.Contains("Theme", File.ReadAllText(f)));
                // At least one file must carry the "red" value from the source's properties.
                Assert.Contains(storage, f => File.ReadAllText(f).Contains("\"red\""));

                // The migration log lists the profiles and the file steps.
                XDocument log = MigrationLog(host);
                // (the registry may give profile names in lower case)
                Assert.Contains(log.Descendants(), e => string.Equals(e.Value, "Profile migrated: " + HostLayout.SecondProfile, StringComparison.OrdinalIgnoreCase));
                foreach (string section in new[] { "Default line type file", "User line type files", "Default hatch pattern file", "Command alias file", "Favorite materials library" })
                    Assert.Contains(log.Descendants("Section"), s => (string)s.Attribute("Name") == section);
                Assert.DoesNotContain(log.Descendants(), e => (string)e.Attribute("Category") == "Error");

                // The file steps: merged defaults, copied user files.
                string lin = File.ReadAllText(Support(host.Newer, "acad.lin"));
                // A line type definition starts with "*NAME,", so this finds the user's definition
                // in the merged file.
                Assert.Contains("*" + HostLayout.UserLineType + ",", lin);
                Assert.Contains(HostLayout.UserAlias + ",", File.ReadAllText(Support(host.Newer, "acad.pgp")));
                Assert.Contains("*" + HostLayout.UserHatchPattern + ",", File.ReadAllText(Support(host.Newer, "acad.pat")));
                foreach (string file in new[] { "myline.lin", "myhatch.pat", "myshape.shx", @"Materials/MyFavMatLib.adsklib" })
                    Assert.True(File.Exists(Support(host.Newer, file)), file);
                Assert.True(File.Exists(Path.Combine(host.Newer.LocalDir, "Template", "Sheets", "sheet.dwt")));
                foreach (string file in new[] { "MyPlotter.pc3", "PMP Files/MyPlotter.pmp", "Plot Styles/mine.ctb", "Plot Styles/mine.stb" })
                    Assert.True(File.Exists(Path.Combine(host.Newer.RoamingDir, "Plotters", file)), file);

                // The marker is set; a second silent run migrates again without doubling anything.
                Assert.NotNull(host.ReadValue(RegistryHive.CurrentUser, host.Newer.RegRoot, "HasMigrated"));
                // The second run must leave acad.lin text unchanged, which shows that definitions
                // already merged are not added again.
                run = host.Run("/s", "/from", host.Older.ProductName);
                Assert.True(run.ExitCode == 0, run.Output);
                Assert.Equal(lin, File.ReadAllText(Support(host.Newer, "acad.lin")));
            }
        }

        [Fact]
        public void SilentMigrationWithoutTheMappingFileLogsItAndMigratesTheFiles()
        {
            using (var host = new HostFixture())
            {
                // A copy of the program without its profile mapping file.
                string program = Path.Combine(host.Dir, "program");
                // File.Copy does not create folders, so the Migrator subfolder is made before the
                // copy. Substring removes the built folder and its separator, leaving each file's
                // relative path.
                Directory.CreateDirectory(Path.Combine(program, "Migrator"));
                string built = Path.GetDirectoryName(host.Program);
                foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
                    File.Copy(file, Path.Combine(program, file.Substring(built.Length + 1)));
                File.Delete(Path.Combine(program, "ValraTro.xml"));
                host.Program = Path.Combine(program, "ValraTro.exe");

                var run = host.Run("/s", "/from", host.Older.ProductName);
                Assert.True(run.ExitCode == 0, run.Output);
                // The missing mapping file is logged as an Error, yet the file steps after it
                // still ran.
                Assert.Contains(MigrationLog(host).Descendants(), e => (string)e.Attribute("Category") == "Error" && e.Value.Contains("ValraTro.xml was not found"));
                Assert.Contains("*" + HostLayout.UserLineType + ",", File.ReadAllText(Support(host.Newer, "acad.lin")));
                Assert.True(File.Exists(Path.Combine(host.Newer.RoamingDir, "Plotters", "MyPlotter.pc3")));
            }
        }

        [Fact]
        public void UnknownSourceFailsAndMigratesNothing()
        {
            using (var host = new HostFixture())
            {
                // A product name that no installed release has must give a nonzero exit and write
                // nothing.
                var run = host.Run("/s", "/from", "Host 1999");
                Assert.NotEqual(0, run.ExitCode);
                // The second profile's key must not exist, which shows that no profile was carried
                // over.
                Assert.False(host.KeyExists(RegistryHive.CurrentUser, Profile(host.Newer, HostLayout.SecondProfile, "")));
                Assert.Null(host.ReadValue(RegistryHive.CurrentUser, host.Newer.RegRoot, "HasMigrated"));
                Assert.DoesNotContain(HostLayout.UserLineType, File.ReadAllText(Support(host.Newer, "acad.lin")));
            }
        }

        [Fact]
        public void MigrationFromPreCuiReleaseConvertsItsMenus()
        {
            using (var host = new HostFixture())
            {
                // A HostLayout on the same root gives the PreCui release used as the source.
                Release legacy = new HostLayout(host.Root).PreCui;
                var run = host.Run("/s", "/from", legacy.ProductName);
                Assert.True(run.ExitCode == 0, run.Output);

                // The legacy main menu becomes a customization file loaded by the target's main
                // one, and so does its partial menu.
                string mainCui = (string)host.ReadValue(RegistryHive.CurrentUser, Profile(host.Newer, host.Newer.Profile, "General Configuration"), "MenuFile");
                string main = File.ReadAllText(mainCui);
                // Single requires exactly one converted legacy*.cuix in the Support folder.
                string converted = Directory.GetFiles(Path.Combine(host.Newer.RoamingDir, "Support"), "legacy*.cuix").Single();
                Assert.Contains(Path.GetFileName(converted), main);
                Assert.Contains("mytools.cuix", main);

                // The release has no line type file: nothing is merged, and the later steps still ran.
                XDocument log = MigrationLog(host);
                // The PreCui source has no acad.lin, so the merge reports zero line types.
                Assert.Contains(log.Descendants(), e => e.Value.StartsWith("Migrated 0 acad.lin line types"));
                Assert.Contains(log.Descendants("Section"), s => (string)s.Attribute("Name") == "Command alias file");
                Assert.Contains(log.Descendants(), e => (string)e.Attribute("Category") == "Summary");
            }
        }

        [Fact]
        public void FileMergeKeepsTargetDefinitionsAndAddsTheUsers()
        {
            // This test uses its own temp folder and runs no fixture or child process.
            string dir = Path.Combine(Path.GetTempPath(), "valratro-merge-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string Write(string name, string text) { string p = Path.Combine(dir, name); File.WriteAllText(p, text); return p; }

                string source = Write("old.lin", ";; old\n*DASHED,Dashed old\nA,.6,-.3\n*MINE,Mine\nA,.1,-.1\n");
                string target = Write("new.lin", "*DASHED,Dashed new\nA,.5,-.25\n");
                var lin = new LINFileMigrator();
                // DASHED is in both files, so the target's version stays and only MINE is added
                // and returned.
                Assert.Equal(new[] { "MINE" }, lin.MigrateFile(source, target).Cast<string>());
                // The appended lines end in CRLF while the target's own lines end in LF; both
                // sides are turned to LF before they are compared.
                Assert.Equal("*DASHED,Dashed new\nA,.5,-.25\n*MINE,Mine\r\nA,.1,-.1\r\n".Replace("\r\n", "\n"), File.ReadAllText(target).Replace("\r\n", "\n"));
                // Running the merge again adds nothing, because MINE is now in the target.
                Assert.Empty(lin.MigrateFile(source, target));

                string pgpSource = Write("old.pgp", "; aliases\nC, *COPY\nZZ, *ZOOM\n");
                string pgpTarget = Write("new.pgp", "C, *CIRCLE\n");
                // The target already defines C, so the source's C line is dropped and only ZZ is
                // added.
                Assert.Equal(new[] { "ZZ" }, new PGPFileMigrator().MigrateFile(pgpSource, pgpTarget).Cast<string>());
                Assert.Equal("C, *CIRCLE\nZZ, *ZOOM\n", File.ReadAllText(pgpTarget).Replace("\r\n", "\n"));

                var pat = new PATFileMigrator();
                // A missing source file gives an empty result, and LastErrorMessage names that
                // file.
                Assert.Empty(pat.MigrateFile(Path.Combine(dir, "missing.pat"), target));
                Assert.Contains("missing.pat", pat.LastErrorMessage);

                string copyTarget = Path.Combine(dir, "copy");
                Directory.CreateDirectory(copyTarget);
                File.WriteAllText(Path.Combine(copyTarget, "new.lin"), "kept");
                // The *.lin pattern matches old.lin and new.lin in the folder. With false, the
                // new.lin already in the target keeps its content, and only the copied old.lin is
                // returned, by its target path.
                Assert.Equal(new[] { Path.Combine(copyTarget, "old.lin") }, FileMigrator.CopyFilesToNewDir(dir, copyTarget, "*.lin", false).Cast<string>());
                Assert.Equal("kept", File.ReadAllText(Path.Combine(copyTarget, "new.lin")));
            }
            finally
            {
                // The finally block removes the temp folder even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
