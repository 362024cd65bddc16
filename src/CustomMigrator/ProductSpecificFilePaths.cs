using System.IO;
using System.Reflection;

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

        /// <summary>
        /// The path of the data file beside the program.
        /// </summary>
        public string GetProductSpecificFilePath(string fileName)
        {
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(folder, fileName);
        }
    }
}
