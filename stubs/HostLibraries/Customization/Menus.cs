// Stands in for the host's customization-file library: pop menus and toolbars with their items.
namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// A pop menu: its items.
    /// </summary>
    public class PopMenu : CustomizationElement, ICustomizationContainer
    {
        private readonly CustomizationCollection m_items;

        internal PopMenu()
        {
            m_items = new CustomizationCollection(this);
        }

        /// <summary>The alias other menus use for the menu.</summary>
        internal string Alias
        {
            get { return GetProperty("Alias"); }
        }

        /// <summary>The items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { return m_items; }
        }
    }

    /// <summary>
    /// An entry of a pop menu.
    /// </summary>
    public abstract class PopMenuItemBase : CustomizationElement
    {
    }

    /// <summary>
    /// A pop menu entry that runs a macro.
    /// </summary>
    public class PopMenuItem : PopMenuItemBase, IReference
    {
        /// <summary>Id of the macro run.</summary>
        public string MacroID
        {
            get { return GetProperty("MacroID"); }
        }
    }

    /// <summary>
    /// A pop menu entry that opens another pop menu.
    /// </summary>
    public class PopMenuRef : PopMenuItemBase
    {
        /// <summary>Alias or id of the menu opened.</summary>
        public string MenuReference
        {
            get { return GetProperty("MenuReference"); }
        }
    }

    /// <summary>
    /// A toolbar: its buttons and flyouts.
    /// </summary>
    public class Toolbar : CustomizationElement, ICustomizationContainer
    {
        private readonly CustomizationCollection m_items;

        internal Toolbar()
        {
            m_items = new CustomizationCollection(this);
        }

        /// <summary>The alias flyouts use for the toolbar.</summary>
        internal string Alias
        {
            get { return GetProperty("Alias"); }
        }

        /// <summary>The items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { return m_items; }
        }
    }

    /// <summary>
    /// An entry of a toolbar.
    /// </summary>
    public abstract class ToolbarItemBase : CustomizationElement
    {
    }

    /// <summary>
    /// A toolbar button that runs a macro.
    /// </summary>
    public class ToolbarButton : ToolbarItemBase, IReference
    {
        /// <summary>Id of the macro run.</summary>
        public string MacroID
        {
            get { return GetProperty("MacroID"); }
        }
    }

    /// <summary>
    /// A toolbar entry that shows another toolbar as a flyout.
    /// </summary>
    public class ToolbarFlyout : ToolbarItemBase
    {
        /// <summary>Alias of the toolbar shown, without its menu group ("GROUP.Alias" gives "Alias").</summary>
        public string UnqualifiedAlias
        {
            get
            {
                string alias = GetProperty("ToolbarReference") ?? "";
                return alias.Substring(alias.IndexOf('.') + 1);
            }
        }
    }
}
