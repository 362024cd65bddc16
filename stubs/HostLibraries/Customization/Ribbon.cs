// Stands in for the host's customization-file library: ribbon panels, rows, tabs, tab selectors
// and the ribbon references of workspaces.
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// An element of the ribbon.
    /// </summary>
    public abstract class RibbonItem : CustomizationElement
    {
        /// <summary>
        /// Copies the item, with its children, for the target parent; with keepReferences true,
        /// references to other elements keep the ids they have.
        /// </summary>
        public RibbonItem MigrateClone(CustomizationElement targetParent, bool keepReferences)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A ribbon panel: rows, sub-panels and a panel break.
    /// </summary>
    public class RibbonPanelSource : RibbonItem, ICustomizationContainer
    {
        /// <summary>The rows and breaks of the panel.</summary>
        public RibbonItemCollection Items
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The same elements as Items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// A row of a panel.
    /// </summary>
    public class RibbonRow : RibbonItem, ICustomizationContainer
    {
        /// <summary>Makes an empty row for the parent panel.</summary>
        public RibbonRow(RibbonItem parent)
        {
            throw new NotImplementedException();
        }

        /// <summary>The items of the row.</summary>
        public RibbonItemCollection Items
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The same elements as Items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// A sub-panel: rows inside a row.
    /// </summary>
    public class RibbonRowPanel : RibbonItem, ICustomizationContainer
    {
        /// <summary>The rows of the sub-panel.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// A split button holding other buttons.
    /// </summary>
    public class RibbonSplitButton : RibbonItem, ICustomizationContainer
    {
        /// <summary>The buttons.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// A fold panel holding other items.
    /// </summary>
    public class RibbonFoldPanel : RibbonItem, ICustomizationContainer
    {
        /// <summary>The items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// The break between the always shown and the slide-out part of a panel.
    /// </summary>
    public class RibbonPanelBreak : RibbonItem
    {
    }

    /// <summary>
    /// A ribbon tab: references to the panels it shows.
    /// </summary>
    public class RibbonTabSource : RibbonItem, ICustomizationContainer
    {
        /// <summary>The panel references.</summary>
        public RibbonItemCollection Items
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The same elements as Items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// A reference from a tab to a panel.
    /// </summary>
    public class RibbonPanelSourceReference : RibbonItem
    {
        /// <summary>Id of the panel.</summary>
        public string PanelId { get; set; }
    }

    /// <summary>
    /// A contextual tab selector: the tabs shown for one context.
    /// </summary>
    public class RibbonTabSelector : RibbonItem
    {
        /// <summary>The ids of the tabs shown.</summary>
        public StringCollection RibbonSelectorTabs
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>Enumerates the ids of the tabs shown.</summary>
        public IEnumerable Tabs
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Adds a tab id at the end.</summary>
        public void Append(string tabId)
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes a tab id.</summary>
        public void Remove(string tabId)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The ribbon part of a workspace: the tabs it shows.
    /// </summary>
    public class WSRibbonRoot : CustomizationElement
    {
        /// <summary>The tab references; null when the workspace has none.</summary>
        public IEnumerable WorkspaceTabs
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// A reference from a workspace to a tab.
    /// </summary>
    public class WSRibbonTabSourceReference : CustomizationElement
    {
        /// <summary>Id of the tab.</summary>
        public string TabId { get; set; }

        /// <summary>The panel references of the tab in this workspace.</summary>
        public IEnumerable Panels
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// A reference from a workspace tab to a panel.
    /// </summary>
    public class WSRibbonPanelSourceReference : CustomizationElement
    {
        /// <summary>Id of the panel.</summary>
        public string PanelId { get; set; }
    }
}
