// Stands in for the host's tool-palette catalog library: catalog items (catalogs, categories,
// packages, palettes, tools), catalog sets, schemes and their settings.
using System;
using System.Collections;

namespace Autodesk.AutoCAD.Windows.ToolPalette
{
    /// <summary>Kinds of catalog set in a scheme.</summary>
    [Flags]
    public enum CatalogTypeFlags
    {
        /// <summary>Catalogs of the content browser.</summary>
        Content = 1,
        /// <summary>Catalogs of the tool palettes.</summary>
        PaletteCatalog = 2,
        /// <summary>The shapes catalog.</summary>
        Shapes = 4,
        /// <summary>The stock tools.</summary>
        Stock = 8,
    }

    /// <summary>Kinds of catalog item.</summary>
    public enum CatalogItemType
    {
        /// <summary>A category of a catalog.</summary>
        CatalogCategory,
    }

    /// <summary>What Save writes besides the item.</summary>
    [Flags]
    public enum SaveFlags
    {
        /// <summary>Links to items stored in other files.</summary>
        Links = 1,
        /// <summary>The resources (images) of the items.</summary>
        Resources = 2,
    }

    /// <summary>Configurations the catalog library can be set to.</summary>
    public enum AcTcSettings
    {
        /// <summary>The configuration of the current host releases.</summary>
        AC24Config,
    }

    /// <summary>
    /// A node of a catalog: it has an id, a revision, a location and children.
    /// </summary>
    public class CatalogItem
    {
        /// <summary>Number of children.</summary>
        public int ChildCount
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>True when the item has children.</summary>
        public bool HasChildren
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The item's id.</summary>
        public Guid ID
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>The item holding this one, or null.</summary>
        public CatalogItem Parent
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Where the item is stored.</summary>
        public Uri Url
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Appends a child.</summary>
        public void AddChild(CatalogItem child)
        {
            throw new NotImplementedException();
        }

        /// <summary>Copies the item, with its children when deep, keeping the ids when keepIds.</summary>
        public CatalogItem Clone(bool deep, bool keepIds)
        {
            throw new NotImplementedException();
        }

        /// <summary>Takes over the properties of the source, and its id when copyId.</summary>
        public void CopyFrom(CatalogItem source, bool copyId)
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes a child and deletes it.</summary>
        public void DeleteChild(CatalogItem child)
        {
            throw new NotImplementedException();
        }

        /// <summary>Removes a child without deleting it.</summary>
        public void DetachChild(CatalogItem child)
        {
            throw new NotImplementedException();
        }

        /// <summary>The child at the index.</summary>
        public CatalogItem GetChild(int index)
        {
            throw new NotImplementedException();
        }

        /// <summary>The item's revision numbers.</summary>
        public void GetRevision(out int major, out int minor, out int fix)
        {
            throw new NotImplementedException();
        }

        /// <summary>Inserts a child at the index.</summary>
        public void InsertChild(int index, CatalogItem child)
        {
            throw new NotImplementedException();
        }

        /// <summary>True when the user changed the item.</summary>
        public bool IsUserModified()
        {
            throw new NotImplementedException();
        }

        /// <summary>Writes the item to the location.</summary>
        public void Save(Uri url, SaveFlags flags)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>A catalog: the root item of a catalog file.</summary>
    public class Catalog : CatalogItem
    {
    }

    /// <summary>A category of palettes or tools.</summary>
    public class Category : CatalogItem
    {
    }

    /// <summary>A package of tools.</summary>
    public class Package : CatalogItem
    {
    }

    /// <summary>A tool palette.</summary>
    public class Palette : CatalogItem
    {
    }

    /// <summary>A tool on a palette.</summary>
    public class Tool : CatalogItem
    {
    }

    /// <summary>
    /// The catalogs of one kind, loaded from a folder or file.
    /// </summary>
    public class CatalogSet
    {
        /// <summary>The folder or file the catalogs are loaded from.</summary>
        public string CatalogPath
        {
            set { throw new NotImplementedException(); }
        }

        /// <summary>The loaded catalogs.</summary>
        public IEnumerable Catalogs
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Loads the catalogs from CatalogPath.</summary>
        public void LoadCatalogs()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A named scheme of catalog sets.
    /// </summary>
    public class Scheme : IDisposable
    {
        /// <summary>Makes the scheme with the name.</summary>
        public Scheme(string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>The catalog set of the kind.</summary>
        public CatalogSet GetCatalogSet(CatalogTypeFlags type)
        {
            throw new NotImplementedException();
        }

        /// <summary>Unloads the catalogs of every set.</summary>
        public void UnloadCatalogs()
        {
            throw new NotImplementedException();
        }

        /// <summary>Releases the scheme.</summary>
        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A catalog item revision.
    /// </summary>
    public class Revision
    {
        /// <summary>Makes the revision from its numbers.</summary>
        public Revision(int major, int minor, int fix)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The release the revision belongs to, on the scale of ReleaseVersion in the
        /// customization library (major * 10 + minor).
        /// </summary>
        public int Compatibility
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// Settings and helpers of the catalog library.
    /// </summary>
    public static class Util
    {
        /// <summary>Turns the children of the given type into links to files in the folder.</summary>
        public static void ConvertToLinks(CatalogItem item, CatalogItemType type, string folder)
        {
            throw new NotImplementedException();
        }

        /// <summary>Tells the library the host release it serves and a host option (false here).</summary>
        public static void SetHostInfo(int major, int minor, bool option)
        {
            throw new NotImplementedException();
        }

        /// <summary>Sets the library's configuration.</summary>
        public static void SetSettings(AcTcSettings settings)
        {
            throw new NotImplementedException();
        }
    }
}
