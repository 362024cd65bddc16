using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Reads the default paths of the migration mapping file.
    /// </summary>
    public class MigrationProfileUtil
    {
        public MigrationProfileUtil(string mappingFile)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The default path of a profile value such as "General\PrinterDescDir".
        /// </summary>
        public string GetDefaultPath(string regKey)
        {
            throw new NotImplementedException();
        }
    }
}
