// Stands in for the host's customization-file library: the ordered element collections that
// containers, menu groups and the ribbon root hold. An element lives in one collection at a
// time; an element of another section that is added is copied into this one.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// What Clone does with a container that already holds the cloned item.
    /// </summary>
    public enum ContainerCloneAction
    {
        /// <summary>A later instance with the same id replaces this one: always copy.</summary>
        NextInstanceWillOverrideItem,
        /// <summary>An element of the same id and type already held is reused instead of copied.</summary>
        ReuseContainer,
    }

    /// <summary>
    /// An ordered collection of customization elements.
    /// </summary>
    public class CustomizationCollection : IEnumerable
    {
        private readonly List<CustomizationElement> m_items = new List<CustomizationElement>();
        private readonly ElementBase m_owner;

        /// <summary>Makes an empty collection held by the owner.</summary>
        internal CustomizationCollection(ElementBase owner)
        {
            m_owner = owner;
        }

        /// <summary>Number of elements.</summary>
        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>The element at the index.</summary>
        public CustomizationElement this[int index]
        {
            get { return m_items[index]; }
        }

        /// <summary>Appends an element (a copy of it when it belongs to another section).</summary>
        public void Add(CustomizationElement element)
        {
            Insert(m_items.Count, element);
        }

        /// <summary>Removes every element.</summary>
        public void Clear()
        {
            foreach (CustomizationElement element in m_items)
            {
                Detach(element);
            }
            m_items.Clear();
        }

        /// <summary>True when the collection holds the element.</summary>
        public bool Contains(CustomizationElement element)
        {
            return m_items.Contains(element);
        }

        /// <summary>Enumerates the elements in order.</summary>
        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        /// <summary>Index of the element, or -1.</summary>
        public int IndexOf(CustomizationElement element)
        {
            return m_items.IndexOf(element);
        }

        /// <summary>Index of the element with the id (ignoring case), or -1.</summary>
        public int IndexOf(string elementId)
        {
            if (elementId == null)
            {
                return -1;
            }
            return m_items.FindIndex(e => string.Equals(e.ElementID, elementId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Inserts an element at the index: one of this section is moved here from where it is
        /// held, a new one (of no section yet) joins the section, one of another section is copied.
        /// </summary>
        public void Insert(int index, CustomizationElement element)
        {
            if (element.m_section == null && m_owner.Section != null)
            {
                element.Adopt(m_owner.Section);
            }
            else if (element.m_section != m_owner.Section)
            {
                element = element.CopyInto(m_owner.Section);
            }
            else if (element.m_collection != null)
            {
                element.m_collection.Remove(element);
            }
            Attach(Math.Min(index, m_items.Count), element);
        }

        /// <summary>Removes the element.</summary>
        public void Remove(CustomizationElement element)
        {
            if (m_items.Remove(element))
            {
                Detach(element);
            }
        }

        /// <summary>Removes the element at the index.</summary>
        public void RemoveAt(int index)
        {
            CustomizationElement element = m_items[index];
            m_items.RemoveAt(index);
            Detach(element);
        }

        /// <summary>
        /// Puts the new element (a copy of it when it belongs to another section) in the place of
        /// the old one, which is detached; does nothing when the collection does not hold the old one.
        /// </summary>
        public void Replace(CustomizationElement oldElement, CustomizationElement newElement)
        {
            int index = m_items.IndexOf(oldElement);
            if (index < 0)
            {
                return;
            }
            RemoveAt(index);
            Insert(index, newElement);
        }

        /// <summary>
        /// Copies the source element, with its children, into this collection before insertBefore
        /// (at the end when null or not held) and returns the copy.
        /// </summary>
        internal CustomizationElement CloneInto(CustomizationElement source, CustomizationElement insertBefore, ref ContainerCloneAction action)
        {
            if (action == ContainerCloneAction.ReuseContainer)
            {
                int held = IndexOf(source.ElementID);
                if (held >= 0 && m_items[held].GetType() == source.GetType())
                {
                    return m_items[held];
                }
            }
            CustomizationElement copy = source.CopyInto(m_owner.Section);
            int index = insertBefore == null ? -1 : m_items.IndexOf(insertBefore);
            Attach(index < 0 ? m_items.Count : index, copy);
            return copy;
        }

        /// <summary>Puts an element of this section, held nowhere, at the index.</summary>
        internal void Attach(int index, CustomizationElement element)
        {
            element.m_owner = m_owner;
            element.m_collection = this;
            m_items.Insert(index, element);
        }

        private static void Detach(CustomizationElement element)
        {
            element.m_owner = null;
            element.m_collection = null;
        }
    }

    /// <summary>
    /// A collection of ribbon items of one kind.
    /// </summary>
    public class RibbonItemsCollectionBase<T> : CustomizationCollection
        where T : RibbonItem
    {
        internal RibbonItemsCollectionBase(ElementBase owner) : base(owner)
        {
        }

        /// <summary>The item at the index.</summary>
        public new T this[int index]
        {
            get { return (T)base[index]; }
        }

        /// <summary>
        /// Copies the source item, with its children, into this collection before insertBefore
        /// (at the end when null) and returns the copy.
        /// </summary>
        public CustomizationElement Clone(CustomizationElement source, CustomizationElement insertBefore, ref ContainerCloneAction action)
        {
            return CloneInto(source, insertBefore, ref action);
        }
    }

    /// <summary>The items of a panel, row, split button or other ribbon container.</summary>
    public class RibbonItemCollection : RibbonItemsCollectionBase<RibbonItem>
    {
        internal RibbonItemCollection(ElementBase owner) : base(owner)
        {
        }
    }

    /// <summary>The ribbon panels of a menu group.</summary>
    public class RibbonPanelSourceCollection : RibbonItemsCollectionBase<RibbonPanelSource>
    {
        internal RibbonPanelSourceCollection(ElementBase owner) : base(owner)
        {
        }
    }

    /// <summary>The ribbon tabs of a menu group.</summary>
    public class RibbonTabSourceCollection : RibbonItemsCollectionBase<RibbonTabSource>
    {
        internal RibbonTabSourceCollection(ElementBase owner) : base(owner)
        {
        }
    }

    /// <summary>The contextual tab selectors of a menu group.</summary>
    public class RibbonTabSelectorCollection : RibbonItemsCollectionBase<RibbonTabSelector>
    {
        internal RibbonTabSelectorCollection(ElementBase owner) : base(owner)
        {
        }
    }

    /// <summary>
    /// A top-level collection of a menu group (macros, pop menus, workspaces and the like).
    /// </summary>
    public class MenuGroupItemsCollection : CustomizationCollection
    {
        internal MenuGroupItemsCollection(ElementBase owner) : base(owner)
        {
        }

        /// <summary>
        /// Copies the source element, with its children, into this collection before insertBefore
        /// (at the end when null) and returns the copy.
        /// </summary>
        public CustomizationElement Clone(CustomizationElement source, CustomizationElement insertBefore, ref ContainerCloneAction action)
        {
            return CloneInto(source, insertBefore, ref action);
        }
    }

    /// <summary>The toolbars of a menu group.</summary>
    public class ToolbarCollection : MenuGroupItemsCollection
    {
        internal ToolbarCollection(ElementBase owner) : base(owner)
        {
        }

        /// <summary>The toolbar with the alias (ignoring case), or null.</summary>
        public Toolbar FindToolbarWithAlias(string alias)
        {
            foreach (Toolbar toolbar in this)
            {
                if (string.Equals(toolbar.Alias, alias, StringComparison.OrdinalIgnoreCase))
                {
                    return toolbar;
                }
            }
            return null;
        }
    }
}
