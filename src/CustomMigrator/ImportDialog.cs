using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Shows the result of an import and offers to view the log.
    /// </summary>
    public class ImportDialog : Form
    {
        /// <summary>Set when the user asked to view the log.</summary>
        public bool displayLog;

        /// <summary>The text telling where the log is.</summary>
        public string labelLogText;

        /// <summary>The result message.</summary>
        public string successMsg;

        public ImportDialog()
        {
            throw new NotImplementedException();
        }
    }
}
