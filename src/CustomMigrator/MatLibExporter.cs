using System;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Adds the material libraries of the product to its settings package.
    /// </summary>
    public class MatLibExporter
    {
        public MatLibExporter(ProductInfo product, IFileLog logger)
        {
            throw new NotImplementedException();
        }

        public void Export(bool includeNetworkedFiles)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Puts the material libraries of a settings package in place for the destination.
    /// </summary>
    public class MatLibImporter
    {
        public MatLibImporter(ProductInfo source, ProductInfo destination, IFileLog logger)
        {
            throw new NotImplementedException();
        }

        public void Import(StringCollection materialLibraryFiles)
        {
            throw new NotImplementedException();
        }
    }
}
