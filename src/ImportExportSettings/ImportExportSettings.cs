using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.ImportExportSettings
{
    /// <summary>
    /// Static helper shared by the import and export launchers.
    /// </summary>
    public class ImportExportSettings
    {
        /// <summary>
        /// Launch the product that you are importing to/exporting from before doing anything
        /// so that it will register all of its settings required for migration
        /// </summary>
        public static void LaunchProductFirst(CustomMigrator.ProductInfo prodInfo, string AppInstallDir, bool ExportMsg)
        {
            // AppInstallDir is concatenated directly, so it must end with a separator. For
            // example, "C:\App\" gives "C:\App\acad.exe", and a product that is not isAcad gives
            // "C:\App\acadlt.exe".
            string exePath = AppInstallDir + (prodInfo.isAcad ? "acad" : "acadlt") + ".exe";

            CustomMigrator.LaunchDialog launchDlg = new CustomMigrator.LaunchDialog();

            //assign product name to the dialog object
            launchDlg.dlgName = prodInfo.m_productName;

            //adjust the messages depending on Import/Export command
            if (ExportMsg)
            {
                launchDlg.messageBody = string.Format(LocalResources.GetString("Export_Launch_Message"), prodInfo.m_productName);
            }
            else
            {
                launchDlg.messageBody = string.Format(LocalResources.GetString("Import_Launch_Message"), prodInfo.m_productName);
            }

            // The product is started only on OK and only if the exe exists. Process.Start does not
            // wait for the product to finish.
            if (launchDlg.ShowDialog() == DialogResult.OK && File.Exists(exePath))
            {
                Process.Start(exePath);
            }
        }
    }
}
