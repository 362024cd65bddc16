using System.Windows.Forms;

namespace Autodesk.AutoCAD.ValraTro.Utilities
{
    /// <summary>
    /// The message box of the migration, with a message and a notice below it.
    /// </summary>
    public static class MigratorMessageBox
    {
        /// <summary>
        /// Shows the message and the notice with OK and Cancel; returns OK when the user goes on.
        /// </summary>
        public static DialogResult Show(string message, string notice, string title)
        {
            string text = string.IsNullOrEmpty(notice) ? message : message + "\n\n" + notice;
            return MessageBox.Show(text, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
        }
    }
}
