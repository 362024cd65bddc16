// Stands in for the host's customization-file library: a customization (.cuix) file loaded as a
// section, its menu group, ribbon root and id table.
using System;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// Services the program hosting the library provides to it; the program derives its own.
    /// </summary>
    public abstract class CustomizationHostServicesBase
    {
    }

    /// <summary>
    /// One customization file and the elements it holds.
    /// </summary>
    public class CustomizationSection
    {
        /// <summary>Extension of customization files.</summary>
        public const string EXTENSION_OPC = ".cuix";

        /// <summary>The services of the hosting program, shared by every section.</summary>
        public static CustomizationHostServicesBase HostServices { get; set; }

        /// <summary>Loads the customization file.</summary>
        public CustomizationSection(string fileName)
        {
            throw new NotImplementedException();
        }

        /// <summary>The menu group of the file.</summary>
        public MenuGroup MenuGroup
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Paths of the partial customization files the file loads.</summary>
        public StringCollection PartialCuiFiles
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The table of element ids in use.</summary>
        public UIDTable UIDTable
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The macro with the id, or null.</summary>
        public MenuMacro FindMenuMacro(string macroId)
        {
            throw new NotImplementedException();
        }

        /// <summary>Writes the section back to its file.</summary>
        public void Save()
        {
            throw new NotImplementedException();
        }

        /// <summary>The element with the id, or null.</summary>
        public object getMenuObj(string elementId)
        {
            throw new NotImplementedException();
        }

        /// <summary>The pop menu with the alias or id, or null.</summary>
        public PopMenu getPopMenu(string reference)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The named group of menus, toolbars and ribbon items of a customization file.
    /// </summary>
    public class MenuGroup
    {
        /// <summary>The ribbon elements.</summary>
        public RibbonRoot RibbonRoot
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The toolbars.</summary>
        public ToolbarCollection Toolbars
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// The ribbon panels, tabs and contextual tab selectors of a menu group.
    /// </summary>
    public class RibbonRoot
    {
        /// <summary>The panels.</summary>
        public RibbonPanelSourceCollection RibbonPanelSources
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The contextual tab selectors.</summary>
        public RibbonTabSelectorCollection RibbonTabSelectors
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The tabs.</summary>
        public RibbonTabSourceCollection RibbonTabSources
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>Raised with the element and the id the table generated for it.</summary>
    public delegate void NewUIDGeneratedHandler(object item, string id);

    /// <summary>
    /// The element ids in use in a section.
    /// </summary>
    public class UIDTable
    {
        /// <summary>Raised for every id the table generates.</summary>
#pragma warning disable CS0067 // raised by the id generation, which the loading of files brings
        public event NewUIDGeneratedHandler OnNewUIDGenerated;
#pragma warning restore CS0067
    }

    /// <summary>
    /// A command macro that menu items and buttons run.
    /// </summary>
    public class MenuMacro : CustomizationElement
    {
    }
}
