using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Asks whether to start the product, which must have run once before its settings can be
    /// exported or imported. OK starts it.
    /// </summary>
    public class LaunchDialog : Form
    {
        /// <summary>The product name shown in the dialog.</summary>
        public string dlgName;

        /// <summary>The message shown in the dialog.</summary>
        public string messageBody;

        private readonly Label m_message;

        public LaunchDialog()
        {
            m_message = DialogLayout.Build(this, LocalResources.GetString("BUTTON_START"), LocalResources.GetString("BUTTON_CANCEL"));
        }

        protected override void OnLoad(EventArgs e)
        {
            Text = dlgName ?? string.Empty;
            m_message.Text = messageBody ?? string.Empty;
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// The layout the small dialogs share: a message on top, optional controls below it and a
    /// row of buttons at the bottom right.
    /// </summary>
    internal static class DialogLayout
    {
        /// <summary>
        /// Lays out the form with its message label, the extra controls (stacked under the
        /// message) and an OK button and, when cancelText is given, a Cancel button. Returns the
        /// message label.
        /// </summary>
        public static Label Build(Form form, string okText, string cancelText, params Control[] extras)
        {
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.ClientSize = new Size(420, 120 + 28 * extras.Length);

            Label message = new Label { Location = new Point(12, 12), Size = new Size(396, 60) };
            form.Controls.Add(message);
            int top = 78;
            foreach (Control extra in extras)
            {
                extra.Location = new Point(12, top);
                extra.Width = 396;
                form.Controls.Add(extra);
                top += 28;
            }

            // The OK button comes first so that it has the focus.
            int bottom = form.ClientSize.Height - 38;
            int right = form.ClientSize.Width - 12;
            Button ok = new Button { Text = okText, DialogResult = DialogResult.OK, Size = new Size(90, 26) };
            ok.Location = new Point(right - (cancelText != null ? 188 : 90), bottom);
            form.Controls.Add(ok);
            form.AcceptButton = ok;
            form.CancelButton = ok;
            if (cancelText != null)
            {
                Button cancel = new Button { Text = cancelText, DialogResult = DialogResult.Cancel, Size = new Size(90, 26) };
                cancel.Location = new Point(right - 90, bottom);
                form.Controls.Add(cancel);
                form.CancelButton = cancel;
            }
            return message;
        }
    }
}
