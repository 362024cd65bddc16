using System;
using System.IO;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Carries the user's own settings files: the files of the roaming Support and Plotters
    /// folders and of the local Template folder. On export they are packed and listed as loose
    /// files of the package (the import copies the loose files back to the translated paths).
    /// </summary>
    public class MySettingsMigrator
    {
        /// <summary>
        /// Extensions of files that are not settings or belong to this machine (material libraries
        /// travel on their own).
        /// </summary>
        private static readonly string[] s_skippedExtensions = { ".tmp", ".err", ".cache", ".log", ".cfg", ".dhlp", ".mnr", ".adsklib" };

        /// <summary>
        /// On export, also pack user folders that lie on network drives.
        /// </summary>
        public bool IncludeNetworkedFiles { get; set; }

        /// <summary>
        /// On export the caller passes (destProductInfo(), ThisProduct): the second product
        /// carries the package being written, and its user folders are packed. On import the
        /// source is the package's product, whose loose files the import copies itself; there is
        /// nothing to do here then.
        /// </summary>
        public void Migrate(ProductInfo source, ProductInfo destination, string productRegKey, IFileLog logger)
        {
            if (destination.m_migrationType != ProductInfo.MigrationType.Export || destination.zipInt == null
                || destination.dataFile == null || string.IsNullOrEmpty(destination.m_zipFileName))
            {
                return;
            }
            string logFolder = logger != null && logger.XmlLogger != null ? Path.GetDirectoryName(logger.XmlLogger.LogFile) : null;
            string roaming = MigUtil.GetRoamableRootFolder(productRegKey);
            string local = MigUtil.GetLocalRootFolder(productRegKey);
            foreach (string folder in new[] { Below(roaming, "Support"), Below(roaming, "Plotters"), Below(local, "Template") })
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder) || (!IncludeNetworkedFiles && MigUtil.IsNetworkPath(folder)))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    if (IsSkipped(file, logFolder, destination.dataFile.FileName))
                    {
                        continue;
                    }
                    if (destination.zipInt.addFileToZip(file) == 0)
                    {
                        destination.dataFile.AddLooseFile(file);
                        Log(logger, LogOperation.Info, LogCategory.File, "Packed " + file);
                    }
                    else
                    {
                        Log(logger, LogOperation.Error, LogCategory.Error, string.Format(LocalResources.GetString("ERROR_FILE_IO"), file));
                    }
                }
            }
        }

        private static string Below(string root, string folder)
        {
            return string.IsNullOrEmpty(root) ? null : root + folder;
        }

        private static bool IsSkipped(string file, string logFolder, string dataFile)
        {
            if (new FileInfo(file).Length == 0 || string.Equals(Path.GetFullPath(file), Path.GetFullPath(dataFile), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(logFolder) && string.Equals(Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetFullPath(logFolder), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return Array.IndexOf(s_skippedExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        private static void Log(IFileLog logger, LogOperation operation, LogCategory category, string message)
        {
            if (logger != null)
            {
                logger.LogXMLElement(operation, category, message);
                logger.Log2File(message);
            }
        }
    }
}
