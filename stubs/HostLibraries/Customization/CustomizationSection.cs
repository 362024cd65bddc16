// Stands in for the host's customization-file library: a customization (.cuix) file loaded as a
// section, its menu group, ribbon root and id table. The file is the stand-in's own plain XML
// (root element CustomizationSection, one MenuGroup); real host .cuix packages are not read.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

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

        private readonly string m_fileName;
        private readonly StringCollection m_partialCuiFiles = new StringCollection();

        /// <summary>The services of the hosting program, shared by every section.</summary>
        public static CustomizationHostServicesBase HostServices { get; set; }

        /// <summary>
        /// Loads the customization file; a file that does not exist yet gives an empty section
        /// whose menu group is named after the file.
        /// </summary>
        public CustomizationSection(string fileName)
        {
            m_fileName = fileName;
            UIDTable = new UIDTable(this);
            MenuGroup = new MenuGroup(this);
            if (!File.Exists(fileName))
            {
                MenuGroup.Name = Path.GetFileNameWithoutExtension(fileName);
                return;
            }
            XElement root;
            try
            {
                root = XDocument.Load(fileName).Root;
            }
            catch (XmlException e)
            {
                throw new InvalidDataException("Not a customization file of this library: " + fileName, e);
            }
            XElement group = root.Element("MenuGroup");
            if (root.Name.LocalName != "CustomizationSection" || group == null)
            {
                throw new InvalidDataException("Not a customization file of this library: " + fileName);
            }
            MenuGroup.Name = (string)group.Attribute("Name");
            foreach (XElement file in group.Elements("PartialCuiFiles").Elements("File"))
            {
                m_partialCuiFiles.Add(file.Value);
            }
            foreach (KeyValuePair<string, CustomizationCollection> part in MenuGroup.Parts())
            {
                XElement parent = part.Key.StartsWith("Ribbon", StringComparison.Ordinal) ? group.Element("RibbonRoot") : group;
                foreach (XElement x in parent?.Element(part.Key)?.Elements() ?? new XElement[0])
                {
                    part.Value.Attach(part.Value.Count, CustomizationElement.FromXml(x, this));
                }
            }
        }

        /// <summary>The menu group of the file.</summary>
        public MenuGroup MenuGroup { get; private set; }

        /// <summary>Paths of the partial customization files the file loads.</summary>
        public StringCollection PartialCuiFiles
        {
            get { return m_partialCuiFiles; }
        }

        /// <summary>The table of element ids in use.</summary>
        public UIDTable UIDTable { get; private set; }

        /// <summary>The macro with the id (ignoring case), or null.</summary>
        public MenuMacro FindMenuMacro(string macroId)
        {
            int index = MenuGroup.MenuMacros.IndexOf(macroId);
            return index < 0 ? null : MenuGroup.MenuMacros[index] as MenuMacro;
        }

        /// <summary>Writes the section back to its file.</summary>
        public void Save()
        {
            XElement group = new XElement("MenuGroup", new XAttribute("Name", MenuGroup.Name ?? ""));
            XElement partials = new XElement("PartialCuiFiles");
            foreach (string file in m_partialCuiFiles)
            {
                partials.Add(new XElement("File", file));
            }
            group.Add(partials);
            XElement ribbon = new XElement("RibbonRoot");
            foreach (KeyValuePair<string, CustomizationCollection> part in MenuGroup.Parts())
            {
                XElement x = new XElement(part.Key);
                foreach (CustomizationElement element in part.Value)
                {
                    x.Add(element.ToXml(true));
                }
                if (part.Key.StartsWith("Ribbon", StringComparison.Ordinal))
                {
                    if (ribbon.Parent == null)
                    {
                        group.Add(ribbon);
                    }
                    ribbon.Add(x);
                }
                else
                {
                    group.Add(x);
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_fileName)));
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(m_fileName, settings))
            {
                new XDocument(new XElement("CustomizationSection", group)).Save(writer);
            }
        }

        /// <summary>The element with the id (ignoring case), or null.</summary>
        public object getMenuObj(string elementId)
        {
            return UIDTable.Find(elementId, null);
        }

        /// <summary>The pop menu with the alias or id (ignoring case), or null.</summary>
        public PopMenu getPopMenu(string reference)
        {
            foreach (PopMenu menu in MenuGroup.PopMenus)
            {
                if (string.Equals(menu.ElementID, reference, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(menu.Alias, reference, StringComparison.OrdinalIgnoreCase))
                {
                    return menu;
                }
            }
            return null;
        }

        /// <summary>Every element the section holds, depth first.</summary>
        internal IEnumerable<CustomizationElement> AllElements()
        {
            foreach (KeyValuePair<string, CustomizationCollection> part in MenuGroup.Parts())
            {
                foreach (CustomizationElement element in Walk(part.Value))
                {
                    yield return element;
                }
            }
        }

        /// <summary>The elements of the collection and of their containers, depth first.</summary>
        private static IEnumerable<CustomizationElement> Walk(CustomizationCollection collection)
        {
            foreach (CustomizationElement element in collection)
            {
                yield return element;
                ICustomizationContainer container = element as ICustomizationContainer;
                if (container != null)
                {
                    foreach (CustomizationElement child in Walk(container.ContainerCollection))
                    {
                        yield return child;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The named group of macros, menus, toolbars, ribbon items and workspaces of a customization file.
    /// </summary>
    public class MenuGroup : ElementBase
    {
        private readonly CustomizationSection m_section;

        internal MenuGroup(CustomizationSection section)
        {
            m_section = section;
            MenuMacros = new MenuGroupItemsCollection(this);
            PopMenus = new MenuGroupItemsCollection(this);
            Toolbars = new ToolbarCollection(this);
            Workspaces = new MenuGroupItemsCollection(this);
            RibbonRoot = new RibbonRoot(section);
        }

        internal override CustomizationSection Section
        {
            get { return m_section; }
        }

        /// <summary>The name of the group.</summary>
        public string Name { get; set; }

        /// <summary>The command macros.</summary>
        public MenuGroupItemsCollection MenuMacros { get; private set; }

        /// <summary>The pop menus.</summary>
        public MenuGroupItemsCollection PopMenus { get; private set; }

        /// <summary>The ribbon elements.</summary>
        public RibbonRoot RibbonRoot { get; private set; }

        /// <summary>The toolbars.</summary>
        public ToolbarCollection Toolbars { get; private set; }

        /// <summary>The workspaces.</summary>
        public MenuGroupItemsCollection Workspaces { get; private set; }

        /// <summary>The collections of the group with the names they have in the file.</summary>
        internal IEnumerable<KeyValuePair<string, CustomizationCollection>> Parts()
        {
            yield return new KeyValuePair<string, CustomizationCollection>("MenuMacros", MenuMacros);
            yield return new KeyValuePair<string, CustomizationCollection>("PopMenus", PopMenus);
            yield return new KeyValuePair<string, CustomizationCollection>("Toolbars", Toolbars);
            yield return new KeyValuePair<string, CustomizationCollection>("RibbonPanelSources", RibbonRoot.RibbonPanelSources);
            yield return new KeyValuePair<string, CustomizationCollection>("RibbonTabSources", RibbonRoot.RibbonTabSources);
            yield return new KeyValuePair<string, CustomizationCollection>("RibbonTabSelectors", RibbonRoot.RibbonTabSelectors);
            yield return new KeyValuePair<string, CustomizationCollection>("Workspaces", Workspaces);
        }
    }

    /// <summary>
    /// The ribbon panels, tabs and contextual tab selectors of a menu group.
    /// </summary>
    public class RibbonRoot : ElementBase
    {
        private readonly CustomizationSection m_section;

        internal RibbonRoot(CustomizationSection section)
        {
            m_section = section;
            RibbonPanelSources = new RibbonPanelSourceCollection(this);
            RibbonTabSelectors = new RibbonTabSelectorCollection(this);
            RibbonTabSources = new RibbonTabSourceCollection(this);
        }

        internal override CustomizationSection Section
        {
            get { return m_section; }
        }

        /// <summary>The panels.</summary>
        public RibbonPanelSourceCollection RibbonPanelSources { get; private set; }

        /// <summary>The contextual tab selectors.</summary>
        public RibbonTabSelectorCollection RibbonTabSelectors { get; private set; }

        /// <summary>The tabs.</summary>
        public RibbonTabSourceCollection RibbonTabSources { get; private set; }
    }

    /// <summary>Raised with the element and the id the table generated for it.</summary>
    public delegate void NewUIDGeneratedHandler(object item, string id);

    /// <summary>
    /// The element ids in use in a section: the ids of the elements the section holds.
    /// </summary>
    public class UIDTable
    {
        private readonly CustomizationSection m_section;

        internal UIDTable(CustomizationSection section)
        {
            m_section = section;
        }

        /// <summary>Raised for every id the table generates.</summary>
        public event NewUIDGeneratedHandler OnNewUIDGenerated;

        /// <summary>The held element with the id (ignoring case) other than except, or null.</summary>
        internal CustomizationElement Find(string id, CustomizationElement except)
        {
            if (id == null)
            {
                return null;
            }
            foreach (CustomizationElement element in m_section.AllElements())
            {
                if (element != except && string.Equals(element.ElementID, id, StringComparison.OrdinalIgnoreCase))
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>True when another held element has the id.</summary>
        internal bool IsInUse(string id, CustomizationElement except)
        {
            return Find(id, except) != null;
        }

        /// <summary>
        /// Gives the element a free id made from the base ("base_1", "base_2" ...) and raises
        /// OnNewUIDGenerated for it.
        /// </summary>
        internal void GenerateId(CustomizationElement element, string baseId)
        {
            string id;
            int n = 0;
            do
            {
                n++;
                id = baseId + "_" + n;
            }
            while (IsInUse(id, element));
            element.SetIdDirect(id);
            OnNewUIDGenerated?.Invoke(element, id);
        }
    }

    /// <summary>
    /// A command macro that menu items and buttons run.
    /// </summary>
    public class MenuMacro : CustomizationElement
    {
    }
}
