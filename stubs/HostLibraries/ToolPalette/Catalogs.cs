// Stands in for the host's tool-palette catalog library: catalog items (catalogs, categories,
// packages, palettes, tools), catalog sets, schemes and their settings.
//
// A catalog file (.atc) is plain XML of this stand-in's own. Its root element is the item stored
// in the file; every item element is named after its kind (Catalog, Category, Package, Palette,
// Tool) and carries the attributes "id" (a GUID), "revision" ("major.minor.fix"),
// "userModified" ("true" when the user changed it) and any other attributes as its properties
// (such as "name"). Child elements are its children, in order; a <Link url="..."/> element
// stands for a child stored in a file of its own, the url relative to the linking file's folder:
//
//   <Catalog id="..." revision="25.0.0" userModified="false" name="Sample">
//     <Link url="Palettes/Draw.atc" />
//   </Catalog>
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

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
        /// <summary>A category of a catalog: its category and palette items.</summary>
        CatalogCategory,
    }

    /// <summary>What Save writes besides the item.</summary>
    [Flags]
    public enum SaveFlags
    {
        /// <summary>Links to items stored in other files.</summary>
        Links = 1,
        /// <summary>The resources (images) of the items; the items of this stand-in carry none.</summary>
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
        private Guid m_id = Guid.NewGuid();
        private int m_major;
        private int m_minor;
        private int m_fix;
        private bool m_userModified;
        private readonly List<KeyValuePair<string, string>> m_properties = new List<KeyValuePair<string, string>>();
        private readonly List<CatalogItem> m_children = new List<CatalogItem>();
        private CatalogItem m_parent;
        // The file the item is the root of, once loaded from or saved to one.
        private Uri m_url;
        // When the item is stored in a file of its own: that file, relative to the linking file's folder.
        private string m_link;

        /// <summary>Number of children.</summary>
        public int ChildCount
        {
            get { return m_children.Count; }
        }

        /// <summary>True when the item has children.</summary>
        public bool HasChildren
        {
            get { return m_children.Count > 0; }
        }

        /// <summary>The item's id.</summary>
        public Guid ID
        {
            get { return m_id; }
        }

        /// <summary>The item holding this one, or null.</summary>
        public CatalogItem Parent
        {
            get { return m_parent; }
        }

        /// <summary>Where the item is stored: its own file, else the file of the item holding it; null when never stored.</summary>
        public Uri Url
        {
            get { return m_url ?? (m_parent != null ? m_parent.Url : null); }
        }

        /// <summary>Appends a child.</summary>
        public void AddChild(CatalogItem child)
        {
            InsertChild(m_children.Count, child);
        }

        /// <summary>Copies the item, with its children when deep, keeping the ids when keepIds.</summary>
        public CatalogItem Clone(bool deep, bool keepIds)
        {
            CatalogItem copy = (CatalogItem)Activator.CreateInstance(GetType());
            copy.CopyFrom(this, keepIds);
            copy.m_link = m_link;
            if (deep)
            {
                foreach (CatalogItem child in m_children)
                {
                    copy.AddChild(child.Clone(true, keepIds));
                }
            }
            return copy;
        }

        /// <summary>Takes over the properties of the source, and its id when copyId.</summary>
        public void CopyFrom(CatalogItem source, bool copyId)
        {
            if (copyId)
            {
                m_id = source.m_id;
            }
            m_major = source.m_major;
            m_minor = source.m_minor;
            m_fix = source.m_fix;
            m_userModified = source.m_userModified;
            m_properties.Clear();
            m_properties.AddRange(source.m_properties);
        }

        /// <summary>Removes a child and deletes it.</summary>
        public void DeleteChild(CatalogItem child)
        {
            DetachChild(child);
            while (child.HasChildren)
            {
                child.DeleteChild(child.m_children[child.m_children.Count - 1]);
            }
        }

        /// <summary>Removes a child without deleting it.</summary>
        public void DetachChild(CatalogItem child)
        {
            if (!m_children.Remove(child))
            {
                throw new ArgumentException("The item is not a child of this item.", "child");
            }
            child.m_parent = null;
        }

        /// <summary>The child at the index.</summary>
        public CatalogItem GetChild(int index)
        {
            return m_children[index];
        }

        /// <summary>The item's revision numbers.</summary>
        public void GetRevision(out int major, out int minor, out int fix)
        {
            major = m_major;
            minor = m_minor;
            fix = m_fix;
        }

        /// <summary>Inserts a child at the index.</summary>
        public void InsertChild(int index, CatalogItem child)
        {
            if (child.m_parent != null)
            {
                throw new InvalidOperationException("The item already has a parent; detach it first.");
            }
            m_children.Insert(index, child);
            child.m_parent = this;
        }

        /// <summary>True when the user changed the item.</summary>
        public bool IsUserModified()
        {
            return m_userModified;
        }

        /// <summary>Writes the item to the location.</summary>
        public void Save(Uri url, SaveFlags flags)
        {
            SaveFile(LocalPathOf(url), flags);
        }

        /// <summary>True when the item or one below it is a palette.</summary>
        internal bool HoldsPalettes()
        {
            return this is Palette || m_children.Any(c => c.HoldsPalettes());
        }

        /// <summary>The release of the item's revision on the major * 10 + minor scale.</summary>
        internal int Compatibility
        {
            get { return new Revision(m_major, m_minor, m_fix).Compatibility; }
        }

        /// <summary>Stores the children of the type, where not yet stored apart, in files of their own in the folder.</summary>
        internal void ConvertToLinks(CatalogItemType type, string folder)
        {
            foreach (CatalogItem child in m_children)
            {
                if (type == CatalogItemType.CatalogCategory && (child is Category || child is Palette))
                {
                    if (child.m_link == null)
                    {
                        child.m_link = Path.Combine(folder, child.m_id.ToString().ToUpperInvariant() + ".atc");
                    }
                }
                else
                {
                    child.ConvertToLinks(type, folder);
                }
            }
        }

        /// <summary>Loads the item stored in a catalog file, with the children it links.</summary>
        internal static CatalogItem LoadFile(string path)
        {
            XElement root;
            using (FileStream stream = File.OpenRead(path))
            {
                root = XDocument.Load(stream).Root;
            }
            CatalogItem item = FromXml(root, Path.GetDirectoryName(path));
            item.m_url = new Uri(path);
            return item;
        }

        static CatalogItem FromXml(XElement element, string folder)
        {
            CatalogItem item = NewItem(element.Name.LocalName);
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (name == "id")
                {
                    item.m_id = Guid.Parse(attribute.Value);
                }
                else if (name == "revision")
                {
                    int[] numbers = attribute.Value.Split('.').Select(int.Parse).Concat(new int[3]).ToArray();
                    item.m_major = numbers[0];
                    item.m_minor = numbers[1];
                    item.m_fix = numbers[2];
                }
                else if (name == "userModified")
                {
                    item.m_userModified = XmlConvert.ToBoolean(attribute.Value);
                }
                else
                {
                    item.m_properties.Add(new KeyValuePair<string, string>(name, attribute.Value));
                }
            }
            if (element.Attribute("id") == null)
            {
                throw new InvalidDataException("A catalog item has no id.");
            }

            foreach (XElement childElement in element.Elements())
            {
                if (childElement.Name.LocalName == "Link")
                {
                    string link = (string)childElement.Attribute("url");
                    string file = Path.Combine(folder, link);
                    // A link whose file is gone is dropped, as the host does.
                    if (File.Exists(file))
                    {
                        CatalogItem child = LoadFile(file);
                        child.m_link = link;
                        item.AddChild(child);
                    }
                }
                else
                {
                    item.AddChild(FromXml(childElement, folder));
                }
            }
            return item;
        }

        static CatalogItem NewItem(string kind)
        {
            switch (kind)
            {
                case "Catalog": return new Catalog();
                case "Category": return new Category();
                case "Package": return new Package();
                case "Palette": return new Palette();
                case "Tool": return new Tool();
                default: throw new InvalidDataException("Not a catalog item: " + kind);
            }
        }

        void SaveFile(string path, SaveFlags flags)
        {
            string folder = Path.GetDirectoryName(path);
            Directory.CreateDirectory(folder);
            new XDocument(ToXml(folder, flags)).Save(path);
            m_url = new Uri(path);
        }

        XElement ToXml(string folder, SaveFlags flags)
        {
            XElement element = new XElement(GetType().Name,
                new XAttribute("id", m_id.ToString().ToUpperInvariant()),
                new XAttribute("revision", string.Format("{0}.{1}.{2}", m_major, m_minor, m_fix)),
                new XAttribute("userModified", XmlConvert.ToString(m_userModified)));
            foreach (KeyValuePair<string, string> property in m_properties)
            {
                element.Add(new XAttribute(property.Key, property.Value));
            }
            foreach (CatalogItem child in m_children)
            {
                if (child.m_link != null && (flags & SaveFlags.Links) != 0)
                {
                    child.SaveFile(Path.Combine(folder, child.m_link), flags);
                    element.Add(new XElement("Link", new XAttribute("url", child.m_link)));
                }
                else
                {
                    element.Add(child.ToXml(folder, flags));
                }
            }
            return element;
        }

        // The local file of a file URL. On Unix "file:///" written before an absolute path
        // ("file:////home/...") parses as a network path, so the path is taken from the text.
        static string LocalPathOf(Uri url)
        {
            string path = url.LocalPath;
            if (Path.DirectorySeparatorChar == '/' && path.StartsWith(@"\\", StringComparison.Ordinal)
                && url.OriginalString.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                path = "/" + url.OriginalString.Substring("file:".Length).TrimStart('/');
            }
            return path;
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
        private readonly List<CatalogItem> m_catalogs = new List<CatalogItem>();
        // For the palette catalog set: the content set it is the palette part of.
        private readonly CatalogSet m_content;
        private string m_path;

        internal CatalogSet(CatalogSet content)
        {
            m_content = content;
        }

        /// <summary>The folders or catalog files, separated by ';', the catalogs are loaded from.</summary>
        public string CatalogPath
        {
            set
            {
                if (m_content != null)
                {
                    m_content.CatalogPath = value;
                }
                else
                {
                    m_path = value;
                }
            }
        }

        /// <summary>The loaded catalogs; those of the palette catalog set are the content catalogs holding palettes.</summary>
        public IEnumerable Catalogs
        {
            get
            {
                if (m_content != null)
                {
                    return m_content.m_catalogs.Where(c => c.HoldsPalettes()).ToArray();
                }
                return m_catalogs.ToArray();
            }
        }

        /// <summary>Loads the catalogs from CatalogPath: the .atc files of each folder, or each file named.</summary>
        public void LoadCatalogs()
        {
            if (m_content != null)
            {
                m_content.LoadCatalogs();
                return;
            }
            m_catalogs.Clear();
            foreach (string entry in (m_path ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] files = File.Exists(entry) ? new[] { entry }
                    : Directory.Exists(entry) ? Directory.GetFiles(entry, "*.atc").OrderBy(f => f, StringComparer.Ordinal).ToArray()
                    : new string[0];
                foreach (string file in files)
                {
                    CatalogItem catalog;
                    try
                    {
                        catalog = CatalogItem.LoadFile(file);
                    }
                    catch (Exception e) when (e is XmlException || e is InvalidDataException || e is FormatException)
                    {
                        // Not a catalog file of this library: skipped.
                        continue;
                    }
                    if (Util.CanRead(catalog))
                    {
                        m_catalogs.Add(catalog);
                    }
                }
            }
        }

        internal void Unload()
        {
            m_catalogs.Clear();
        }
    }

    /// <summary>
    /// A named scheme of catalog sets.
    /// </summary>
    public class Scheme : IDisposable
    {
        private readonly string m_name;
        private readonly Dictionary<CatalogTypeFlags, CatalogSet> m_sets = new Dictionary<CatalogTypeFlags, CatalogSet>();
        private bool m_disposed;

        /// <summary>Makes the scheme with the name; the host info and settings must be set first.</summary>
        public Scheme(string name)
        {
            if (!Util.IsConfigured)
            {
                throw new InvalidOperationException("Set the host info and settings before making a scheme.");
            }
            m_name = name;
            CatalogSet content = new CatalogSet(null);
            m_sets[CatalogTypeFlags.Content] = content;
            m_sets[CatalogTypeFlags.PaletteCatalog] = new CatalogSet(content);
            m_sets[CatalogTypeFlags.Shapes] = new CatalogSet(null);
            m_sets[CatalogTypeFlags.Stock] = new CatalogSet(null);
        }

        /// <summary>The catalog set of the kind, or null for a combination of kinds.</summary>
        public CatalogSet GetCatalogSet(CatalogTypeFlags type)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("Scheme " + m_name);
            }
            CatalogSet set;
            return m_sets.TryGetValue(type, out set) ? set : null;
        }

        /// <summary>Unloads the catalogs of every set.</summary>
        public void UnloadCatalogs()
        {
            foreach (CatalogSet set in m_sets.Values)
            {
                set.Unload();
            }
        }

        /// <summary>Releases the scheme.</summary>
        public void Dispose()
        {
            UnloadCatalogs();
            m_disposed = true;
        }
    }

    /// <summary>
    /// A catalog item revision.
    /// </summary>
    public class Revision
    {
        private readonly int m_major;
        private readonly int m_minor;
        private readonly int m_fix;

        /// <summary>Makes the revision from its numbers.</summary>
        public Revision(int major, int minor, int fix)
        {
            m_major = major;
            m_minor = minor;
            m_fix = fix;
        }

        /// <summary>
        /// The release the revision belongs to, on the scale of ReleaseVersion in the
        /// customization library (major * 10 + minor).
        /// </summary>
        public int Compatibility
        {
            get { return m_major * 10 + m_minor; }
        }
    }

    /// <summary>
    /// Settings and helpers of the catalog library.
    /// </summary>
    public static class Util
    {
        private static int s_hostMajor;
        private static int s_hostMinor;
        private static bool s_hostInfoSet;
        private static AcTcSettings? s_settings;

        /// <summary>Turns the children of the given type into links to files in the folder.</summary>
        public static void ConvertToLinks(CatalogItem item, CatalogItemType type, string folder)
        {
            item.ConvertToLinks(type, folder);
        }

        /// <summary>
        /// Tells the library the host release it serves (catalogs of a newer release are not
        /// loaded) and a host option (false here; it has no effect in this stand-in).
        /// </summary>
        public static void SetHostInfo(int major, int minor, bool option)
        {
            s_hostMajor = major;
            s_hostMinor = minor;
            s_hostInfoSet = true;
        }

        /// <summary>Sets the library's configuration.</summary>
        public static void SetSettings(AcTcSettings settings)
        {
            s_settings = settings;
        }

        /// <summary>True once the host info and the settings are set.</summary>
        internal static bool IsConfigured
        {
            get { return s_hostInfoSet && s_settings.HasValue; }
        }

        /// <summary>False for a catalog of a release newer than the host's.</summary>
        internal static bool CanRead(CatalogItem catalog)
        {
            return catalog.Compatibility <= new Revision(s_hostMajor, s_hostMinor, 0).Compatibility;
        }
    }
}
