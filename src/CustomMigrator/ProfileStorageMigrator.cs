using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Migrates the profile storage file of one profile.
    /// </summary>
    public class ProfileStorageMigrator
    {
        public ProfileStorageMigrator(IFileLog logger, string srcRegRootKey, string destRegRootKey, string profileName)
        {
            throw new NotImplementedException();
        }

        public bool ShouldMigrateProperties { get; set; }

        public bool ShouldMigrateToolPaletteGroups { get; set; }

        /// <summary>
        /// Puts the shipped profile storage file in place for the target profile.
        /// </summary>
        public virtual bool CopyShippedProfileStorageFile()
        {
            throw new NotImplementedException();
        }

        public virtual void Migrate()
        {
            throw new NotImplementedException();
        }
    }
}
