/*
 * Runs one silent migration from the older release through an xUnit class fixture, then checks the
 * tool palette results in the files and in the newer profile's registry value. xUnit builds the
 * Migration fixture once, before any test. It runs the host and turns the ToolPalettePath value
 * into full paths, and every test then reads that shared state without changing it. Items merges a
 * catalog and the catalogs it links into one id-keyed map, so a test finds a tool item whichever
 * file holds it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using HostInstall;
using Microsoft.Win32;
using Xunit;

namespace ValraTro.Tests
{
    /// <summary>
    /// The tool palette step of the silent release migration (/s /from the older release), run
    /// once against the stand-in host, and the catalog rules it rests on, read off the catalogs
    /// it wrote.
    /// </summary>
    public class PaletteTests : IClassFixture<PaletteTests.Migration>
    {
        /// <summary>A host migrated once from the older release, shared by the tests.</summary>
        public sealed class Migration : IDisposable
        {
            /// <summary>
            /// Built before the constructor body runs, so Host.Run below acts on a ready host.
            /// </summary>
            public HostFixture Host { get; } = new HostFixture();
            public int ExitCode { get; }
            public string Output { get; }
            /// <summary>The newer profile's ToolPalettePath entries after the run, as full paths.</summary>
            public string[] PaletteFolders { get; }

            public Migration()
            {
                (ExitCode, Output) = Host.Run("/s", "/a", "/from", Host.Older.ProductName + " - English");
                // The cast with as gives null when the value is missing or not a string.
                string value = Host.ReadValue(RegistryHive.CurrentUser, Host.Newer.RegRoot + @"\" + Host.Newer.ProfileKey + @"\General", "ToolPalettePath") as string;
                // A missing value becomes an empty array, and RemoveEmptyEntries drops empty
                // segments, so "a;;b;" yields two folders.
                PaletteFolders = (value ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Full).ToArray();
            }

            public void Dispose()
            {
                // Runs once, after every test in the class has finished.
                Host.Dispose();
            }
        }

        readonly Migration m_run;

        public PaletteTests(Migration run)
        {
            m_run = run;
            // Checked in each test's constructor, so a failed migration fails every test with the
            // run's output instead of with a confusing catalog assertion.
            Assert.True(run.ExitCode == 0, run.Output);
        }

        string NewerSupport => Path.Combine(m_run.Host.Newer.RoamingDir, "Support");

        [Fact]
        public void UserPaletteArrivesInAMigratedFolderThatTheProfilePointsAt()
        {
            // SingleOrDefault throws when two folders hold the user catalog and gives null when
            // none does, so exactly one folder must hold it.
            string folder = m_run.PaletteFolders.SingleOrDefault(f => File.Exists(Path.Combine(f, HostLayout.UserCatalogFile)));

            Assert.True(folder != null, string.Join(";", m_run.PaletteFolders) + "\n" + m_run.Output);
            Assert.Equal("Migrated ToolPalette 1", Path.GetFileName(folder));
            Assert.StartsWith(m_run.Host.Newer.RoamingDir, folder);
            var items = Items(Path.Combine(folder, HostLayout.UserCatalogFile));
            Assert.Contains(HostLayout.UserPaletteId, items.Keys);
            // Items upper-cases its keys, so this lookup hits only if the id constant is upper
            // case; a missing id throws instead of failing an assertion.
            Assert.Equal("Walls", (string)items[HostLayout.UserToolId].Attribute("layer"));
            var log = XDocument.Load(Path.Combine(m_run.Host.Newer.RoamingDir, "Migration", "Migration.xml"));
            // An element's Value joins the text of all its descendants, so an ancestor of the
            // saving entry also matches.
            Assert.Contains(log.Descendants(), e => e.Value.Contains("successfully saved") && e.Value.Contains("Migrated ToolPalette 1/" + HostLayout.UserCatalogFile));
        }

        [Fact]
        public void ShippedPalettesComeFromTheUserDataCacheAndTheFormerFolderIsBackedUp()
        {
            string cache = Path.Combine(m_run.Host.Newer.InstallDir, "UserDataCache", "Support");
            foreach (string scheme in new[] { "ToolPalette", "AuthorPalette" })
            {
                string source = Path.Combine(cache, scheme);
                string shipped = Path.Combine(NewerSupport, scheme + "_Shipped");
                var files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
                Assert.NotEmpty(files);
                // Substring keeps the leading separator: for source ".../ToolPalette" and file
                // ".../ToolPalette/a/b.xml" it appends "/a/b.xml" to the _Shipped folder.
                foreach (string file in files)
                    Assert.Equal(File.ReadAllText(file), File.ReadAllText(shipped + file.Substring(source.Length)));
            }
            Assert.True(File.Exists(Path.Combine(NewerSupport, "ToolPalette_Backup", HostLayout.PaletteCatalogFile)));
            string migrated = m_run.PaletteFolders.SingleOrDefault(f => File.Exists(Path.Combine(f, HostLayout.PaletteCatalogFile)));
            // Both sides go through Full, so separator style and a trailing separator in the
            // registry value do not affect the match.
            Assert.Equal(Full(Path.Combine(NewerSupport, "ToolPalette")), migrated);
        }

        [Fact]
        public void AnItemTheUserChangedWinsOverTheShippedOneAndAnUnchangedOneKeepsTheNewerRelease()
        {
            var items = Items(Path.Combine(NewerSupport, "ToolPalette", HostLayout.PaletteCatalogFile));

            Assert.Equal("Red", (string)items[HostLayout.LineToolId].Attribute("color"));
            // The unchanged circle tool keeps the newer release's revision and its description.
            Assert.Equal("25.0.0", (string)items[HostLayout.CircleToolId].Attribute("revision"));
            Assert.NotNull(items[HostLayout.CircleToolId].Attribute("description"));
        }

        [Fact]
        public void ATargetItemMissingFromTheSourceIsPurgedOnlyWhenNobodyChangedIt()
        {
            var items = Items(Path.Combine(NewerSupport, "ToolPalette", HostLayout.PaletteCatalogFile));

            // The arc tool is absent from the target catalog, while the polygon and text tools
            // stay.
            Assert.DoesNotContain(HostLayout.ArcToolId, items.Keys);
            Assert.Contains(HostLayout.PolygonToolId, items.Keys);
            Assert.Contains(HostLayout.TextToolId, items.Keys);
        }

        /// <summary>A folder as a full path with '/' separators and no trailing one.</summary>
        static string Full(string folder)
        {
            // Backslashes are turned into '/' before GetFullPath, so a registry path with either
            // separator normalizes the same way.
            return Path.GetFullPath(folder.Replace('\\', '/')).TrimEnd('/');
        }

        /// <summary>The items of a catalog file and of the files it links, by upper-case id.</summary>
        static Dictionary<string, XElement> Items(string file)
        {
            var items = new Dictionary<string, XElement>();
            // DescendantsAndSelf includes the root, so the root and every non-Link element need an
            // id attribute; without one the null cast makes ToUpperInvariant throw.
            foreach (XElement element in XDocument.Load(file).Root.DescendantsAndSelf())
            {
                if (element.Name == "Link")
                {
                    // The url is resolved against the linking file's folder, and the linked file
                    // is read by the same recursive walk.
                    foreach (var linked in Items(Path.Combine(Path.GetDirectoryName(file), (string)element.Attribute("url"))))
                        items[linked.Key] = linked.Value;
                }
                else
                {
                    // The indexer overwrites, so a repeated id keeps the element read last.
                    items[((string)element.Attribute("id")).ToUpperInvariant()] = element;
                }
            }
            return items;
        }
    }
}
