using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// The usage-data whitelist file.
    /// </summary>
    public class WhitelistFile
    {
        /// <summary>
        /// Puts a downloaded whitelist file in place.
        /// </summary>
        public static void SettleDownloadFile()
        {
            throw new NotImplementedException();
        }
    }
}
