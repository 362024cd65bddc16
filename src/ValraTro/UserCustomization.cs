using System;
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Finds how the user customized an installed release, for the usage data.
    /// </summary>
    internal static class UserCustomization
    {
        /// <summary>
        /// Fills the customization facts of the release.
        /// </summary>
        internal static void CheckAllCustomization(ProductInfo product, DAPCustomizationInfo info)
        {
            throw new NotImplementedException();
        }
    }
}
