using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// The record a finished migration leaves in the roaming folder.
    /// </summary>
    public class MigrationDataIni
    {
        /// <summary>
        /// Reads the time of the last migration; false when there was none.
        /// </summary>
        public static bool GetLastMigrationTime(string roamingRootFolder, out DateTime lastMigrationTime)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Records the time a migration finished; called when the has-migrated marker is written.
        /// </summary>
        public static void SetLastMigrationTime(string roamingRootFolder, DateTime migrationTime)
        {
            throw new NotImplementedException();
        }
    }
}
