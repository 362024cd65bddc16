using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ImportExportSettings;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Asks whether the export includes networked files.
    /// </summary>
    public class ExportDialog : Form
    {
        internal ExportDialog(ImportExportSettingsStartupEnvironment startupEnv)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The control showing the message of the dialog.
        /// </summary>
        public Control BodyMessage
        {
            get { throw new NotImplementedException(); }
        }

        public bool IncludeNetworkedFiles
        {
            get { throw new NotImplementedException(); }
        }
    }
}
