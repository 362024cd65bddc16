using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Reads the profiles of a product.
    /// </summary>
    public class ProfileUtil
    {
        /// <summary>
        /// The profile names of the product, or null.
        /// </summary>
        public static string[] GetProfiles(string productRegKey)
        {
            throw new NotImplementedException();
        }
    }
}
