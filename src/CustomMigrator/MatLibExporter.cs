using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.AcZipInterface;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Adds the material libraries of the product to its settings package: the library files
    /// (*.adsklib) of the materials folder beside the favorite materials library and of its
    /// sub-folders.
    /// </summary>
    public class MatLibExporter
    {
        private readonly ProductInfo m_product;
        private readonly IFileLog m_logger;

        /// <summary>
        /// product is the product being exported, with its open package and data file.
        /// </summary>
        public MatLibExporter(ProductInfo product, IFileLog logger)
        {
            m_product = product;
            m_logger = logger;
        }

        /// <summary>
        /// Packs the libraries and lists them in the data file; a folder on a network drive only
        /// when includeNetworkedFiles is set.
        /// </summary>
        public void Export(bool includeNetworkedFiles)
        {
            string roaming = MigUtil.GetRoamableRootFolder(m_product.m_regRootKey);
            string favorite = MyFavMatLibMigrator.LibraryPath.Replace('\\', Path.DirectorySeparatorChar);
            string folder = roaming == null ? null : Path.GetDirectoryName(Path.Combine(roaming, favorite));
            if (folder == null || !Directory.Exists(folder) || (!includeNetworkedFiles && MigUtil.IsNetworkPath(folder)))
            {
                return;
            }
            foreach (string library in Directory.GetFiles(folder, "*.adsklib", SearchOption.AllDirectories))
            {
                if (!m_product.PackFile(library, m_product.dataFile.MaterialLibraryFiles, m_logger))
                {
                    Migrator.m_bErrors = true;
                }
            }
        }
    }

    /// <summary>
    /// Puts the material libraries of a settings package in place for the destination, at the
    /// source's paths translated with the folder variables of both products.
    /// </summary>
    public class MatLibImporter
    {
        private readonly ProductInfo m_source;
        private readonly ProductInfo m_destination;
        private readonly IFileLog m_logger;

        /// <summary>
        /// source is the package's product (with the package open for extraction), destination
        /// the product imported into.
        /// </summary>
        public MatLibImporter(ProductInfo source, ProductInfo destination, IFileLog logger)
        {
            m_source = source;
            m_destination = destination;
            m_logger = logger;
        }

        /// <summary>
        /// Extracts the libraries and copies them over the destination's.
        /// </summary>
        public void Import(StringCollection materialLibraryFiles)
        {
            if (materialLibraryFiles == null || materialLibraryFiles.Count == 0)
            {
                return;
            }
            ZipExtractUtil.ExtractResult result = ZipExtractUtil.ExtractFiles(m_source.zipInt, materialLibraryFiles);
            foreach (string file in result.FailedExtractFiles)
            {
                m_logger.LogXMLElement(LogOperation.Error, LogCategory.Error, string.Format(LocalResources.GetString("ERROR_FILE_EXTRACT"), file));
                Migrator.m_bErrors = true;
            }
            int extracted = 0;
            foreach (string library in materialLibraryFiles)
            {
                if (result.FailedExtractFiles.Contains(library))
                {
                    continue;
                }
                string target = m_destination.EnvVars.Expand(m_source.EnvVars.Encode(library));
                CachedFileCopier.Copy(result.ExtractedFiles[extracted++], target, true);
                MigUtil.Log(m_logger, LogOperation.Info, LogCategory.File, string.Format(LocalResources.GetString("COPY_SUMMARY"), library, target));
            }
        }
    }
}
