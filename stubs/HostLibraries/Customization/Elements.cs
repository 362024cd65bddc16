// Stands in for the host's customization-file library: the element base classes, the element
// revision and the interfaces that containers and references implement. An element keeps its
// id, revision, user-modified flag and named properties, and writes itself as one XML element of
// the stand-in's own file format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// A release of the host on one scale: major * 10 + minor (R25.0 is 250), so comparing two
    /// values compares the releases.
    /// </summary>
    public enum ReleaseVersion
    {
    }

    /// <summary>
    /// Root of every node in a customization file.
    /// </summary>
    public abstract class ElementBase
    {
        /// <summary>The node that holds this one; null when detached.</summary>
        internal ElementBase m_owner;

        /// <summary>The section the node belongs to.</summary>
        internal abstract CustomizationSection Section { get; }
    }

    /// <summary>
    /// A node that records in which release it was last changed and whether the user changed it.
    /// </summary>
    public abstract class VersionableElement : ElementBase
    {
        internal ElementRevision m_revision = new ElementRevision();
        internal bool m_userModified;

        /// <summary>
        /// The release in which the element was last changed: its major and minor revision.
        /// </summary>
        public ReleaseVersion ModifiedRevision
        {
            get { return (ReleaseVersion)(m_revision.MajorVersion * 10 + m_revision.MinorVersion); }
        }

        /// <summary>
        /// True when the user changed the element.
        /// </summary>
        public bool UserModified()
        {
            return m_userModified;
        }
    }

    /// <summary>
    /// An element with an id, a revision and a place in a customization section.
    /// </summary>
    public abstract class CustomizationElement : VersionableElement
    {
        internal CustomizationSection m_section;
        internal CustomizationCollection m_collection;
        private string m_id;
        private readonly Dictionary<string, string> m_properties = new Dictionary<string, string>();

        /// <summary>
        /// The section the element belongs to.
        /// </summary>
        public CustomizationSection CustomizationSection
        {
            get { return m_section; }
        }

        internal override CustomizationSection Section
        {
            get { return m_section; }
        }

        /// <summary>
        /// The element's id, unique in its section: an id another element of the section holds
        /// is refused and the element keeps the one it has.
        /// </summary>
        public string ElementID
        {
            get { return m_id; }
            set
            {
                if (value == null || m_section == null || !m_section.UIDTable.IsInUse(value, this))
                {
                    m_id = value;
                }
            }
        }

        /// <summary>Sets the id without the uniqueness check (loading and id generation).</summary>
        internal void SetIdDirect(string id)
        {
            m_id = id;
        }

        /// <summary>
        /// The element or collection owner that holds this element; null when detached.
        /// </summary>
        public ElementBase Parent
        {
            get { return m_owner; }
        }

        /// <summary>
        /// When true, Replace keeps this element's id instead of taking the source's.
        /// </summary>
        public bool PreserveTargetElementID { get; set; }

        /// <summary>
        /// The element's revision numbers.
        /// </summary>
        public ElementRevision Revision
        {
            get { return m_revision; }
        }

        /// <summary>
        /// Takes over the properties and user-modified flag of the given element (and its id,
        /// unless PreserveTargetElementID); a container is emptied, for the caller to fill with
        /// the children it wants. The revision stays.
        /// </summary>
        public void Replace(CustomizationElement source)
        {
            ReadProperties(source.ToXml(false));
            m_userModified = source.m_userModified;
            if (!PreserveTargetElementID)
            {
                ElementID = source.ElementID;
            }
            ICustomizationContainer container = this as ICustomizationContainer;
            if (container != null)
            {
                container.ContainerCollection.Clear();
            }
        }

        /// <summary>A named property; null when unset.</summary>
        internal string GetProperty(string name)
        {
            string value;
            return m_properties.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Sets a named property; null removes it.</summary>
        internal void SetProperty(string name, string value)
        {
            if (value == null)
            {
                m_properties.Remove(name);
            }
            else
            {
                m_properties[name] = value;
            }
        }

        /// <summary>The element as XML, with its children when asked.</summary>
        internal XElement ToXml(bool withChildren)
        {
            XElement x = new XElement(GetType().Name);
            if (m_id != null)
            {
                x.SetAttributeValue("UID", m_id);
            }
            x.SetAttributeValue("Revision", m_revision.ToString());
            if (m_userModified)
            {
                x.SetAttributeValue("UserModified", "true");
            }
            foreach (KeyValuePair<string, string> pair in m_properties)
            {
                x.SetAttributeValue(pair.Key, pair.Value);
            }
            WriteContent(x);
            ICustomizationContainer container = this as ICustomizationContainer;
            if (withChildren && container != null)
            {
                foreach (CustomizationElement child in container.ContainerCollection)
                {
                    x.Add(child.ToXml(true));
                }
            }
            return x;
        }

        /// <summary>Reads the named properties and the own content of the XML element.</summary>
        internal void ReadProperties(XElement x)
        {
            m_properties.Clear();
            foreach (XAttribute attribute in x.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (name != "UID" && name != "Revision" && name != "UserModified")
                {
                    m_properties[name] = attribute.Value;
                }
            }
            ReadContent(x);
        }

        /// <summary>Writes content other than properties and children (none by default).</summary>
        internal virtual void WriteContent(XElement x)
        {
        }

        /// <summary>Reads content other than properties and children (none by default).</summary>
        internal virtual void ReadContent(XElement x)
        {
        }

        /// <summary>
        /// Makes the element, with its children, from XML for the section; it is not yet held by
        /// any collection.
        /// </summary>
        internal static CustomizationElement FromXml(XElement x, CustomizationSection section)
        {
            Type type = typeof(CustomizationElement).Assembly.GetType(typeof(CustomizationElement).Namespace + "." + x.Name.LocalName);
            if (type == null || type.IsAbstract || !type.IsSubclassOf(typeof(CustomizationElement)))
            {
                throw new InvalidDataException("Unknown customization element: " + x.Name.LocalName);
            }
            CustomizationElement element = (CustomizationElement)Activator.CreateInstance(type, true);
            element.m_section = section;
            element.m_id = (string)x.Attribute("UID");
            element.m_revision = ElementRevision.Parse((string)x.Attribute("Revision"));
            element.m_userModified = (bool?)x.Attribute("UserModified") ?? false;
            element.ReadProperties(x);
            ICustomizationContainer container = element as ICustomizationContainer;
            if (container != null)
            {
                foreach (XElement child in x.Elements())
                {
                    container.ContainerCollection.Attach(container.ContainerCollection.Count, FromXml(child, section));
                }
            }
            return element;
        }

        /// <summary>
        /// A copy of the element and its children for the section. Ids the section already uses
        /// are replaced by generated ones, which the section's UID table announces.
        /// </summary>
        internal CustomizationElement CopyInto(CustomizationSection section)
        {
            CustomizationElement copy = FromXml(ToXml(true), section);
            copy.MakeIdsUnique();
            return copy;
        }

        /// <summary>
        /// Makes the element, made outside any section, and its children part of the section;
        /// ids the section already uses are replaced by generated ones.
        /// </summary>
        internal void Adopt(CustomizationSection section)
        {
            SetSection(section);
            MakeIdsUnique();
        }

        private void SetSection(CustomizationSection section)
        {
            m_section = section;
            ICustomizationContainer container = this as ICustomizationContainer;
            if (container != null)
            {
                foreach (CustomizationElement child in container.ContainerCollection)
                {
                    child.SetSection(section);
                }
            }
        }

        private void MakeIdsUnique()
        {
            if (m_id != null && m_section.UIDTable.IsInUse(m_id, this))
            {
                m_section.UIDTable.GenerateId(this, m_id);
            }
            ICustomizationContainer container = this as ICustomizationContainer;
            if (container != null)
            {
                foreach (CustomizationElement child in container.ContainerCollection)
                {
                    child.MakeIdsUnique();
                }
            }
        }
    }

    /// <summary>
    /// Revision numbers of a customization element.
    /// </summary>
    public class ElementRevision
    {
        /// <summary>Major revision (the release's major number).</summary>
        public int MajorVersion { get; private set; }

        /// <summary>Minor revision (the release's minor number).</summary>
        public int MinorVersion { get; private set; }

        /// <summary>Revision raised by updates of the file.</summary>
        public int UpdateVersion { get; private set; }

        /// <summary>Revision raised by the user's changes.</summary>
        public int UserVersion { get; private set; }

        /// <summary>Sets the major revision as it is written to the file.</summary>
        public int SerializedMajorVersion
        {
            set { MajorVersion = value; }
        }

        /// <summary>Sets the minor revision as it is written to the file.</summary>
        public int SerializedMinorVersion
        {
            set { MinorVersion = value; }
        }

        /// <summary>Sets the update revision as it is written to the file.</summary>
        public int SerializedUpdateVersion
        {
            set { UpdateVersion = value; }
        }

        /// <summary>Sets the user revision as it is written to the file.</summary>
        public int SerializedUserVersion
        {
            set { UserVersion = value; }
        }

        /// <summary>The revision as written to the file: "major.minor.user.update".</summary>
        public override string ToString()
        {
            return string.Join(".", MajorVersion, MinorVersion, UserVersion, UpdateVersion);
        }

        /// <summary>Reads "major.minor.user.update"; missing parts are 0.</summary>
        internal static ElementRevision Parse(string text)
        {
            int[] parts = new int[4];
            string[] fields = (text ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < fields.Length && i < 4; i++)
            {
                parts[i] = int.Parse(fields[i], CultureInfo.InvariantCulture);
            }
            return new ElementRevision { MajorVersion = parts[0], MinorVersion = parts[1], UserVersion = parts[2], UpdateVersion = parts[3] };
        }
    }

    /// <summary>
    /// An element that holds other elements.
    /// </summary>
    public interface ICustomizationContainer
    {
        /// <summary>The elements held.</summary>
        CustomizationCollection ContainerCollection { get; }
    }

    /// <summary>
    /// An element that runs a menu macro.
    /// </summary>
    public interface IReference
    {
        /// <summary>Id of the macro run.</summary>
        string MacroID { get; }
    }
}
