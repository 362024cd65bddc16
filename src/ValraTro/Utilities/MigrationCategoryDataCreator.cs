using System;
using AdMigLib;

namespace Autodesk.AutoCAD.ValraTro.Utilities
{
    /// <summary>
    /// Builds the data the migration window shows: the source releases and the categories
    /// with their initial check state.
    /// </summary>
    public class MigrationCategoryDataCreator
    {
        public MigrationCategoryDataCreator(ReleaseToReleaseMigrator migrator, MainWindow window)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The window data, or null when there is no release to migrate from.
        /// </summary>
        public MigrationDataCollection CreateMigrationData()
        {
            throw new NotImplementedException();
        }
    }
}
