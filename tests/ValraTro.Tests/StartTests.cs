/*
 * Checks the start-up that every job shares, through host runs, and calls three pieces of library
 * logic directly: release discovery from registry keys, the order of the ProductInfo release
 * checks, and EnvVars path encoding. Suppressed and WithUsageData supply each run's environment
 * overrides. WithUsageData builds a new dictionary on every call, while Suppressed is one shared
 * instance. Each HostFixture is disposed at the end of its using block, so the bare host in the
 * first test starts with nothing from the full one.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.CustomMigrator;
using HostInstall;
using Microsoft.Win32;
using Xunit;

namespace ValraTro.Tests
{
    /// <summary>
    /// The start every job shares (identity, usage-data marker, environment, prerequisites) and
    /// the rules it rests on.
    /// </summary>
    public class StartTests
    {
        static readonly Dictionary<string, string> Suppressed = new Dictionary<string, string> { ["ValraTro_SuppressMigration"] = "true" };

        static Dictionary<string, string> WithUsageData()
        {
            // The empty string for ValraTro_SuppressMC3 is the setting the marker checks below
            // rely on.
            return new Dictionary<string, string> { ["ValraTro_SuppressMigration"] = "true", ["ValraTro_SuppressMC3"] = "" };
        }

        [Fact]
        public void StartActsOnTheIdentitysReleaseAndFailsWithoutHost()
        {
            using (var host = new HostFixture())
            {
                // With no /product, the run must mark only the newer release: MigrationSuppressed
                // becomes 1 there, and the older key has no such value.
                var (exitCode, output) = host.Run(Suppressed, "/a");
                Assert.True(exitCode == 0, output);
                Assert.Equal(1, host.ReadValue(RegistryHive.CurrentUser, host.Newer.RegRoot, "MigrationSuppressed"));
                Assert.Null(host.ReadValue(RegistryHive.CurrentUser, host.Older.RegRoot, "MigrationSuppressed"));

                (exitCode, output) = host.Run(Suppressed, "/a", "/product", "R24.0", "/language", "en-US");
                Assert.True(exitCode == 0, output);
                // Naming R24.0 and en-US makes the run act on the older release instead.
                Assert.Equal(1, host.ReadValue(RegistryHive.CurrentUser, host.Older.RegRoot, "MigrationSuppressed"));

                // The first run with usage data leaves the marker, before the suppressed migration ends it.
                (exitCode, output) = host.Run(WithUsageData(), "/a");
                Assert.True(exitCode == 0, output);
                Assert.True(File.Exists(Path.Combine(host.Newer.RoamingDir, "DAP")), output);
                // The marker is written only for the release being started, here the newer one.
                Assert.False(File.Exists(Path.Combine(host.Older.RoamingDir, "DAP")));
            }

            // HostFixture(false) builds a host whose runs must leave the home folder and the
            // machine registry folder empty.
            using (var bare = new HostFixture(false))
            {
                var (exitCode, output) = bare.Run(WithUsageData(), "/a");
                Assert.True(exitCode == 0, output);
                (exitCode, output) = bare.Run(Suppressed, "/s", "/a");
                // A silent start without a host exits with 1, while the non-silent run above still
                // exits with 0.
                Assert.True(exitCode == 1, output);
                Assert.Empty(Directory.GetFileSystemEntries(bare.Home));
                Assert.Empty(Directory.GetFileSystemEntries(bare.MachineRegistryDir));
            }
        }

        [Fact]
        public void DiscoverySkipsKeysThatDoNotParse()
        {
            using (var host = new HostFixture())
            {
                // Each key breaks the usual form in one way: a non-numeric version, no ":409"
                // suffix, or a different prefix before the number.
                foreach (string key in new[] { @"R2x.0\ACAD-9101:409", @"R24.0\ACAD-7102", @"R24.0\XYZ-7103:409", @"R24.0\AC-7104:409" })
                {
                    string regRoot = HostLayout.ProductKey + @"\" + key;
                    host.SetValue(RegistryHive.LocalMachine, regRoot, "ProductName", "Junk " + key);
                    host.SetValue(RegistryHive.LocalMachine, regRoot, "LanguageFolder", "en-US");
                    // Split('\\')[0] is the release part, for example "R24.0", so each junk key
                    // also gets a user-side key.
                    host.SetValue(RegistryHive.CurrentUser, HostLayout.ProductKey + @"\" + key.Split('\\')[0], "Seen", "1");
                }

                var (exitCode, output) = host.Run("/s", "/a", "/from", "Junk");
                // No junk key is discovered, so "/from Junk" matches nothing, the run exits with 1
                // and HasMigrated stays unset.
                Assert.True(exitCode == 1, output);
                Assert.Null(host.ReadValue(RegistryHive.CurrentUser, host.Newer.RegRoot, "HasMigrated"));

                (exitCode, output) = host.Run("/s", "/a", "/from", "Host 2024");
                Assert.True(exitCode == 0, output);
                Assert.NotNull(host.ReadValue(RegistryHive.CurrentUser, host.Newer.RegRoot, "HasMigrated"));
            }
        }

        [Fact]
        public void ReleaseChecksFollowTheReleaseOrder()
        {
            // The checks are listed in release order, earliest first.
            var checks = new System.Func<ProductInfo, bool>[]
            {
                p => p.IsBeforeRio(), p => p.IsBeforeGator(), p => p.IsBeforeJaws(), p => p.IsBeforeRedDeer(), p => p.IsBeforeHammer(),
            };
            // Each release check holds for every release its later checks hold for.
            for (double version = 15.0; version <= 26.0; version += 0.1)
            {
                var product = new ProductInfo { m_dVersion = version };
                for (int i = 1; i < checks.Length; i++)
                    Assert.True(!checks[i - 1](product) || checks[i](product), version.ToString());
            }
            Assert.True(new ProductInfo { m_dVersion = 16.0 }.IsBeforeRio());
            // At 24.0 even the last check is false, which pins the upper end of the order.
            Assert.False(new ProductInfo { m_dVersion = 24.0 }.IsBeforeHammer());
        }

        [Fact]
        public void EnvVarsEncodeAndExpandRoundTrip()
        {
            var source = new EnvVars();
            source.Add("TempFolder", "/tmp/", true);
            source.Add("RoamableRootFolder", "/tmp/r/Host 2024/R24.0/enu/", true);
            source.Add("InstallFolder", "/tmp/p/Host 2024/", true);
            var dest = new EnvVars();
            dest.Add("RoamableRootFolder", "/tmp/r/Host 2025/R25.0/enu/", true);
            dest.Add("InstallFolder", "/tmp/p/Host 2025/", false);
            // A second Add for the same name is ignored, as the expansion of %InstallFolder% below
            // shows.
            dest.Add("InstallFolder", "/ignored/", false);

            string file = "/tmp/r/Host 2024/R24.0/enu/Support/acad.lin";
            // The matched folder prefix becomes %RoamableRootFolder%, and the rest of the path
            // stays as it was.
            Assert.Equal("%RoamableRootFolder%Support/acad.lin", source.Encode(file));
            // Matching ignores separator style and letter case ("\tmp\R" matches "/tmp/r/"), and
            // the remainder keeps the input's backslashes.
            Assert.Equal(@"%RoamableRootFolder%Support\acad.lin", source.Encode(@"\tmp\R\Host 2024\R24.0\enu\Support\acad.lin"));
            // A folder without its trailing separator still encodes to the bare variable.
            Assert.Equal("%RoamableRootFolder%", source.Encode("/tmp/r/Host 2024/R24.0/enu"));
            Assert.Equal(file, source.Expand(source.Encode(file)));
            // Encoding with one release's folders and expanding with another's moves the path into
            // the newer release.
            Assert.Equal("/tmp/r/Host 2025/R25.0/enu/Support/acad.lin", dest.Expand(source.Encode(file)));
            Assert.Equal("/tmp/p/Host 2025/Support", dest.Expand("%InstallFolder%Support"));
            // A path under no known folder comes back unchanged.
            Assert.Equal("/elsewhere/a.lin", source.Encode("/elsewhere/a.lin"));
            // dest has no TempFolder, so the reference is left unexpanded.
            Assert.Equal("%TempFolder%Support", dest.Expand("%TempFolder%Support"));
        }
    }
}
