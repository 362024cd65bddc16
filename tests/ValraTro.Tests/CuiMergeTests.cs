/*
 * Runs the migrator end to end with /inplace through a HostFixture that holds an older and a newer
 * release, then reads the merged files back as XML. It also drives the migrators directly on small
 * hand-written sections in scratch folders. The lookup helpers find elements by their UID
 * attribute with Single, so a missing or repeated UID makes the test fail rather than pass
 * quietly.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.ValraTro;
using Xunit;

namespace ValraTro.Tests
{
    /// <summary>The in-place merge of customization files (/inplace) and the merge rules it rests on.</summary>
    public class CuiMergeTests
    {
        /// <summary>
        /// The main customization file lies under the release's roaming folder, in Support.
        /// </summary>
        static string MainCuix(HostInstall.Release release) => Path.Combine(release.RoamingDir, "Support", "acad.cuix");

        // The ids of the children of the element with the id.
        static string[] Children(XDocument doc, string id) =>
            doc.Descendants().Single(e => (string)e.Attribute("UID") == id).Elements().Select(e => (string)e.Attribute("UID")).ToArray();

        /// <summary>
        /// Gives null when the element has no such attribute, since casting a missing XAttribute to
        /// string yields null.
        /// </summary>
        static string Attr(XDocument doc, string id, string name) =>
            (string)doc.Descendants().Single(e => (string)e.Attribute("UID") == id).Attribute(name);

        /// <summary>
        /// Runs the merge twice, once with an explicit /target copy and once without /target. The
        /// second run writes into the newer release's main file, and both results are checked
        /// alike.
        /// </summary>
        [Fact]
        public void InplaceMergeBringsUserChangesAndKeepsTheNewerFile()
        {
            using (var host = new HostFixture())
            {
                string copy = Path.Combine(host.Dir, "copy.cuix");
                File.Copy(MainCuix(host.Newer), copy);
                // The run's output is the failure message, so a non-zero exit shows what the
                // migrator logged.
                var explicitTarget = host.Run("/inplace", "/source", MainCuix(host.Older), "/target", copy, "/consolelog");
                Assert.True(explicitTarget.ExitCode == 0, explicitTarget.Output);
                var mainTarget = host.Run("/inplace", "/source", MainCuix(host.Older), "/consolelog");
                Assert.Contains("was merged into", mainTarget.Output);

                foreach (string merged in new[] { copy, MainCuix(host.Newer) })
                {
                    var doc = XDocument.Load(merged);
                    // The user's macro, pop menu and toolbar button arrive.
                    Assert.Equal("MM_USER_HATCHX", Attr(doc, "PMI_USER_HATCHX", "MacroID"));
                    // The user's button is added after the two shipped ones, not in place of them.
                    Assert.Equal(new[] { "TBB_LINE", "TBB_CIRCLE", "TBB_USER_HATCHX" }, Children(doc, "TB_DRAW"));
                    // What the newer release shipped new stays, unmodified items keep its version.
                    Assert.Equal(new[] { "TBB_ZOOM" }, Children(doc, "TB_VIEW"));
                    Assert.Equal(new[] { "TBB_COPY", "TBB_MOVE" }, Children(doc, "TB_MODIFY"));
                    Assert.Equal("Open...", Attr(doc, "PMI_OPEN", "Name"));
                }
            }
        }

        [Fact]
        public void InplaceMergeOfAMissingSourceLeavesTheTargetAlone()
        {
            using (var host = new HostFixture())
            {
                // The target's bytes are kept so the file can be compared byte for byte after the
                // run.
                byte[] before = File.ReadAllBytes(MainCuix(host.Newer));
                host.Run("/inplace", "/source", Path.Combine(host.Dir, "none.cuix"));
                // The merge stops before the log is closed, so the entry is read from the file.
                string log = File.ReadAllText(Path.Combine(host.Newer.RoamingDir, "Migration", "Migration.xml"));
                Assert.Contains("none.cuix was not found", log);
                Assert.Equal(before, File.ReadAllBytes(MainCuix(host.Newer)));
            }
        }

        [Fact]
        public void InplaceMergeOfAMenuAndAToolbarThatReferToThemselves()
        {
            using (var host = new HostFixture())
            {
                // Their update revision marks them as the user's; the target does not hold them.
                const string user = "Revision='24.0.0.1'";
                // Both files are scratch copies in the fixture folder, so the newer release's main
                // file is not changed.
                string source = Path.Combine(host.Dir, "self.cuix"), target = Path.Combine(host.Dir, "target.cuix");
                File.WriteAllText(source, "<CustomizationSection><MenuGroup Name='USER'>"
                    + "<PopMenus><PopMenu UID='PM_SELF' Alias='SELF' " + user + "><PopMenuRef UID='PMR_SELF' MenuReference='SELF' " + user + "/></PopMenu></PopMenus>"
                    + "<Toolbars><Toolbar UID='TB_SELF' Alias='TBSELF' " + user + "><ToolbarFlyout UID='FO_SELF' ToolbarReference='USER.TBSELF' " + user + "/></Toolbar></Toolbars>"
                    + "</MenuGroup></CustomizationSection>");
                File.Copy(MainCuix(host.Newer), target);

                // The source holds a pop menu whose reference names its own alias and a toolbar
                // whose flyout names that same toolbar. The merge must still report success and
                // leave each with its single child.
                var run = host.Run("/inplace", "/source", source, "/target", target, "/consolelog");
                Assert.Contains("was merged into", run.Output);
                var doc = XDocument.Load(target);
                Assert.Equal(new[] { "PMR_SELF" }, Children(doc, "PM_SELF"));
                Assert.Equal(new[] { "FO_SELF" }, Children(doc, "TB_SELF"));
            }
        }

        /// <summary>The generic migrator with the older release (R24.0) as the source release; logs in <c>logDir</c>.</summary>
        class FromOlderReleaseMigrator : GenericUIElementMigrator
        {
            public FromOlderReleaseMigrator(CustomizationSection source, CustomizationSection target, string logDir)
                : base(source, target, new MigrationLogger(logDir))
            {
            }

            /// <summary>
            /// A target item counts as changed in-house only when its ModifiedRevision is above
            /// (ReleaseVersion)240, the source release named above.
            /// </summary>
            protected override bool IsInHouseSWDModified(CustomizationElement targetItem) => targetItem.ModifiedRevision > (ReleaseVersion)240;
        }

        /// <summary>
        /// Wraps the given XML in a menu group named G, writes it under the given name and loads
        /// it. The file stays on disk so Save can write back to it.
        /// </summary>
        static CustomizationSection Section(string dir, string name, string menuGroup)
        {
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, "<CustomizationSection><MenuGroup Name='G'>" + menuGroup + "</MenuGroup></CustomizationSection>");
            return new CustomizationSection(file);
        }

        /// <summary>
        /// Gives the ElementID of each element in collection order, so order-sensitive asserts can
        /// compare arrays.
        /// </summary>
        static string[] Ids(CustomizationCollection items) => items.Cast<CustomizationElement>().Select(e => e.ElementID).ToArray();

        /// <summary>
        /// A GUID makes the folder unique per test; each test deletes it in its finally block.
        /// </summary>
        static string ScratchDir() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cui-rule-" + System.Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void UserModifiedContainerIsReplacedAndNewerTargetItemsKeepTheirPlace()
        {
            string dir = ScratchDir();
            try
            {
                // A and B carry an older revision and are unmodified on both sides.
                const string a = "<ToolbarButton UID='A' Revision='23.0.0.0'/>", b = "<ToolbarButton UID='B' Revision='23.0.0.0'/>";
                var source = Section(dir, "s.cuix", "<Toolbars><Toolbar UID='TB' Name='Mine' Revision='24.0.1.1' UserModified='true'>"
                    + a + "<ToolbarButton UID='U' Revision='24.0.1.1' UserModified='true'/>" + b + "</Toolbar></Toolbars>");
                var target = Section(dir, "t.cuix", "<Toolbars><Toolbar UID='TB' Name='Shipped' Revision='25.0.0.0'>"
                    + a + "<ToolbarButton UID='N' Revision='25.0.0.0'/>" + b + "</Toolbar></Toolbars>");

                new FromOlderReleaseMigrator(source, target, dir).Migrate(source.MenuGroup.Toolbars, target.MenuGroup.Toolbars);

                var toolbar = (Toolbar)target.getMenuObj("TB");
                // Traced: A stays first, the target's new N keeps its place after A, the user's U
                // follows it, and B closes the row, giving A, N, U, B.
                Assert.Equal(new[] { "A", "N", "U", "B" }, Ids(toolbar.ContainerCollection));
                // Save writes to t.cuix, which is reloaded to show the container now carries the
                // user's name "Mine".
                target.Save();
                Assert.Equal("Mine", Attr(XDocument.Load(Path.Combine(dir, "t.cuix")), "TB", "Name"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ModifiedRowOfAPanelWithoutBreakGoesIntoTheTargetRowAtItsPlace()
        {
            string dir = ScratchDir();
            try
            {
                // The rows' ids differ, so the row is matched by its place in the panel.
                var source = Section(dir, "s.cuix", "<RibbonRoot><RibbonPanelSources><RibbonPanelSource UID='P'>"
                    + "<RibbonRow UID='ROW_MINE'><RibbonCommandButton UID='B_MINE' UserModified='true'/></RibbonRow></RibbonPanelSource></RibbonPanelSources></RibbonRoot>");
                var target = Section(dir, "t.cuix", "<RibbonRoot><RibbonPanelSources><RibbonPanelSource UID='P'>"
                    + "<RibbonRow UID='ROW_SHIPPED'><RibbonCommandButton UID='B_SHIPPED'/></RibbonRow></RibbonPanelSource></RibbonPanelSources></RibbonRoot>");

                // Only the panel has a matching UID, because the two rows have different ids.
                new RibbonMigrator(source, target, new MigrationLogger(dir)).Migrate();

                var panel = target.MenuGroup.RibbonRoot.RibbonPanelSources[0];
                // The target keeps its own row id, and the user's modified button is placed inside
                // that row.
                Assert.Equal(new[] { "ROW_SHIPPED" }, Ids(panel.Items));
                Assert.Contains("B_MINE", Ids(((RibbonRow)panel.Items[0]).Items));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CopiedPanelWhoseIdIsTakenIsRemappedInTabsAndWorkspaces()
        {
            string dir = ScratchDir();
            try
            {
                // Marks every source element as the user's and as modified, so each one is carried
                // across.
                const string user = "Revision='24.0.1.1' UserModified='true'";
                var source = Section(dir, "s.cuix",
                    "<RibbonRoot><RibbonPanelSources><RibbonPanelSource UID='P_MINE' " + user + "><RibbonRow UID='R_MINE' " + user + "/></RibbonPanelSource></RibbonPanelSources>"
                    + "<RibbonTabSources><RibbonTabSource UID='T_HOME' " + user + "><RibbonPanelSourceReference UID='REF_MINE' PanelId='P_MINE' " + user + "/></RibbonTabSource></RibbonTabSources></RibbonRoot>"
                    + "<Workspaces><Workspace UID='WS' " + user + "><WSRibbonRoot><WSRibbonTabSourceReference TabId='T_HOME'>"
                    + "<WSRibbonPanelSourceReference PanelId='P_MINE'/></WSRibbonTabSourceReference></WSRibbonRoot></Workspace></Workspaces>");
                // In the target the panel's id is already held by another element.
                var target = Section(dir, "t.cuix", "<Toolbars><Toolbar UID='P_MINE'/></Toolbars>"
                    + "<RibbonRoot><RibbonTabSources><RibbonTabSource UID='T_HOME'/></RibbonTabSources></RibbonRoot>"
                    + "<Workspaces><Workspace UID='WS'/></Workspaces>");
                // A single logger is shared by both migrators.
                var logger = new MigrationLogger(dir);

                var ribbon = new RibbonMigrator(source, target, logger);
                // The ribbon goes first and the workspaces are copied next. The loop then rewrites
                // the ribbon references of the workspaces now in the target, so it has to run
                // last.
                ribbon.Migrate();
                new GenericUIElementMigrator(source, target, logger).Migrate(source.MenuGroup.Workspaces, target.MenuGroup.Workspaces);
                foreach (Workspace workspace in target.MenuGroup.Workspaces)
                    ribbon.UpdateWorkspaceRibbonRefIDs(workspace.WSRibbonRoot);

                // The tab and the workspace reference the id the copied panel has in the target.
                string panelId = Ids(target.MenuGroup.RibbonRoot.RibbonPanelSources).Single();
                // A toolbar already holds P_MINE in the target, so the copied panel has to receive
                // a different id.
                Assert.NotEqual("P_MINE", panelId);
                Assert.Equal(panelId, ((RibbonPanelSourceReference)target.MenuGroup.RibbonRoot.RibbonTabSources[0].Items[0]).PanelId);
                // Single also checks that the workspace ends up with exactly one tab and that tab
                // with exactly one panel reference.
                var tab = ((Workspace)target.getMenuObj("WS")).WSRibbonRoot.WorkspaceTabs.Cast<WSRibbonTabSourceReference>().Single();
                Assert.Equal(panelId, tab.Panels.Cast<WSRibbonPanelSourceReference>().Single().PanelId);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
