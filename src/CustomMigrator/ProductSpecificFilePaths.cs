using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Finds the product's own copy of a data file shipped with the program.
    /// </summary>
    public class ProductSpecificFilePaths
    {
        private ProductSpecificFilePaths()
        {
        }

        public static ProductSpecificFilePaths Instance { get; } = new ProductSpecificFilePaths();

        public string GetProductSpecificFilePath(string fileName)
        {
            throw new NotImplementedException();
        }
    }
}
