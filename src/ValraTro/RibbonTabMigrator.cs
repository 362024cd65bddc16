namespace Autodesk.AutoCAD.ValraTro;

using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.CustomMigrator;

/// <summary>
/// Class that will deal with workspace sources objects.
/// </summary>
public class RibbonTabMigrator : AbstractCUIMigrator
{
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="sourceCUIx"></param>
    /// <param name="targetCUIx"></param>
    /// <param name="uidMap"></param>
    /// <param name="logger"></param>
    public RibbonTabMigrator(CustomizationSection sourceCUIx, CustomizationSection targetCUIx, Dictionary<string, string> uidMap, IFileLog logger) :
        base(sourceCUIx, targetCUIx, logger) => this.UIDMap = uidMap;

    /// <summary>
    /// Entry point for the migration.
    /// </summary>
    public void Migrate()
    {
        LogHelper.LogMessage("Starting Ribbon Tab Root Migration.");

        var sourceTabs = SourceCS.MenuGroup.RibbonRoot.RibbonTabSources.ToAdaptor();
        var targetTabs = TargetCS.MenuGroup.RibbonRoot.RibbonTabSources.ToAdaptor();

        this.MigrateCollection(sourceTabs, targetTabs);
    }

    /// <summary>
    /// Gets or sets the UIDMap.
    /// </summary>
    private Dictionary<string, string> UIDMap { get; set; }

    /// <summary>
    /// A tab counts as modified if the predicate holds for the tab itself or for any of its panel
    /// references.
    /// </summary>
    protected virtual bool IsTabModified(RibbonTabSource tab, Predicate<CustomizationElement> predicate)
    {
        if (predicate(tab))
        {
            return true;
        }

        foreach (RibbonPanelSourceReference panelRef in tab.Items)
        {
            if (IsPanelRefModified(panelRef, predicate))
            {
                return true;
            }
        }

        return false;
    }

    protected virtual bool IsPanelRefModified(RibbonPanelSourceReference panelRef, Predicate<CustomizationElement> predicate)
    {
        return predicate(panelRef);
    }

    private bool IsTabOrPanelRefModified(CustomizationElement item, Predicate<CustomizationElement> predicate)
    {
        var tab = item as RibbonTabSource;
        if (tab is not null)
            return IsTabModified(tab, predicate);

        var panelRef = item as RibbonPanelSourceReference;
        // Elements that are neither a tab nor a panel reference never count as modified under
        // these overrides.
        return panelRef is not null && IsPanelRefModified(panelRef, predicate);
    }

    protected override bool IsInHouseSWDModified(CustomizationElement item)
    {
        return IsTabOrPanelRefModified(item, base.IsInHouseSWDModified);
    }

    protected override bool IsUserModified(CustomizationElement item)
    {
        return IsTabOrPanelRefModified(item, base.IsUserModified);
    }

    /// <summary>
    /// Performs a migration that deep copies the source item instead of finding an item and merging.
    /// Overriden to massage the contextual tab panels.
    /// </summary>
    protected override CustomizationElement DeepCopySourceItem(CustomizationElement sourceItem, CustomizationElement insertBefore, ICollectionAdaptor targetContainer)
    {
        // HACK HACK HACK, we don't know why, but manipulating a contextual tab CLONES the panels in the
        // ribbontabsource.panelsourcereferences, so we'll delete these ones, and only perform the clone
        // on the ribbontabsource.ContainerCollection part
        var tab = sourceItem as RibbonTabSource;

        // Children are detached before the base copy so they are not cloned. Afterwards the source
        // tab gets them back and the new tab gets copies of them for the target.
        RibbonContainerBackuper backuper = new RibbonContainerBackuper();
        backuper.BackupContainerItems(tab.ContainerCollection);
        tab.ContainerCollection.Clear();

        var newTab = base.DeepCopySourceItem(sourceItem, insertBefore, targetContainer) as RibbonTabSource;

        // The new tab's ID is mapped from the source ID and marked as generated, so that ID
        // lookups elsewhere ignore it as a vendor match. Add throws on a duplicate source ID.
        this.UIDMap.Add(sourceItem.ElementID, newTab.ElementID);
        this.GeneratedNewUIDs.Add(newTab.ElementID);

        // restore
        backuper.RestoreContainerItems(tab.ContainerCollection);
        foreach (RibbonItem item in backuper)
        {
            newTab.ContainerCollection.Add(item.MigrateClone(newTab, true));
        }
        return newTab;
    }
}
