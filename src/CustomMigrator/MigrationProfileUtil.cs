namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Reads the default paths of the migration mapping file (its TransRule entries).
    /// </summary>
    public class MigrationProfileUtil
    {
        private readonly DestProfile m_mapping;

        /// <summary>
        /// Loads the mapping file; a missing file gives no default paths (the profile step logs it).
        /// </summary>
        public MigrationProfileUtil(string mappingFile)
        {
            m_mapping = System.IO.File.Exists(mappingFile) ? DestProfile.Load(mappingFile) : null;
        }

        /// <summary>
        /// The default path of a profile value such as "General\PrinterDescDir" (the
        /// DefaultLocation of the TransRule whose SrcRegKey names it), or null when the mapping
        /// has none.
        /// </summary>
        public string GetDefaultPath(string regKey)
        {
            TransRule rule = m_mapping?.FindRule(regKey);
            return rule == null ? null : rule.DefaultLocation;
        }
    }
}
