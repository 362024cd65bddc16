#if AUTOCAD

#region

using System.Collections;
using Autodesk.AutoCAD.Customization;
#endregion
namespace Autodesk.AutoCAD.ValraTro
{
    internal class RibbonItemsCollectionAdaptor : ICollectionAdaptor
    {
        public RibbonItemsCollectionAdaptor(RibbonItemsCollectionBase collection)
        {
            this.Adaptee = collection;
        }

        #region ICollectionAdaptor Members

        private RibbonItemsCollectionBase Adaptee { get; set; }
        public IEnumerator GetEnumerator()
        {
            return Adaptee.GetEnumerator();
        }

        public CustomizationElement Clone(CustomizationElement source,CustomizationElement insertBefore,ref ContainerCloneAction action )
        {
            return Adaptee.Clone(source, insertBefore, ref action );
        }

        #endregion
    }
}

#endif
