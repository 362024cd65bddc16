// Stands in for the host's customization-file library: the ordered element collections that
// containers, menu groups and the ribbon root hold.
using System;
using System.Collections;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// What Clone does with a container that already holds the cloned item.
    /// </summary>
    public enum ContainerCloneAction
    {
        /// <summary>A later instance with the same id replaces this one.</summary>
        NextInstanceWillOverrideItem,
        /// <summary>An existing container is reused instead of copied.</summary>
        ReuseContainer,
    }

    /// <summary>
    /// An ordered collection of customization elements.
    /// </summary>
    public class CustomizationCollection : IEnumerable
    {
        /// <summary>Number of elements.</summary>
        public int Count
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The element at the index.</summary>
        public CustomizationElement this[int index]
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Appends an element.</summary>
        public void Add(CustomizationElement element)
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes every element.</summary>
        public void Clear()
        {
            throw new NotImplementedException();
        }

        /// <summary>True when the collection holds the element.</summary>
        public bool Contains(CustomizationElement element)
        {
            throw new NotImplementedException();
        }

        /// <summary>Enumerates the elements in order.</summary>
        public IEnumerator GetEnumerator()
        {
            throw new NotImplementedException();
        }

        /// <summary>Index of the element, or -1.</summary>
        public int IndexOf(CustomizationElement element)
        {
            throw new NotImplementedException();
        }

        /// <summary>Index of the element with the id, or -1.</summary>
        public int IndexOf(string elementId)
        {
            throw new NotImplementedException();
        }

        /// <summary>Inserts an element at the index.</summary>
        public void Insert(int index, CustomizationElement element)
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes the element.</summary>
        public void Remove(CustomizationElement element)
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes the element at the index.</summary>
        public void RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        /// <summary>Puts the new element in the place of the old one.</summary>
        public void Replace(CustomizationElement oldElement, CustomizationElement newElement)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A collection of ribbon items of one kind.
    /// </summary>
    public class RibbonItemsCollectionBase<T> : CustomizationCollection
        where T : RibbonItem
    {
        /// <summary>The item at the index.</summary>
        public new T this[int index]
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Copies the source item, with its children, into this collection before insertBefore
        /// (at the end when null) and returns the copy.
        /// </summary>
        public CustomizationElement Clone(CustomizationElement source, CustomizationElement insertBefore, ref ContainerCloneAction action)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>The items of a panel, row, split button or other ribbon container.</summary>
    public class RibbonItemCollection : RibbonItemsCollectionBase<RibbonItem>
    {
    }

    /// <summary>The ribbon panels of a menu group.</summary>
    public class RibbonPanelSourceCollection : RibbonItemsCollectionBase<RibbonPanelSource>
    {
    }

    /// <summary>The ribbon tabs of a menu group.</summary>
    public class RibbonTabSourceCollection : RibbonItemsCollectionBase<RibbonTabSource>
    {
    }

    /// <summary>The contextual tab selectors of a menu group.</summary>
    public class RibbonTabSelectorCollection : RibbonItemsCollectionBase<RibbonTabSelector>
    {
    }

    /// <summary>
    /// A top-level collection of a menu group (toolbars, pop menus and the like).
    /// </summary>
    public class MenuGroupItemsCollection : CustomizationCollection
    {
        /// <summary>
        /// Copies the source element, with its children, into this collection before insertBefore
        /// (at the end when null) and returns the copy.
        /// </summary>
        public CustomizationElement Clone(CustomizationElement source, CustomizationElement insertBefore, ref ContainerCloneAction action)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>The toolbars of a menu group.</summary>
    public class ToolbarCollection : MenuGroupItemsCollection
    {
        /// <summary>The toolbar with the alias, or null.</summary>
        public Toolbar FindToolbarWithAlias(string alias)
        {
            throw new NotImplementedException();
        }
    }
}
