using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Asks whether to start the product, which must have run once before its settings can be
    /// exported or imported.
    /// </summary>
    public class LaunchDialog : Form
    {
        /// <summary>The product name shown in the dialog.</summary>
        public string dlgName;

        /// <summary>The message shown in the dialog.</summary>
        public string messageBody;

        public LaunchDialog()
        {
            throw new NotImplementedException();
        }
    }
}
