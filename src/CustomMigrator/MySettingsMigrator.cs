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
        private static readonly string[] m_skippedExtensions = { ".tmp", ".err", ".cache", ".log", ".cfg", ".dhlp", ".mnr", ".adsklib" };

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
                    if (!IsSkipped(file))
                    {
                        destination.PackFile(file, destination.dataFile.LooseFiles, logger);
                    }
                }
            }
        }

        private static string Below(string root, string folder)
        {
            return string.IsNullOrEmpty(root) ? null : root + folder;
        }

        private static bool IsSkipped(string file)
        {
            return new FileInfo(file).Length == 0 || Array.IndexOf(m_skippedExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }
    }
}
