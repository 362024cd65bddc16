using System.Collections;
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Adapts a customization collection for enumeration and cloning of its elements.
    /// </summary>
    public interface ICollectionAdaptor
    {
        IEnumerator GetEnumerator();

        /// <summary>
        /// The action is passed by reference, so the implementation may change it for the caller.
        /// </summary>
        CustomizationElement Clone(CustomizationElement source, CustomizationElement insertBefore, ref ContainerCloneAction action);
    }
}
