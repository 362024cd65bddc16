namespace Autodesk.AutoCAD.ValraTro;

using System.Collections.Generic;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.CustomMigrator;

/// <summary>
/// Class that will deal with customization sources objects.
/// </summary>
public class RibbonPanelMigrator : AbstractCUIMigrator
{
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="sourceCUIx"></param>
    /// <param name="targetCUIx"></param>
    /// <param name="uidMap"></param>
    /// <param name="logger"></param>
    public RibbonPanelMigrator(CustomizationSection sourceCUIx, CustomizationSection targetCUIx, Dictionary<string, string> uidMap, IFileLog logger) :
        base(sourceCUIx, targetCUIx, logger) => UIDMap = uidMap;

    /// <summary>
    /// Entry point for the migration.
    /// </summary>
    public void Migrate()
    {
        // Only panel sources are migrated here; tabs are handled separately, so panels must be in
        // place in the target before tab references can find them.
        this.MigratePanelRoot(SourceCS.MenuGroup.RibbonRoot.RibbonPanelSources, TargetCS.MenuGroup.RibbonRoot.RibbonPanelSources);
    }

    /// <summary>
    /// Creates a dispatch table on items:
    /// </summary>
    /// <param name="sourceitem"></param>
    /// <param name="targetitem"></param>
    private void Dispatch(ElementBase sourceitem, ElementBase targetitem)
    {
        // Items of differing types are left untouched, because the type-specific migration below
        // would cast one of them to the wrong kind.
        if (!sourceitem.IsSameTypeAs(targetitem))
        {
            return;
        }

        // Sub-panels share the panel path because they hold rows the same way a panel does.
        if (sourceitem.IsPanel() || sourceitem.IsSubPanel())
        {
            this.MigratePanel(sourceitem.AsRibbonItem(), targetitem.AsRibbonItem());
        }
        else if (sourceitem.IsSplitButton())
        {
            this.MigrateSplitButton(sourceitem.AsSplitButton(), targetitem.AsSplitButton());
        }
        else if (sourceitem.IsFoldPanel())
        {
            this.MigrateFoldPanel(sourceitem.AsFoldPanel(), targetitem.AsFoldPanel());
        }
        else
        {
            // Anything that is not a container falls back to a single-item migration.
            this.MigrateSingleItem(sourceitem.AsRibbonItem(), targetitem.AsRibbonItem());
        }
    }

    /// <summary>
    /// Gets or sets the UIDMaps.
    /// </summary>
    protected Dictionary<string, string> UIDMap { get; set; }

    /// <summary>
    /// Migrates the panels under root (i.e. both HomeTab and ContextualTab panels).
    /// </summary>
    /// <param name="sourcePanelRoot">Source root collection.</param>
    /// <param name="targetPanelRoot">Target root collection.</param>
    private void MigratePanelRoot(RibbonPanelSourceCollection sourcePanelRoot, RibbonPanelSourceCollection targetPanelRoot)
    {
        LogHelper.LogMessage("Starting Ribbon Panel Root Migration.");

        foreach (RibbonPanelSource sourcePanel in sourcePanelRoot)
        {
            LogHelper.LogMessage("Processing source Panel[{0}].", sourcePanel.ElementID);

            //if the source panel is not modified by user, we will skip it.
            //Because if user doesn't modify the panel, then it will be the same as default, so we don't need to migrate.
            if (!sourcePanel.DeepCheckModifications())
            {
                LogHelper.LogMessage("Panel[{0}] was skipped because it wasn't modified by the user.", sourcePanel.ElementID);
                continue;
            }

            // Panels are matched by element ID without regard to case, through
            // FindItemInTargetContainer.
            RibbonPanelSource targetPanel = this.FindItemInTargetContainer(sourcePanel, targetPanelRoot) as RibbonPanelSource;
            if (targetPanel != null)
            {
                LogHelper.LogMessage("Target panel[{0}] was found, migrating panel.", targetPanel.ElementID);

                //migrate the panel
                this.MigratePanel(sourcePanel, targetPanel);
            }
            else
            {
                LogHelper.LogMessage("Target panel is missing, deep copy source panel[{0}] to target.", sourcePanel.ElementID);

                //deep copy the panel
                CustomizationElement deepCopyItem = this.DeepCopySourceItem(sourcePanel, null, targetPanelRoot.ToAdaptor());

                // The source-to-target ID mapping is recorded only when the copy succeeded.
                // Dictionary.Add throws if the same source ID is already mapped.
                if (MigUtil.Verify(deepCopyItem != null))
                {
                    this.UIDMap.Add(sourcePanel.ElementID, deepCopyItem.ElementID);
                }
            }
        }

        // Purge runs after every source panel has been handled, so that panels copied in just
        // above are found as existing in the source and kept.
        this.Purge(targetPanelRoot);
    }

    /// <summary>
    /// Migrates a panel.
    /// </summary>
    /// <param name="sourcePanel">Source panel.</param>
    /// <param name="targetPanel">Target panel.</param>
    private void MigratePanel(RibbonItem sourcePanel, RibbonItem targetPanel)
    {
        // The panel's own properties are replaced first, and its child rows are kept. Row ordering
        // and row matching then work against the target's real rows.
        this.ReplaceProperties(sourcePanel, targetPanel);

        // Target rows are reordered to follow the source order before any matching by index,
        // because index matching assumes both panels list rows in the same sequence.
        SortRows(sourcePanel.AsRibbonItemCollection(), targetPanel.AsRibbonItemCollection());

        // The strategy is decided once per panel from all of its rows. A single unmatched row
        // switches the whole panel to matching by index.
        var rowMatchingStrategy = DecideRowMatchingStrategy(sourcePanel, targetPanel);
        RibbonRowIndex rowIndex = new RibbonRowIndex();

        foreach (RibbonItem item in sourcePanel.AsContainer())
        {
            LogHelper.LogMessage("Processing source Row[{0}] in Panel[{1}].", item.ElementID, sourcePanel.ElementID);

            // A panel break starts a new count below the break, so index 0 then refers to the
            // first row after the break.
            if (item.IsPanelBreak())
            {
                rowIndex.IsAbovePanelBreak = false;
                rowIndex.ResetIndex();
                LogHelper.LogMessage("Skiping Panel Break[{0}].", item.ElementID);

                continue;
            }

            // Index starts at -1, so the first row counted gets index 0. The count also advances
            // for unmodified rows that are skipped, which keeps positions aligned with the target.
            rowIndex.Index++;

            //Skip non-modified rows
            if (!item.DeepCheckModifications())
            {
                LogHelper.LogMessage("Source Row[{0}] skipped because it is not modified by user.", item.ElementID);

                continue;
            }

            RibbonRow targetRow = DetermineTargetRow(item, targetPanel, rowIndex, rowMatchingStrategy);
            MigrateRow(item.AsRow(), targetRow);
        }

        //Remove empty rows
        CustomizationCollection container = targetPanel.AsContainer();

        // The loop runs in reverse so that RemoveAt does not shift the items still to be checked.
        // Rows emptied by migration or purge are dropped, and non-row items are never removed
        // here.
        for (int i = container.Count - 1; i >= 0; i--)
        {
            var row = container[i].AsRibbonItem();
            if (row.IsRow() && row.AsRow().Items.Count <= 0)
            {
                LogHelper.LogMessage("Empty row found with ID={0}; removed by migrator.", row.ElementID);
                container.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Row_ID_Match is used only when every source row, panel breaks included, has a same-ID item
    /// in the target. Otherwise rows are matched by position.
    /// </summary>
    enum RowMatchingStrategy { Row_ID_Match, Row_Index_Match }

    /// <summary>
    /// This rebuilds the target so that matched rows and the panel break follow source order.
    /// Unmatched target items are restored after them by the backuper.
    /// </summary>
    private void SortRows(RibbonItemCollection sourcePanel, RibbonItemCollection targetPanel)
    {
        //backup target items
        RibbonContainerBackuper backuper = new RibbonContainerBackuper();
        backuper.BackupContainerItems(targetPanel);

        //clear target panel
        targetPanel.Clear();

        for (int i = 0; i < sourcePanel.Count; ++i)
        {
            var sourceItem = sourcePanel[i];
            for (int j = 0; j < backuper.Count; ++j)
            {
                bool isMatch = false;
                if (sourceItem.IsRow())
                {
                    var id = backuper[j].ElementID;
                    // When target IDs are preserved, the target ID is mapped back to its old
                    // source ID before comparing; otherwise the IDs are compared directly.
                    if (this.PreserveTargetElementID)
                    {
                        id = GetMappingOldElementID(backuper[j].ElementID);
                    }
                    // This comparison is ordinal and case-sensitive, unlike the case-insensitive
                    // lookup in FindItemInTargetContainer.
                    isMatch = id == sourceItem.ElementID;
                }
                else if (sourceItem is RibbonPanelBreak) // panel break
                {
                    // Any panel break matches, since breaks are positional. The first remaining
                    // break in the backup is taken.
                    isMatch = backuper[j] is RibbonPanelBreak;
                }

                // get the target item, insert to target panel and remove from backuper
                if (isMatch)
                {
                    targetPanel.Add(backuper[j]);
                    // The matched item is removed from the backup so that a later source item
                    // cannot claim it again and the restore below does not add it twice.
                    backuper.RemoveAt(j);
                    break;
                }
            }
        }

        // Target items with no match in the source are appended after the ordered ones, so
        // vendor-only rows are kept.
        backuper.RestoreContainerItems(targetPanel);
    }

    /// <summary>
    /// Check the difference between source and target panel, return the suitable strategy for matching rows in order to do following item migration.
    /// </summary>
    /// <param name="sourcePanel"></param>
    /// <param name="targetPanel"></param>
    /// <returns></returns>
    private RowMatchingStrategy DecideRowMatchingStrategy(RibbonItem sourcePanel, RibbonItem targetPanel)
    {
        // Every child, panel breaks included, must be found by ID, otherwise matching by index is
        // used.
        foreach (RibbonItem sourceRow in sourcePanel.AsContainer())
        {
            RibbonItem targetRow = this.FindItemInTargetContainer(sourceRow, targetPanel.AsContainer());

            if (targetRow == null)
            {
                return RowMatchingStrategy.Row_Index_Match;
            }
        }

        return RowMatchingStrategy.Row_ID_Match;
    }

    /// <summary>
    /// Replace target container (Panel/Row) with source container, but keep the original child items.
    /// </summary>
    /// <param name="sourceContainer"></param>
    /// <param name="targetContainer"></param>
    private void ReplaceProperties(RibbonItem sourceContainer, RibbonItem targetContainer)
    {
        //Set target container's properties the same as source container's properties unless user modifies it previously.
        if (sourceContainer.UserModified())
        {
            //Backup target container's children items and restore them, so that target container won't be changed its children
            RibbonContainerBackuper backuper = new RibbonContainerBackuper();
            // Replace would overwrite the children as well, so they are backed up and restored to
            // keep the target's structure. Children are migrated one by one later on.
            backuper.BackupContainerItems(targetContainer.AsContainer());

            targetContainer.PreserveTargetElementID = PreserveTargetElementID;
            targetContainer.Replace(sourceContainer);

            backuper.RestoreContainerItems(targetContainer.AsContainer());

            LogHelper.LogMessage("Properties copied from source container[{0}] to target container[{1}].", sourceContainer.ElementID, targetContainer.ElementID);
        }
    }

    //following migration will try to get target row first, levels:
    /*
        1. match ID when matching strategy is row id match
        2. match row order
        3. if no any target suits, then create a new row and add it to target container
    */
    private RibbonRow DetermineTargetRow(RibbonItem sourceRow, RibbonItem targetPanel, RibbonRowIndex index, RowMatchingStrategy strategy)
    {
        // The lookup order is: by ID when the strategy allows it, then by position within the same
        // side of the panel break, and only then a new empty row.
        RibbonRow targetRow = null;

        // if match by ID method
        if (strategy == RowMatchingStrategy.Row_ID_Match)
        {
            targetRow = this.FindItemInTargetContainer(sourceRow, targetPanel.AsContainer()) as RibbonRow;

            if (targetRow != null)
            {
                LogHelper.LogMessage("Target row[{0}] was found by ID match.", targetRow.ElementID);

                return targetRow;
            }
        }

        //match by row order
        targetRow = GetRowByIndex(targetPanel, index);

        if (targetRow != null)
        {
            LogHelper.LogMessage("Target row[{0}] was found by Index match.", targetRow.ElementID);

            return targetRow;
        }

        //create new row and add into target container
        targetRow = new RibbonRow(targetPanel);

        //if target container can't find the correspondent row, we will add the source row to target container directly.
        if (index.IsAbovePanelBreak)
        {
            // Above the break, the new row goes at the source row's position. Below the break, or
            // when there is no break, it is appended at the end.
            targetPanel.AsRibbonItemCollection().Insert(index.Index, targetRow);
        }
        else
        {
            targetPanel.AsRibbonItemCollection().Add(targetRow);
        }

        LogHelper.LogMessage("A new row[{0}] was created and it will be used as the target row.", targetRow.ElementID);

        return targetRow;
    }

    /*
     Migrate the row item with items, only add non-existence (by ID) target items
      1. if target item doesn't exist, clone it and add into target column
      2. if target item exists, and its placed into target column, do nothing
      3. if target item exists, but its not placed into target column, move it into target column with ssame order as source
    */
    private void MigrateRow(RibbonRow sourceRow, RibbonRow targetRow)
    { 
        LogHelper.LogMessage("Migrating source Row[{0}] to target Row[{1}].", sourceRow.ElementID, targetRow.ElementID);

        this.ReplaceProperties(sourceRow, targetRow);

        // We also need Move source items and target items to the right order still
        // Dev note: using the index from source row because the row content could be modified by user if preferences, then the index in target won't be able to locate the expected item.
        for (int i = 0; i < sourceRow.Items.Count; ++i)
        {
            var sourceItem = sourceRow.Items[i];

            bool sourceItemModified = sourceItem.DeepCheckModifications();

            LogHelper.LogMessage("Processing source Item[{0}] in source Row[{1}].", sourceItem.ElementID, sourceRow.ElementID);

            // The search runs over the whole target by ID, not only this row, so an item the
            // vendor moved to another row is still found and can be moved here.
            var targetItem = this.FindItemInTarget(sourceItem.ElementID) as RibbonItem;

            if (targetItem != null && !targetItem.IsSameTypeAs(sourceItem))
            {
                LogHelper.LogMessage("The source Item[{0}] and targetItem[{1}] don't have the same type: {2}, {3}.The target item is not the one we expected. Set it to null.",
                    sourceItem.ElementID,
                    targetItem.ElementID,
                    sourceItem.GetType().Name,
                    targetItem.GetType().Name
                );

                targetItem = null;
            }

            // This case that target item has same element ID with source item, happened when source panel is newly added by user, but some predefined elements (such as AM_BACKGROUND) reuse same element ID,
            // we should treat this case as target item is not found.
            if (targetItem != null && GeneratedNewUIDs.Contains(targetItem.ElementID))
            {
                LogHelper.LogMessage("The target Item[{0}] are generated by us, so it is not the one we expected. Set target item to null.", targetItem.ElementID);

                targetItem = null;
            }

            // find this source item's next structure-wise adjacent modified item that also has an correspondence in target structure
            CustomizationElement nearestTarget = null;

            // This finds the next source sibling that already sits in this target row. It is the
            // anchor for placing the current item before it, and it stays null when no later
            // sibling is found.
            for (var j = i + 1; j < sourceRow.Items.Count; j++)
            {
                var item = sourceRow.Items[j].AsRibbonItem();

                if (item is not null && !string.IsNullOrEmpty(item.ElementID) && !GeneratedNewUIDs.Contains(item.ElementID))
                {
                    nearestTarget = this.FindItemInTargetContainer(item, targetRow.AsContainer());
                    if (nearestTarget != null)
                    {
                        break;
                    }
                }
            }

            // Target item missing in target structure
            if (targetItem == null)
            {
                // Unmodified items missing from the target are taken as removed by the vendor and
                // are not restored.
                if (sourceItemModified)
                {
                    var childrenItems = sourceItem.AsContainer();
                    RibbonContainerBackuper backuper = new RibbonContainerBackuper();
                    if (childrenItems != null)
                    {
                        // just clone this item, no need to clone child items, backup child items firstly then clear it and restore them after cloning
                        backuper.BackupContainerItems(childrenItems);
                        // Children are removed from the source during the clone so that only the
                        // item itself is copied. The finally block puts them back even if Clone
                        // throws; otherwise the source tree would be left damaged.
                        childrenItems.Clear();
                    }

                    try
                    {
                        ContainerCloneAction action = ContainerCloneAction.ReuseContainer;
                        targetItem = targetRow.AsRibbonItemCollection().Clone(sourceItem, nearestTarget, ref action) as RibbonItem;
                        LogHelper.LogMessage("Target item[{0}] was not found; performing shallow copy of source item[{1}].", sourceItem.ElementID, sourceItem.ElementID);
                    }
                    finally
                    {
                        if (childrenItems != null)
                        {
                            backuper.RestoreContainerItems(childrenItems);
                        }
                    }
                }
                else
                {
                    LogHelper.LogMessage("Target item[{0}] was not found, and source item[{1}] was not modified by the user;it must have been removed by Autodesk. And it is not being copied to target.", sourceItem.ElementID, sourceItem.ElementID);
                }
            }
            /*
                This is used to move target item to the same position as source item in target container, and it must meet 
                following two conditions:
                1. Target item is not in target container
                2. Source container has been modified by user, so we need to perform this action
            */
            else if (!targetRow.Items.Contains(targetItem) && sourceRow.UserModified())
            {
                // The item is detached from its current parent first, so it never appears in two
                // containers.
                targetItem.Parent.AsRibbonItemCollection().Remove(targetItem);

                int insertIndex = -1;
                if (nearestTarget != null)
                {
                    insertIndex = targetRow.AsRibbonItemCollection().IndexOf(nearestTarget.ElementID);
                    // This guards against the index running past the end of the row. Inserting at
                    // Count is the same as appending.
                    if (insertIndex > targetRow.Items.Count)
                    {
                        insertIndex = targetRow.Items.Count;
                    }
                }
                if (-1 != insertIndex)
                {
                    targetRow.Items.Insert(insertIndex, targetItem);
                }
                else // Shouldn't be here, but as a fallback, add the item to the end of the container if not found
                {
                    targetRow.Items.Add(targetItem);
                }

                LogHelper.LogMessage("Target item[{0}] moved to the same location as the source item[{1}].", targetItem.ElementID, sourceItem.ElementID);
            }

            if (sourceItemModified)
            {
                // When a modified missing item is cloned, targetItem is the clone and its children
                // are migrated recursively. If the clone returned null, Dispatch receives null.
                Dispatch(sourceItem, targetItem);
            }
            else
            {
                LogHelper.LogMessage("Source Item[{0}] isn't modified by user, so skip it.", sourceItem.ElementID);
            }
        }
    }

    /// <summary>
    /// Migrates a split button.
    /// </summary>
    /// <param name="sourceSplitButton">Source split button.</param>
    /// <param name="targetSplitButton">Target split button.</param>
    private void MigrateSplitButton(RibbonSplitButton sourceSplitButton, RibbonSplitButton targetSplitButton)
    {
        this.ReplaceProperties(sourceSplitButton, targetSplitButton);
        this.MigrateContainer(sourceSplitButton, targetSplitButton);
    }

    /// <summary>
    /// Migrates a fold panel.
    /// </summary>
    /// <param name="sourceFoldPanel">Source fold panel.</param>
    /// <param name="targetFoldPanel">Target fold panel.</param>
    private void MigrateFoldPanel(RibbonFoldPanel sourceFoldPanel, RibbonFoldPanel targetFoldPanel)
    {
        this.ReplaceProperties(sourceFoldPanel, targetFoldPanel);
        this.MigrateContainer(sourceFoldPanel, targetFoldPanel);
    }

    /// <summary>
    /// Purges any element in the target collection that isn't found in the source collection regardless of their modification state.
    /// </summary>
    /// <typeparam name="T">Type of the argument. Must derive from RibbonItem</typeparam>
    /// <param name="items">Items collection to purge</param>
    private void Purge<T>(RibbonItemsCollectionBase<T> items) where T : RibbonItem
    {
        // Iterate the collection in reverse order so we can delete.
        for (int i = items.Count - 1; i >= 0; --i)
        {
            // The loop runs in reverse so that RemoveAt does not disturb the indexes still to be
            // visited.
            var item = items[i];

            // if we found the element in the target, check if we're recursive, we need to keep on purging
            if (MigUtil.Verify(item != null) && !string.IsNullOrEmpty(item.ElementID))
            {
                // Target IDs may have been rewritten, so the old source ID is recovered before
                // checking whether the source still has the item.
                var oldElementID = item.ElementID;
                if (this.PreserveTargetElementID)
                {
                    oldElementID = GetMappingOldElementID(item.ElementID);
                }

                // check if source item exists
                if (!SourceItemExists(oldElementID))
                {
                    // If we are not a panel, means that we are a row, if the panel child row is not found
                    // 2 options: it was removed by autodesk, or the user removed it. if the user removed it, then we should keep it there
                    if (!item.IsPanel())
                    {
                        // the item was not found in the source, it must have been deleted by the user.
                        // Delete the item too from the target as we won't find it anymore once we delete the source.

                        if (!item.DeepCheckModifications())
                        {
                            LogHelper.LogMessage("The {0}[{1}] was not found in source, and must have been deleted by the user. Removing {0} from target", item.GetType().Name, item.ElementID);

                            items.RemoveAt(i);
                        }
                        else if (item.IsContainer())
                        {
                            // The item was not deleted nor by autodesk , but has been deleted recursively.
                            // Just check if the content wasn't deleted recursively and just remove the tag.
                            Purge(item.AsRibbonItemCollection());
                            if (item.AsContainer().Count <= 0)
                            {
                                items.RemoveAt(i);
                            }
                        }
                    }
                }
                else
                {
                    // Items that still exist in the source are kept, but their children are purged
                    // too.
                    if (item.IsContainer())
                    {
                        Purge(item.AsRibbonItemCollection());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds an item in a target container by comparing the element IDs.
    /// </summary>
    /// <param name="sourceItem">Source item to search.</param>
    /// <param name="targetContainer">Container to search in.</param>
    /// <returns>A found item in the target container or null if the item is not found.</returns>
    private RibbonItem FindItemInTargetContainer(RibbonItem sourceItem, CustomizationCollection targetContainer) => this.FindItemInTargetContainer(sourceItem.ElementID, targetContainer);

    /// <summary>
    /// Finds an item in a target container by comparing the element IDs. Virtual for Unit Testing.
    /// </summary>
    /// <param name="sourceElementID">Source elementID to search.</param>
    /// <param name="targetContainer">Container to search in.</param>
    /// <returns>A found item in the target container or null if the item is not found.</returns>
    protected virtual RibbonItem FindItemInTargetContainer(string sourceElementID, CustomizationCollection targetContainer)
    {
        if (!MigUtil.Verify(targetContainer != null))
        {
            return null;
        }

        foreach (RibbonItem item in targetContainer)
        {
            // The comparison ignores case, so IDs differing only in case match.
            if (item.ElementID.IsEqualNoCase(sourceElementID))
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the row in the panel by index.
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="rowIndex"></param>
    /// <returns></returns>
    private static RibbonRow GetRowByIndex(RibbonItem panel, RibbonRowIndex rowIndex)
    {
        // This is a comparison by reference with the shared sentinel instance, not a comparison of
        // its values.
        if (rowIndex == RibbonRowIndex.LastRowAbovePanel)
        {
            if (panel.IsPanel())
            {
                int panelBreakIndex = GetPanelBreakIndex(panel.AsPanel());

                // If the panel has no break, panelBreakIndex is -1 and the index read here is -2.
                return panel.AsContainer()[panelBreakIndex - 1].AsRow();
            }
            else
            {
                var itemCount = panel.AsContainer().Count;

                if (0 == itemCount) { return null; }

                return panel.AsContainer()[itemCount - 1] as RibbonRow;
            }
        }

        //Migrate content according to the relative position to Break
        int beginIndex = 0;
        int endIndex = panel.AsContainer().Count;
        if (rowIndex.IsAbovePanelBreak)
        {
            // A panel without a break keeps the whole panel as the range above it.
            if (panel.IsPanel() && GetPanelBreakIndex(panel.AsPanel()) >= 0)
            {
                endIndex = GetPanelBreakIndex(panel.AsPanel());
            }
        }
        else
        {
            // Below the break the search starts just after it. If there is no break, -1 + 1 gives
            // 0, the start of the panel.
            beginIndex = GetPanelBreakIndex(panel.AsPanel()) + 1;
        }

        // Index is relative to the side of the break. For example, break at 2 and Index 1 below it
        // gives item 4. A position past the range gives null, which causes a new row to be
        // created.
        if (beginIndex + rowIndex.Index < endIndex)
        {
            return panel.AsContainer()[beginIndex + rowIndex.Index].AsRow();
        }
        else
        {
            return null;
        }
    }

    private static int GetPanelBreakIndex(RibbonPanelSource panel)
    {
        for (int i = 0; i < panel.Items.Count; ++i)
        {
            if (panel.Items[i].IsPanelBreak())
            {
                return i;
            }
        }

        // -1 means the panel has no break.
        return -1;
    }

    class RibbonRowIndex
    {
        /// <summary>
        /// This is the shared sentinel meaning the last row above the break. It is recognised only
        /// by reference.
        /// </summary>
        public static RibbonRowIndex LastRowAbovePanel { get; private set; }
        static RibbonRowIndex()
        {
            LastRowAbovePanel = new RibbonRowIndex();
            LastRowAbovePanel.Index = int.MaxValue;
            LastRowAbovePanel.IsAbovePanelBreak = true;
        }
        public bool IsAbovePanelBreak { get; set; }
        public int Index { get; set; }
        /// <summary>
        /// -1 is the value before any row has been counted on the current side of the break.
        /// </summary>
        public bool IsInvalidIndex => Index == -1;

        public RibbonRowIndex()
        {
            IsAbovePanelBreak = true;
            ResetIndex();
        }

        public void ResetIndex() => Index = -1;
    }
}
