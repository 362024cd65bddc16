/*
 * Migrates the ribbon part of a customization section. It runs the panel, tab and contextual tab
 * selector migrators in turn, then rewrites ID references that point at items whose IDs changed.
 * The panel and tab migrators share one ID map with this class, which only reads it; as the log
 * messages put it, keys are source IDs and values are the matching target IDs.
 * UpdateWorkspaceRibbonRefIDs applies the same remapping to a workspace's ribbon tabs and panels,
 * and it sees map entries only after Migrate has run.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.ValraTro
{
    public class RibbonMigrator : AbstractCUIMigrator
    {
        protected RibbonPanelMigrator PanelMigrator { get; set; }
        protected RibbonTabMigrator TabMigrator { get; set; }
        protected RibbonCTSMigrator CTSMigrator { get; set; }

        /// <summary>
        /// Created empty here and handed to the panel and tab migrators; any entries in it come
        /// from them.
        /// </summary>
        private Dictionary<string, string> UIDMap { get; set; }

        public RibbonMigrator(CustomizationSection sourceCS, 
            CustomizationSection targetCS, 
            Autodesk.AutoCAD.CustomMigrator.IFileLog logger)
            : base(sourceCS, targetCS, logger)
        {
            UIDMap = new Dictionary<string, string>();

            PanelMigrator = new RibbonPanelMigrator(sourceCS, targetCS, UIDMap, logger);
            TabMigrator = new RibbonTabMigrator(sourceCS, targetCS, UIDMap, logger);
            CTSMigrator = new RibbonCTSMigrator(sourceCS, targetCS, logger);
        }

        public void Migrate()
        {
            try
            {
                LogHelper.LogStartSection(Autodesk.AutoCAD.CustomMigrator.LogSection.Ribbon);

                // Order matters: references are rewritten only after panels and tabs have recorded
                // their ID changes. The log section is closed in the finally block even when a
                // step throws.
                PanelMigrator.Migrate();

                TabMigrator.Migrate();

                CTSMigrator.Migrate();

                UpdateRibbonRefIDs();
            }
            finally
            {
                LogHelper.LogEndSection();
            }
        }

        /// <summary>
        /// Rewrites references inside the target: first the panel references in each tab source,
        /// then the tab IDs listed by each tab selector. IDs not in the map are left untouched.
        /// </summary>
        private void UpdateRibbonRefIDs()
        {
            // Update TabSources references to panels if UIDs changed.
            foreach (RibbonTabSource targetTabSource in TargetCS.MenuGroup.RibbonRoot.RibbonTabSources)
            {
                foreach (RibbonPanelSourceReference refPanel in targetTabSource.Items)
                {
                    if (UIDMap.ContainsKey(refPanel.PanelId))
                    {
                        LogHelper.LogMessage("The source panel[{0}] matches target panel[{1}], so the panel reference is updated.",
                                             refPanel.PanelId, UIDMap[refPanel.PanelId]);
                        refPanel.PanelId = UIDMap[refPanel.PanelId];
                    }
                }
            }

            // Update Tabs in RibbonTabSelector
            foreach (RibbonTabSelector targetTabSelector in TargetCS.MenuGroup.RibbonRoot.RibbonTabSelectors)
            {
                // Matching IDs are collected first so the selector's tab list is not changed while
                // it is being enumerated. For example, with tabs A and B and a map entry from B to
                // X, B is removed and X appended, leaving A and X.
                StringCollection sourceTabSourceReferences = new StringCollection();

                foreach (string ctsTab in targetTabSelector.Tabs)
                {
                    if (UIDMap.ContainsKey(ctsTab))
                    {
                        sourceTabSourceReferences.Add(ctsTab);
                    }
                }

                foreach (string tabSourceRef in sourceTabSourceReferences)
                {
                    targetTabSelector.Remove(tabSourceRef);
                    targetTabSelector.Append(UIDMap[tabSourceRef]);
                    LogHelper.LogMessage("The source tab[{0}] matches target tab[{1}], so the tab reference was updated.",
                                                    tabSourceRef, UIDMap[tabSourceRef]);
                }
            }

        }

        public void UpdateWorkspaceRibbonRefIDs(WSRibbonRoot wSRibbonRoot)
        {
            // A null root or a null tab list leaves nothing to update.
            if (wSRibbonRoot == null || wSRibbonRoot.WorkspaceTabs == null)
                return;

            // When target IDs are preserved, every tab and panel ID goes through the base class
            // mapping; otherwise only IDs found in the local map are replaced.
            if (PreserveTargetElementID)
            {
                foreach (WSRibbonTabSourceReference refTab in wSRibbonRoot.WorkspaceTabs)
                {
                    refTab.TabId = GetMappingNewElementID(refTab.TabId);

                    foreach (WSRibbonPanelSourceReference refPanel in refTab.Panels)
                    {
                        refPanel.PanelId = GetMappingNewElementID(refPanel.PanelId);
                    }
                }
            }
            else
            {
                foreach (WSRibbonTabSourceReference refTab in wSRibbonRoot.WorkspaceTabs)
                {
                    if (UIDMap.ContainsKey(refTab.TabId))
                    {
                        LogHelper.LogMessage("The source tab[{0}] matches target tab[{1}], so the tab reference is updated.",
                                             refTab.TabId, UIDMap[refTab.TabId]);
                        refTab.TabId = UIDMap[refTab.TabId];
                    }

                    foreach (WSRibbonPanelSourceReference refPanel in refTab.Panels)
                    {
                        if (UIDMap.ContainsKey(refPanel.PanelId))
                        {
                            LogHelper.LogMessage("The source panel[{0}] matches target panel[{1}], so the panel reference is updated.",
                                                 refPanel.PanelId, UIDMap[refPanel.PanelId]);
                            refPanel.PanelId = UIDMap[refPanel.PanelId];
                        }
                    }
                }
            }
        }
    }
   
}
