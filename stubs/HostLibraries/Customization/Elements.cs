// Stands in for the host's customization-file library: the element base classes, the element
// revision and the interfaces that containers and references implement.
using System;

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
    }

    /// <summary>
    /// A node that records in which release it was last changed and whether the user changed it.
    /// </summary>
    public abstract class VersionableElement : ElementBase
    {
        /// <summary>
        /// The release in which the element was last changed.
        /// </summary>
        public ReleaseVersion ModifiedRevision
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// True when the user changed the element.
        /// </summary>
        public bool UserModified()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// An element with an id, a revision and a place in a customization section.
    /// </summary>
    public abstract class CustomizationElement : VersionableElement
    {
        /// <summary>
        /// The section the element belongs to.
        /// </summary>
        public CustomizationSection CustomizationSection
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The element's id, unique in its section.
        /// </summary>
        public string ElementID { get; set; }

        /// <summary>
        /// The element or collection owner that holds this element.
        /// </summary>
        public ElementBase Parent
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// When true, Replace keeps this element's id instead of taking the source's.
        /// </summary>
        public bool PreserveTargetElementID { get; set; }

        /// <summary>
        /// The element's revision numbers; null when the element has none.
        /// </summary>
        public ElementRevision Revision
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Takes over the properties and children of the given element.
        /// </summary>
        public void Replace(CustomizationElement source)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Revision numbers of a customization element.
    /// </summary>
    public class ElementRevision
    {
        /// <summary>Major revision.</summary>
        public int MajorVersion { get; private set; }

        /// <summary>Minor revision.</summary>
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
