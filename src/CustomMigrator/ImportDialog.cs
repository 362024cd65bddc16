using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ValraTro;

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

        /// <summary>The result message; when not set the import succeeded.</summary>
        public string successMsg;

        private readonly Label m_message;
        private readonly Label m_logText;

        public ImportDialog()
        {
            m_logText = new Label { Height = 24 };
            m_message = DialogLayout.Build(this, LocalResources.GetString("BUTTON_CLOSE"), null, m_logText);
            Button viewLog = new Button { Text = LocalResources.GetString("BUTTON_VIEW_LOG"), DialogResult = DialogResult.Yes, Size = new Size(90, 26) };
            viewLog.Location = new Point(12, ClientSize.Height - 38);
            Controls.Add(viewLog);
            Text = LocalResources.GetString("IMPORT_TITLE");
        }

        protected override void OnLoad(EventArgs e)
        {
            m_message.Text = successMsg ?? LocalResources.GetString("IMPORT_SUCCESS");
            m_logText.Text = labelLogText ?? string.Empty;
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            displayLog = DialogResult == DialogResult.Yes;
            base.OnFormClosed(e);
        }
    }
}
