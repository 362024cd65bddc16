using System;
using System.Globalization;
using System.IO;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// The record a finished migration leaves in the roaming folder's migration folder (which a
    /// reset keeps): MigrationData.ini, whose [Migration] section holds LastMigrationTime in
    /// round-trip ("o") format.
    /// </summary>
    public class MigrationDataIni
    {
        private const string FileName = "MigrationData.ini";
        private const string Section = "[Migration]";
        private const string TimeKey = "LastMigrationTime";

        /// <summary>
        /// Reads the time of the last migration; false when there was none.
        /// </summary>
        public static bool GetLastMigrationTime(string roamingRootFolder, out DateTime lastMigrationTime)
        {
            lastMigrationTime = DateTime.MinValue;
            if (string.IsNullOrEmpty(roamingRootFolder))
            {
                return false;
            }
            string path = Path.Combine(roamingRootFolder, MutexStartupEnvironment.MigrationFolderName, FileName);
            if (!File.Exists(path))
            {
                return false;
            }

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[", StringComparison.Ordinal))
                {
                    inSection = line.Equals(Section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int equals = line.IndexOf('=');
                if (!inSection || equals < 0 || !line.Substring(0, equals).Trim().Equals(TimeKey, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                return DateTime.TryParseExact(line.Substring(equals + 1).Trim(), "o",
                    CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out lastMigrationTime);
            }
            return false;
        }

        /// <summary>
        /// Records the time a migration finished; called when a migration is marked as done.
        /// </summary>
        public static void SetLastMigrationTime(string roamingRootFolder, DateTime migrationTime)
        {
            string folder = Path.Combine(roamingRootFolder, MutexStartupEnvironment.MigrationFolderName);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, FileName),
                Section + Environment.NewLine
                + TimeKey + "=" + migrationTime.ToString("o", CultureInfo.InvariantCulture) + Environment.NewLine);
        }
    }
}
