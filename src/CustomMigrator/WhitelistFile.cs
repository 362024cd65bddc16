using System;
using System.IO;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// The usage-data whitelist file, kept in the roaming folder of this program's product. A
    /// newer copy is downloaded beside it under a temporary name; it is put in place before the
    /// usage-data service starts, so a download never replaces the file while it is in use.
    /// </summary>
    public class WhitelistFile
    {
        /// <summary>
        /// Name of the whitelist file.
        /// </summary>
        public const string FileName = "DAPWhitelist.xml";

        /// <summary>
        /// Extension added to the name of a downloaded copy not yet in place.
        /// </summary>
        private const string DownloadExtension = ".download";

        /// <summary>
        /// Puts a downloaded whitelist file in place: the download replaces the whitelist. Nothing
        /// is fetched here, and a file that cannot be moved stays for the next run.
        /// </summary>
        public static void SettleDownloadFile()
        {
            string folder = MigUtil.GetRoamableRootFolder(MigUtil.GetVerifiedRootKeyFromIni());
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }
            string path = Path.Combine(folder, FileName);
            string download = path + DownloadExtension;
            if (!File.Exists(download))
            {
                return;
            }
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.Move(download, path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
