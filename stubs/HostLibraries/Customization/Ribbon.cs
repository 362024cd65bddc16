// Stands in for the host's customization-file library: ribbon panels, rows, tabs, tab selectors,
// workspaces and the ribbon references of workspaces.
using System.Collections;
using System.Collections.Specialized;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// An element of the ribbon.
    /// </summary>
    public abstract class RibbonItem : CustomizationElement
    {
        /// <summary>
        /// Copies the item, with its children, for the target parent's section (ids the section
        /// uses are replaced by generated ones); the copy is held by no collection yet.
        /// References to macros and panels keep the ids they have (the program passes
        /// keepReferences true only).
        /// </summary>
        public RibbonItem MigrateClone(CustomizationElement targetParent, bool keepReferences)
        {
            return (RibbonItem)CopyInto(targetParent.CustomizationSection);
        }
    }

    /// <summary>
    /// A ribbon element that holds other ribbon items.
    /// </summary>
    public abstract class RibbonContainer : RibbonItem, ICustomizationContainer
    {
        private readonly RibbonItemCollection m_items;

        internal RibbonContainer()
        {
            m_items = new RibbonItemCollection(this);
        }

        /// <summary>The items held.</summary>
        public RibbonItemCollection Items
        {
            get { return m_items; }
        }

        /// <summary>The same elements as Items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { return m_items; }
        }
    }

    /// <summary>
    /// A ribbon panel: rows, sub-panels and a panel break.
    /// </summary>
    public class RibbonPanelSource : RibbonContainer
    {
        internal RibbonPanelSource()
        {
        }
    }

    /// <summary>
    /// A row of a panel.
    /// </summary>
    public class RibbonRow : RibbonContainer
    {
        internal RibbonRow()
        {
        }

        /// <summary>Makes an empty row with a generated id for the parent panel's section.</summary>
        public RibbonRow(RibbonItem parent)
        {
            m_section = parent.CustomizationSection;
            m_section.UIDTable.GenerateId(this, "RibbonRow");
        }
    }

    /// <summary>
    /// A sub-panel: rows inside a row.
    /// </summary>
    public class RibbonRowPanel : RibbonContainer
    {
        internal RibbonRowPanel()
        {
        }
    }

    /// <summary>
    /// A split button holding other buttons.
    /// </summary>
    public class RibbonSplitButton : RibbonContainer
    {
        internal RibbonSplitButton()
        {
        }
    }

    /// <summary>
    /// A fold panel holding other items.
    /// </summary>
    public class RibbonFoldPanel : RibbonContainer
    {
        internal RibbonFoldPanel()
        {
        }
    }

    /// <summary>
    /// The break between the always shown and the slide-out part of a panel.
    /// </summary>
    public class RibbonPanelBreak : RibbonItem
    {
    }

    /// <summary>
    /// A ribbon button that runs a macro.
    /// </summary>
    public class RibbonCommandButton : RibbonItem, IReference
    {
        /// <summary>Id of the macro run.</summary>
        public string MacroID
        {
            get { return GetProperty("MacroID"); }
        }
    }

    /// <summary>
    /// A ribbon tab: references to the panels it shows.
    /// </summary>
    public class RibbonTabSource : RibbonContainer
    {
        internal RibbonTabSource()
        {
        }
    }

    /// <summary>
    /// A reference from a tab to a panel.
    /// </summary>
    public class RibbonPanelSourceReference : RibbonItem
    {
        /// <summary>Id of the panel.</summary>
        public string PanelId
        {
            get { return GetProperty("PanelId"); }
            set { SetProperty("PanelId", value); }
        }
    }

    /// <summary>
    /// A contextual tab selector: the tabs shown for one context.
    /// </summary>
    public class RibbonTabSelector : RibbonItem
    {
        private StringCollection m_tabs = new StringCollection();

        /// <summary>The ids of the tabs shown; setting copies the given list.</summary>
        public StringCollection RibbonSelectorTabs
        {
            get { return m_tabs; }
            set
            {
                StringCollection tabs = new StringCollection();
                foreach (string tab in value)
                {
                    tabs.Add(tab);
                }
                m_tabs = tabs;
            }
        }

        /// <summary>Enumerates the ids of the tabs shown.</summary>
        public IEnumerable Tabs
        {
            get { return m_tabs; }
        }

        /// <summary>Adds a tab id at the end.</summary>
        public void Append(string tabId)
        {
            m_tabs.Add(tabId);
        }

        /// <summary>Removes a tab id.</summary>
        public void Remove(string tabId)
        {
            m_tabs.Remove(tabId);
        }

        internal override void WriteContent(XElement x)
        {
            foreach (string tab in m_tabs)
            {
                x.Add(new XElement("Tab", tab));
            }
        }

        internal override void ReadContent(XElement x)
        {
            m_tabs = new StringCollection();
            foreach (XElement tab in x.Elements("Tab"))
            {
                m_tabs.Add(tab.Value);
            }
        }
    }

    /// <summary>
    /// A workspace: the arrangement of the user interface, here its ribbon part.
    /// </summary>
    public class Workspace : CustomizationElement, ICustomizationContainer
    {
        private readonly CustomizationCollection m_items;

        internal Workspace()
        {
            m_items = new CustomizationCollection(this);
        }

        /// <summary>The parts of the workspace.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { return m_items; }
        }

        /// <summary>The ribbon part, or null when the workspace has none.</summary>
        public WSRibbonRoot WSRibbonRoot
        {
            get
            {
                foreach (CustomizationElement element in m_items)
                {
                    if (element is WSRibbonRoot)
                    {
                        return (WSRibbonRoot)element;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// The ribbon part of a workspace: the tabs it shows.
    /// </summary>
    public class WSRibbonRoot : CustomizationElement, ICustomizationContainer
    {
        private readonly CustomizationCollection m_items;

        internal WSRibbonRoot()
        {
            m_items = new CustomizationCollection(this);
        }

        /// <summary>The tab references.</summary>
        public IEnumerable WorkspaceTabs
        {
            get { return m_items; }
        }

        /// <summary>The same elements as WorkspaceTabs.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { return m_items; }
        }
    }

    /// <summary>
    /// A reference from a workspace to a tab.
    /// </summary>
    public class WSRibbonTabSourceReference : CustomizationElement, ICustomizationContainer
    {
        private readonly CustomizationCollection m_items;

        internal WSRibbonTabSourceReference()
        {
            m_items = new CustomizationCollection(this);
        }

        /// <summary>Id of the tab.</summary>
        public string TabId
        {
            get { return GetProperty("TabId"); }
            set { SetProperty("TabId", value); }
        }

        /// <summary>The panel references of the tab in this workspace.</summary>
        public IEnumerable Panels
        {
            get { return m_items; }
        }

        /// <summary>The same elements as Panels.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { return m_items; }
        }
    }

    /// <summary>
    /// A reference from a workspace tab to a panel.
    /// </summary>
    public class WSRibbonPanelSourceReference : CustomizationElement
    {
        /// <summary>Id of the panel.</summary>
        public string PanelId
        {
            get { return GetProperty("PanelId"); }
            set { SetProperty("PanelId", value); }
        }
    }
}
