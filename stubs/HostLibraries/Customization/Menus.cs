// Stands in for the host's customization-file library: pop menus and toolbars with their items.
using System;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// A pop menu: its items.
    /// </summary>
    public class PopMenu : CustomizationElement, ICustomizationContainer
    {
        /// <summary>The items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// An entry of a pop menu.
    /// </summary>
    public abstract class PopMenuItemBase : CustomizationElement
    {
    }

    /// <summary>
    /// A pop menu entry that opens another pop menu.
    /// </summary>
    public class PopMenuRef : PopMenuItemBase
    {
        /// <summary>Alias or id of the menu opened.</summary>
        public string MenuReference
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// A toolbar: its buttons and flyouts.
    /// </summary>
    public class Toolbar : CustomizationElement, ICustomizationContainer
    {
        /// <summary>The items.</summary>
        public CustomizationCollection ContainerCollection
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// An entry of a toolbar.
    /// </summary>
    public abstract class ToolbarItemBase : CustomizationElement
    {
    }

    /// <summary>
    /// A toolbar entry that shows another toolbar as a flyout.
    /// </summary>
    public class ToolbarFlyout : ToolbarItemBase
    {
        /// <summary>Alias of the toolbar shown, without its menu group.</summary>
        public string UnqualifiedAlias
        {
            get { throw new NotImplementedException(); }
        }
    }
}
