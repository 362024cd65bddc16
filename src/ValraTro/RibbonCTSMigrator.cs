/*
 * Migrates ribbon contextual tab selectors from a source customization section into a target one.
 * The base class adds or updates items, and MigrateSingleItem copies the tab list for each matched
 * pair. A final pass deletes target selectors that no longer exist in the source, unless
 * IsInHouseSWDModified reports them.
 */
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.ValraTro
{
    public class RibbonCTSMigrator : AbstractCUIMigrator
    {
        public RibbonCTSMigrator(CustomizationSection sourceCUIx, CustomizationSection targetCUIx, Autodesk.AutoCAD.CustomMigrator.IFileLog logger)
            : base(sourceCUIx, targetCUIx, logger)
        {
        }

        public void Migrate()
        {
            LogHelper.LogMessage("Starting Ribbon CTS Migration.");

            RibbonTabSelectorCollection sourceRibbonItems = SourceCS.MenuGroup.RibbonRoot.RibbonTabSelectors;
            RibbonTabSelectorCollection targetRibbonItems = TargetCS.MenuGroup.RibbonRoot.RibbonTabSelectors;

            // First add or update items from source.
            MigrateCollection(sourceRibbonItems.ToAdaptor(), targetRibbonItems.ToAdaptor());

            // Remove matching items from target collection if deleted in source.
            // Iterate through collection backwards to make removing easier.
            for (int index = targetRibbonItems.Count - 1; index >= 0; --index)
            {
                // Walking from the end means RemoveAt only shifts items already visited. With
                // three items, removing index 2 and then index 1 leaves index 0 where it was.
                RibbonTabSelector targetItem = targetRibbonItems[index];

                // Check if item exists in source.
                string targetItemID = targetItem.ElementID;
                if (PreserveTargetElementID)
                {
                    // When target IDs are preserved, the target ID is mapped back to its old ID so
                    // it can be matched against the source IDs.
                    targetItemID = GetMappingOldElementID(targetItem.ElementID);
                }
                if (!IsInHouseSWDModified(targetItem) && !SourceItemExists(targetItemID))
                {
                    LogHelper.LogMessage("The source Item[{0}] was not found in source, and must have been deleted by the user. Removing {0} from target.",
                                       targetItem.ElementID);
                    targetRibbonItems.RemoveAt(index);
                }
            }
        }

        protected override void MigrateSingleItem(CustomizationElement sourceItem, CustomizationElement targetItem)
        {
            RibbonTabSelector sourceCTS = sourceItem as RibbonTabSelector;
            RibbonTabSelector targetCTS = targetItem as RibbonTabSelector;
            LogHelper.LogMessage("Copy property \"RibbonTabSelector.Tabs\" value from source CTS[{0}] to target CTS[{1}].", sourceCTS.ElementID, targetCTS.ElementID);
            // The target's whole tab list is replaced with the source's; both items are expected
            // to be RibbonTabSelector instances.
            targetCTS.RibbonSelectorTabs = sourceCTS.RibbonSelectorTabs;
        }
    }
}
