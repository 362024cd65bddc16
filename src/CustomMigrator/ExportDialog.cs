using System.Windows.Forms;
using Autodesk.AutoCAD.ImportExportSettings;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Introduces the export and asks whether it includes files on network drives.
    /// </summary>
    public class ExportDialog : Form
    {
        private readonly Label m_message;
        private readonly CheckBox m_includeNetworkedFiles;

        internal ExportDialog(ImportExportSettingsStartupEnvironment startupEnv)
        {
            m_includeNetworkedFiles = new CheckBox { Text = LocalResources.GetString("EXPORT_INCLUDE_NETWORK_FILES") };
            m_message = DialogLayout.Build(this, LocalResources.GetString("BUTTON_EXPORT"), LocalResources.GetString("BUTTON_CANCEL"), m_includeNetworkedFiles);
            Text = LocalResources.GetString("EXPORT_TITLE") + " - " + startupEnv.ProductName;
        }

        /// <summary>
        /// The control showing the message of the dialog.
        /// </summary>
        public Control BodyMessage
        {
            get { return m_message; }
        }

        public bool IncludeNetworkedFiles
        {
            get { return m_includeNetworkedFiles.Checked; }
        }
    }
}
