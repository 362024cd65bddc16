/*
 * Adds DataFile, which BuildEnvironment sets to the MIGRATION_DATA_FILE name inside the migration
 * folder once the base environment has been built.
 */
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.Customization;
using Microsoft.Win32;
using ACM = Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.ImportExportSettings
{
    internal class ImportExportSettingsStartupEnvironment : ACM.MigrationStartupEnvironment
    {
        public string DataFile { get; private set; }

        public override void BuildEnvironment()
        {
            base.BuildEnvironment();
            DataFile = Path.Combine(this.MigrationFolder, MIGRATION_DATA_FILE);
        }
    }
}
