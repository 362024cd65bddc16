using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Autodesk.AutoCAD.AcZipInterface;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    public partial class ProductInfo
    {
        /// <summary>
        /// Takes over the product facts and folder variables recorded in the settings package's
        /// data file, so that this product stands for the release the package was exported from,
        /// and notes the folder the package's files are extracted to. A fact the file lacks keeps its value, except those the import compares
        /// with the installed release (version, product id and tag, language): without them the
        /// package matches no release.
        /// </summary>
        public void PostProcessDataFile()
        {
            m_product = dataFile.GetProductFact("Product") ?? m_product;
            m_version = dataFile.GetProductFact("Version");
            m_productId = dataFile.GetProductFact("ProductId");
            m_productTag = dataFile.GetProductFact("ProductTag");
            m_productTagId = dataFile.GetProductFact("ProductTagId") ?? m_productTagId;
            m_productName = dataFile.GetProductFact("ProductName") ?? m_productName;
            m_displayName = dataFile.GetProductFact("DisplayName") ?? m_displayName;
            m_languageTag = dataFile.GetProductFact("LanguageTag");
            m_languagefolder = dataFile.GetProductFact("LanguageFolder") ?? m_languagefolder;
            double version;
            if (double.TryParse(dataFile.GetProductFact("DVersion"), NumberStyles.Float, CultureInfo.InvariantCulture, out version))
            {
                m_dVersion = version;
            }
            foreach (KeyValuePair<string, string> variable in dataFile.SourceVariables)
            {
                EnvVars.Add(variable.Key, variable.Value, true);
            }
            m_zipExtractDir = ZipExtractUtil.ExtractDir;
        }

        /// <summary>
        /// Adds a file to the settings package being written and lists it once in list (the data
        /// file's loose files or material libraries); logs it either way. Returns false when the
        /// file could not be packed.
        /// </summary>
        internal bool PackFile(string file, StringCollection list, IFileLog logger)
        {
            if (zipInt.addFileToZip(file) != 0)
            {
                MigUtil.Log(logger, LogOperation.Error, LogCategory.Error, string.Format(LocalResources.GetString("ERROR_FILE_IO"), file));
                return false;
            }
            if (!list.Contains(file, true))
            {
                list.Add(file);
            }
            MigUtil.Log(logger, LogOperation.Info, LogCategory.File, string.Format(LocalResources.GetString("LOG_FILE_COPY"), file, m_zipFileName));
            return true;
        }
    }
}
