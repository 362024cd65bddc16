using System;
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// The part of the release-to-release migrator that runs the selected steps.
    /// </summary>
    public partial class ReleaseToReleaseMigrator
    {
        /// <summary>
        /// Migrates the selected settings from the source release; returns whether it ran.
        /// </summary>
        internal bool doMigrate(ProductInfo source, bool anyChecked)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Migrates the plotter configuration (PC3) files.
        /// </summary>
        internal void MigratePrinterConfigFiles(MigrationProfileUtil profileUtil)
        {
            throw new NotImplementedException();
        }
    }
}
