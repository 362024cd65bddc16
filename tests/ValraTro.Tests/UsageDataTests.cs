using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ValraTro.Tests
{
    /// <summary>
    /// The usage data (/dap): the events the usage-data service records in $HOME/adp-events.log.
    /// </summary>
    public class UsageDataTests
    {
        // Clears ValraTro_SuppressMC3, which HostFixture sets by default.
        static readonly Dictionary<string, string> UsageDataOn = new Dictionary<string, string> { ["ValraTro_SuppressMC3"] = null };

        static readonly string[] ChangedFlags =
        {
            "MIGRATE.PGP_CHANGED", "MIGRATE.HATCH_CHANGED", "MIGRATE.USER_HATCH_CHANGED", "MIGRATE.LINE_TYPE_CHANGED",
            "MIGRATE.USER_LINE_TYPE_CHANGED", "MIGRATE.CUIX_CHANGED", "MIGRATE.MAINCUIX_WORKSPACE_CHANGED",
            "MIGRATE.MAINCUIX_RIBBON_CHANGED", "MIGRATE.MAINCUIX_TOOLBAR_CHANGED",
        };

        [Fact]
        public void DapSendsTheRunAndEachOlderReleasesCustomization()
        {
            using (var host = new HostFixture())
            {
                var result = host.Run(UsageDataOn, "/dap");

                Assert.True(result.ExitCode == 0, result.Output);
                var events = ReadEvents(host);
                var run = Assert.Single(events, e => e["name"] == "MIGRATE.UI");
                Assert.Equal("False", run["MIGRATE.USER_EXECUTED_MIGRATION"]);
                var custom = events.Where(e => e["name"] == "MIGRATE.CUSTOMIZATION").ToDictionary(e => e["MIGRATE.ACAD_VERSION"]);
                Assert.Equal(OlderReleaseNames(host), custom.Keys.OrderBy(name => name));

                // The older release as laid out: a second profile, an alias, a line type and a
                // hatch pattern added to the default files, the user's own .lin and .pat files, and
                // a toolbar and a ribbon panel changed in the main customization file.
                var older = custom[host.Older.ProductName];
                Assert.Equal("2", older["MIGRATE.PROFILES_NUMBER"]);
                foreach (string flag in ChangedFlags.Where(f => f != "MIGRATE.MAINCUIX_WORKSPACE_CHANGED"))
                    Assert.True(older[flag] == "True", flag);
                Assert.Equal("False", older["MIGRATE.MAINCUIX_WORKSPACE_CHANGED"]);
            }
        }

        [Fact]
        public void AReleaseTheUserNeverChangedReportsNothingChanged()
        {
            using (var host = new HostFixture())
            {
                // Undo the user's changes of the older release: its user files become the shipped ones.
                string userDir = Path.Combine(host.Older.RoamingDir, "Support");
                string shippedDir = Path.Combine(host.Older.InstallDir, "UserDataCache", "Support");
                foreach (string file in Directory.GetFiles(userDir, "*.lin").Concat(Directory.GetFiles(userDir, "*.pat")))
                    File.Delete(file);
                foreach (string file in Directory.GetFiles(shippedDir))
                    File.Copy(file, Path.Combine(userDir, Path.GetFileName(file)), true);

                var result = host.Run(UsageDataOn, "/dap");

                Assert.True(result.ExitCode == 0, result.Output);
                var custom = ReadEvents(host).Where(e => e["name"] == "MIGRATE.CUSTOMIZATION").ToList();
                Assert.Equal(OlderReleaseNames(host), custom.Select(e => e["MIGRATE.ACAD_VERSION"]).OrderBy(name => name));
                foreach (var release in custom)
                    foreach (string flag in ChangedFlags)
                        Assert.True(release[flag] == "False", release["MIGRATE.ACAD_VERSION"] + " " + flag);
            }
        }

        [Fact]
        public void NoEventIsSentWhenSuppressed()
        {
            using (var host = new HostFixture())
            {
                var result = host.Run("/dap");

                Assert.True(result.ExitCode == 0, result.Output);
                Assert.False(File.Exists(Path.Combine(host.Home, "adp-events.log")));
            }
        }

        /// <summary>The names of the installed releases but the newer one (one install folder each).</summary>
        static IEnumerable<string> OlderReleaseNames(HostFixture host)
        {
            return Directory.GetDirectories(Path.Combine(host.Root, "Program Files")).Select(Path.GetFileName)
                .Where(name => name != host.Newer.ProductName).OrderBy(name => name);
        }

        /// <summary>The recorded events: each line's name=value fields (event name under "name").</summary>
        static List<Dictionary<string, string>> ReadEvents(HostFixture host)
        {
            string log = Path.Combine(host.Home, "adp-events.log");
            Assert.True(File.Exists(log), "no usage-data event was recorded");
            return File.ReadAllLines(log)
                .Select(line => line.Split('\t').Skip(1)
                    .Select(field => field.Split(new[] { '=' }, 2))
                    .ToDictionary(pair => pair[0], pair => pair[1]))
                .ToList();
        }
    }
}
