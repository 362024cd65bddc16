// Stands in for the host's legacy menu (.mnu/.mns) parser: reads the menu group, pop menus and
// toolbars of the legacy menu text and writes them as a customization file of the
// customization stand-in. Other legacy sections (screen, image, tablet, help strings ...) are
// skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.MNUParser
{
    /// <summary>
    /// A legacy menu file as read.
    /// </summary>
    public class MenuFile
    {
        // "ID_Name   [label]macro"; the id is optional.
        private static readonly Regex ItemLine = new Regex(@"^\s*(?<id>[A-Za-z_][\w.]*)?\s*\[(?<label>[^\]]*)\](?<macro>.*)$");
        // "_Toolbar("Name", ..." or "_Button("Name", ..."
        private static readonly Regex Quoted = new Regex("^_(?<kind>Toolbar|Button|Flyout)\\(\"(?<name>[^\"]*)\"");

        private readonly List<Menu> m_popMenus = new List<Menu>();
        private readonly List<Menu> m_toolbars = new List<Menu>();

        /// <summary>The name of the menu group (***MENUGROUP=).</summary>
        private string MenuGroupName { get; set; }

        /// <summary>True when the file holds no pop menu and no toolbar.</summary>
        public bool IsEmpty
        {
            get { return m_popMenus.Count == 0 && m_toolbars.Count == 0; }
        }

        /// <summary>Number of pop menus read.</summary>
        public int PopMenuCount
        {
            get { return m_popMenus.Count; }
        }

        /// <summary>Number of toolbars read.</summary>
        public int ToolbarCount
        {
            get { return m_toolbars.Count; }
        }

        /// <summary>
        /// Reads a legacy menu file; the parser must be initialized.
        /// </summary>
        public static MenuFile Read(string path)
        {
            if (!Parser.IsInitialized)
            {
                throw new InvalidOperationException("The menu parser is not initialized.");
            }
            var file = new MenuFile { MenuGroupName = Path.GetFileNameWithoutExtension(path).ToUpperInvariant() };
            List<Menu> section = null;
            Menu current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal))
                {
                    continue;
                }
                if (line.StartsWith("***", StringComparison.Ordinal))
                {
                    string name = line.Substring(3).Trim();
                    current = null;
                    section = null;
                    if (name.StartsWith("MENUGROUP", StringComparison.OrdinalIgnoreCase) && name.Contains("="))
                    {
                        file.MenuGroupName = name.Substring(name.IndexOf('=') + 1).Trim();
                    }
                    else if (name.StartsWith("POP", StringComparison.OrdinalIgnoreCase))
                    {
                        section = file.m_popMenus;
                        current = new Menu { Alias = name };
                        section.Add(current);
                    }
                    else if (name.Equals("TOOLBARS", StringComparison.OrdinalIgnoreCase))
                    {
                        section = file.m_toolbars;
                    }
                    continue;
                }
                if (section == null)
                {
                    continue;
                }
                if (line.StartsWith("**", StringComparison.Ordinal))
                {
                    string alias = line.Substring(2).Trim();
                    if (section == file.m_popMenus && current != null && current.Name == null)
                    {
                        current.Alias = alias;
                    }
                    else
                    {
                        current = new Menu { Alias = alias };
                        section.Add(current);
                    }
                    continue;
                }
                Match match = ItemLine.Match(line);
                if (!match.Success || current == null)
                {
                    continue;
                }
                string label = match.Groups["label"].Value;
                string id = match.Groups["id"].Value;
                Match quoted = Quoted.Match(label);
                if (quoted.Success)
                {
                    label = quoted.Groups["name"].Value;
                }
                if (current.Name == null)
                {
                    current.Name = label;
                    current.Id = id;
                }
                else if (!label.StartsWith("--", StringComparison.Ordinal))
                {
                    current.Items.Add(new MenuItem { Id = id, Label = label, Macro = match.Groups["macro"].Value.Trim() });
                }
            }
            file.m_popMenus.RemoveAll(m => m.Name == null);
            file.m_toolbars.RemoveAll(m => m.Name == null);
            return file;
        }

        /// <summary>
        /// Writes the menus as a customization file (replacing the file): one macro per item,
        /// pop menus with items and toolbars with buttons that run them.
        /// </summary>
        public void SaveAsCustomizationFile(string cuixPath)
        {
            if (File.Exists(cuixPath))
            {
                File.Delete(cuixPath);
            }
            var section = new CustomizationSection(cuixPath);
            section.MenuGroup.Name = MenuGroupName;
            int macroCount = 0;
            foreach (Menu menu in m_popMenus)
            {
                var popMenu = new PopMenu();
                AddItems(section, menu, popMenu.ContainerCollection, () => new PopMenuItem(), ref macroCount);
                Fill(popMenu, menu);
                section.MenuGroup.PopMenus.Add(popMenu);
            }
            foreach (Menu menu in m_toolbars)
            {
                var toolbar = new Toolbar();
                AddItems(section, menu, toolbar.ContainerCollection, () => new ToolbarButton(), ref macroCount);
                Fill(toolbar, menu);
                section.MenuGroup.Toolbars.Add(toolbar);
            }
            section.Save();
        }

        private static void Fill(CustomizationElement element, Menu menu)
        {
            element.ElementID = string.IsNullOrEmpty(menu.Id) ? menu.Alias : menu.Id;
            element.SetProperty("Alias", menu.Alias);
            element.SetProperty("Name", menu.Name);
        }

        private static void AddItems(CustomizationSection section, Menu menu, CustomizationCollection items, Func<CustomizationElement> newItem, ref int macroCount)
        {
            foreach (MenuItem item in menu.Items)
            {
                // An item id used by more than one menu shares one macro.
                string macroId = "MM_" + (string.IsNullOrEmpty(item.Id) ? (++macroCount).ToString() : item.Id);
                if (section.FindMenuMacro(macroId) == null)
                {
                    var macro = new MenuMacro();
                    macro.ElementID = macroId;
                    macro.SetProperty("Name", item.Label);
                    macro.SetProperty("Command", item.Macro);
                    section.MenuGroup.MenuMacros.Add(macro);
                }

                CustomizationElement element = newItem();
                element.ElementID = string.IsNullOrEmpty(item.Id) ? null : item.Id;
                element.SetProperty("Name", item.Label);
                element.SetProperty("MacroID", macroId);
                items.Add(element);
            }
        }

        /// <summary>A pop menu or toolbar as read.</summary>
        private class Menu
        {
            public string Alias;
            public string Id;
            public string Name;
            public readonly List<MenuItem> Items = new List<MenuItem>();
        }

        /// <summary>An item of a menu as read.</summary>
        private class MenuItem
        {
            public string Id;
            public string Label;
            public string Macro;
        }
    }
}
