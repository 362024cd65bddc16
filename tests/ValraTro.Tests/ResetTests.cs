/*
 * Runs the reset job on a fresh host in each test, then checks the registry keys, the files left
 * behind and the optional backup archive. Each test creates and disposes its own HostFixture, so
 * the runs share no state. FindLog and UserFiles find the reset log and the remaining files by
 * scanning the newer release's roaming and local folders. IsIn decides which of those files lie
 * under a folder the reset keeps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using HostInstall;
using Microsoft.Win32;
using Xunit;

namespace ValraTro.Tests
{
    /// <summary>
    /// Reset settings (/reset /s [/file zip]) against the stand-in host's newer release.
    /// </summary>
    public class ResetTests
    {
        [Fact]
        public void SilentResetWithBackupWipesTheUserSettingsButTheSparedOnesAndZipsTheUserFiles()
        {
            using (var host = new HostFixture())
            {
                Release r = host.Newer;
                // The usage-data marker of an earlier run; the program finds it only with usage
                // data on, before the wipe.
                string marker = Path.Combine(r.RoamingDir, "DAP");
                File.WriteAllText(marker, "");
                string zip = Path.Combine(host.Dir, "backup.zip");

                // Passing null for ValraTro_SuppressMC3 turns usage data on for this run, and the
                // marker check below depends on that.
                var (exitCode, output) = host.Run(new Dictionary<string, string> { ["ValraTro_SuppressMC3"] = null },
                    "/reset", "/s", "/file", zip);

                Assert.True(exitCode == 0, output);
                // The newer release's whole user key is gone, while the older release's key is
                // untouched.
                Assert.False(host.KeyExists(RegistryHive.CurrentUser, r.RegRoot), output);
                Assert.True(host.KeyExists(RegistryHive.CurrentUser, host.Older.RegRoot));
                string sync = Path.Combine(r.RoamingDir, HostLayout.CustomizationSyncFolderName);
                // The migration folder is wherever the reset wrote its log, found by searching
                // instead of assumed.
                string migration = Path.GetDirectoryName(FindLog(r, "ResetSettiings.xml"));
                Assert.True(File.Exists(Path.Combine(migration, "BackupSettings.xml")));
                Assert.True(File.Exists(marker));
                Assert.True(File.Exists(Path.Combine(sync, HostLayout.ResetSyncedFile)));
                // Every remaining user file must be the marker or lie under the sync or migration
                // folder.
                Assert.DoesNotContain(UserFiles(r), f => f != marker && !IsIn(f, sync) && !IsIn(f, migration));

                using (var archive = ZipFile.OpenRead(zip))
                {
                    var entries = archive.Entries.Select(e => e.FullName).ToList();
                    foreach (string taken in new[] { HostLayout.ResetUserFile, HostLayout.ResetReadOnlyFile, HostLayout.ResetLocalFile })
                        Assert.Contains(entries, e => e.EndsWith("/" + taken));
                    foreach (string left in new[] { HostLayout.ResetSyncedFile, HostLayout.ResetTempFile, HostLayout.ResetEmptyFile,
                        HostLayout.ResetLocalConfigFile, "ResetSettiings.xml", "BackupSettings.log" })
                        Assert.DoesNotContain(entries, e => e.EndsWith("/" + left));
                    // Contains on the list of full names needs an exact entry, so this file must
                    // sit at the archive root.
                    Assert.Contains("MigrationDataFile.xml", entries);
                }
            }
        }

        [Fact]
        public void ProductNeverRunResetsNothing()
        {
            using (var host = new HostFixture())
            {
                Release r = host.Newer;
                // Removing the MiniDump subkey is the only change from a fresh host; the run must
                // then exit with 1 and leave the profiles key and the user file in place.
                host.DeleteKey(RegistryHive.CurrentUser, r.RegRoot + @"\MiniDump");
                string userFile = Path.Combine(r.RoamingDir, "Support", HostLayout.ResetUserFile);

                var (exitCode, output) = host.Run("/reset", "/s");

                Assert.True(exitCode == 1, output);
                Assert.True(host.KeyExists(RegistryHive.CurrentUser, r.RegRoot + @"\Profiles"));
                Assert.True(File.Exists(userFile));
            }
        }

        [Fact]
        public void SilentResetWithoutFileBacksNothingUpAndStillResets()
        {
            using (var host = new HostFixture())
            {
                Release r = host.Newer;

                // No /file argument, so no archive should be written.
                var (exitCode, output) = host.Run("/reset", "/s");

                Assert.True(exitCode == 0, output);
                Assert.False(host.KeyExists(RegistryHive.CurrentUser, r.RegRoot), output);
                string log = FindLog(r, "ResetSettiings.xml");
                Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(log), "BackupSettings.xml")));
                // Searches the whole host folder, so a zip written anywhere under it fails the
                // test.
                Assert.Empty(Directory.GetFiles(host.Dir, "*.zip", SearchOption.AllDirectories));
            }
        }

        // The reset log lies in the migration folder, which is kept in one of the user folders.
        static string FindLog(Release r, string name)
        {
            // Roaming is scanned before local, so when both hold the name, the roaming copy is
            // returned.
            string log = UserFiles(r).FirstOrDefault(f => Path.GetFileName(f) == name);
            Assert.True(log != null, name + " not found in the user folders");
            return log;
        }

        static string[] UserFiles(Release r)
        {
            // Where(Directory.Exists) skips a folder the reset removed instead of letting GetFiles
            // throw.
            return new[] { r.RoamingDir, r.LocalDir }.Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "*", SearchOption.AllDirectories)).ToArray();
        }

        static bool IsIn(string file, string folder)
        {
            // The appended separator stops a sibling folder with the same prefix from counting,
            // and the Ordinal comparison is case-sensitive.
            return file.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }
    }
}
