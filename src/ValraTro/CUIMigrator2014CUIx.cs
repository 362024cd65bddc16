using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Customization;
using System.Collections.Specialized;
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro
{
    #region Popmenu and Toolbar specific migrator
    /// <summary>
    /// Tracks sub-items pulled in by deep-cloning a parent, so they are not cloned a second time
    /// when the collection loop reaches them.
    /// </summary>
    internal abstract class AbstractPopMenuToolbarMigrator : GenericUIElementMigrator
    {
        // contains element IDs of the subitems (popmenu rectangular item references or toolbar flyout references) that are deep cloned
        // this is needed when a these items are added to a TopLevelContainerItem 
        // to avoid their deep cloning when the container is cloned as well
        protected StringCollection ClonedSubItemList
        {
            get;
            private set;
        }

        public AbstractPopMenuToolbarMigrator(CustomizationSection sourceCUIx, CustomizationSection targetCUIx, IFileLog logger)
            : base(sourceCUIx, targetCUIx, logger)
        {
            ClonedSubItemList = new StringCollection();
        }

        protected override bool ValidateSourceItem(CustomizationElement sourceItem)
        {
            if (!base.ValidateSourceItem(sourceItem))
                return false;

            // Items without an ID cannot be located in the target, so they are skipped.
            if (String.IsNullOrEmpty(sourceItem.ElementID))
                return false;

            // Already cloned as part of a parent container; cloning again would duplicate it.
            return !ClonedSubItemList.Contains(sourceItem.ElementID);
        }

        protected override CustomizationElement DeepCopySourceItem(CustomizationElement sourceItem, CustomizationElement insertBefore, ICollectionAdaptor targetContainer)
        {
            CustomizationElement clonedElement = base.DeepCopySourceItem(sourceItem, insertBefore, targetContainer);
            if (clonedElement == null)
                return null;

            // Runs after cloning so that the references followed are those of the clone in its new
            // section.
            GatherClonedSubItemsRecursively(clonedElement);
            return clonedElement;
        }

        protected abstract void GatherClonedSubItemsRecursively(CustomizationElement element);
    }

    internal class PopMenuMigrator : AbstractPopMenuToolbarMigrator
    {
        public PopMenuMigrator(CustomizationSection sourceCUIx, CustomizationSection targetCUIx, IFileLog logger) 
            : base(sourceCUIx, targetCUIx, logger)
        {
        }

        protected override void GatherClonedSubItemsRecursively(CustomizationElement element)
        {
            CustomizationCollection container = element.AsContainer();
            if (container == null)
                return;

            // Only PopMenuRef entries lead to nested menus; other entry types are not followed.
            foreach (PopMenuItemBase popMenuItem in container)
            {
                PopMenuRef popMenuRef = popMenuItem as PopMenuRef;
                if (popMenuRef != null)
                {
                    PopMenu popMenu = element.CustomizationSection.getPopMenu(popMenuRef.MenuReference);
                    if (popMenu != null && !String.IsNullOrEmpty(popMenu.ElementID) && !ClonedSubItemList.Contains(popMenu.ElementID))
                    {
                        ClonedSubItemList.Add(popMenu.ElementID);
                        // Descends into each referenced menu to collect nested submenus. A menu
                        // already listed is not entered again, so menus that reference each other
                        // end the descent.
                        GatherClonedSubItemsRecursively(popMenu);
                    }
                }
            }
        }

        protected override bool IsUserModified(CustomizationElement sourceItem)
        {
            // in case of calling this migrator to create delta CUI 
            // check if the element is really modified by user - the UpdateVersion of the revision is grater than 0
            // this is used when the user have created the CUI by modifying the Acad profile.
            // If the acad profile is preserved, then we will create "fake" delta CUI during the upgrade
            if (ForUpdate)
            {
                // In update mode only a positive UpdateVersion counts as a user change; a null
                // revision counts as unmodified.
                return sourceItem.Revision != null && sourceItem.Revision.UpdateVersion > 0;
            }

            return base.IsUserModified(sourceItem);
        }
    }

    internal class ToolbarMigrator : AbstractPopMenuToolbarMigrator
    {
        public ToolbarMigrator(CustomizationSection sourceCUIx, CustomizationSection targetCUIx, IFileLog logger)
            : base(sourceCUIx, targetCUIx, logger)
        {
        }

        protected override void GatherClonedSubItemsRecursively(CustomizationElement element)
        {
            CustomizationCollection container = element.AsContainer();
            if (container == null)
                return;

            foreach (ToolbarItemBase toolBarItem in container)
            {
                ToolbarFlyout flyoutReference = toolBarItem as ToolbarFlyout;
                if (flyoutReference != null)
                {
                    // Flyouts reference their toolbar by alias, so the toolbar is found by alias
                    // within the element's own menu group.
                    Toolbar targetToolbar = element.CustomizationSection.MenuGroup.Toolbars.FindToolbarWithAlias(flyoutReference.UnqualifiedAlias);
                    if (targetToolbar != null && !String.IsNullOrEmpty(targetToolbar.ElementID) && !ClonedSubItemList.Contains(targetToolbar.ElementID))
                    {
                        ClonedSubItemList.Add(targetToolbar.ElementID);
                        GatherClonedSubItemsRecursively(targetToolbar);
                    }
                }
            }
        }

        protected override bool IsUserModified(CustomizationElement sourceItem)
        {
            // in case of calling this migrator to create delta CUI 
            // check if the element is really modified by user - the UpdateVersion of the revision is grater than 0
            // this is used when the user have created the CUI by modifying the Acad profile.
            // If the acad profile is preserved, then we will create "fake" delta CUI during the upgrade
            if (ForUpdate)
            {
                // In update mode only a positive UpdateVersion counts as a user change; a null
                // revision counts as unmodified.
                return sourceItem.Revision != null && sourceItem.Revision.UpdateVersion > 0;
            }

            return base.IsUserModified(sourceItem);
        }
    }
    #endregion

    #region helper class
    /// <summary>
    /// This helper class is used to preserve the ribbon items of a container.
    /// </summary>
    class RibbonContainerBackuper : List<RibbonItem>
    {
        /// <summary>
        /// Backs up the items of the container.
        /// </summary>
        /// <param name="container">source container</param>
        public void BackupContainerItems(CustomizationCollection container)
        {
            // Every item in the container must be a RibbonItem, or the cast in the foreach throws.
            foreach (RibbonItem item in container)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Restores the items in the container.
        /// </summary>
        /// <param name="container"></param>
        public void RestoreContainerItems( CustomizationCollection container)
        {
            foreach (RibbonItem item in this)
            {
                // Restored items are appended to the end, after anything already in the container,
                // in their backed-up order.
                container.Add(item);
            }
        }
    }
    #endregion
}
