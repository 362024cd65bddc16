using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ValraTro.Utilities
{
    /// <summary>
    /// The message box of the migration, with a message and a notice below it.
    /// </summary>
    public static class MigratorMessageBox
    {
        /// <summary>
        /// Shows the message box; returns OK when the user goes on.
        /// </summary>
        public static DialogResult Show(string message, string notice, string title)
        {
            throw new NotImplementedException();
        }
    }
}
