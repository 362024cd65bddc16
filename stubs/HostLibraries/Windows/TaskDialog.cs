// Stands in for the host's task dialog: a Windows Forms dialog that shows the texts and buttons
// it is given and returns the id of the button pressed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Windows
{
    /// <summary>
    /// What a task dialog callback is told about.
    /// </summary>
    public enum TaskDialogNotification
    {
        /// <summary>The dialog window exists and is about to be shown.</summary>
        Created,
    }

    /// <summary>
    /// The task dialog being shown, as the callback sees it.
    /// </summary>
    public class ActiveTaskDialog
    {
        internal ActiveTaskDialog(IntPtr handle)
        {
            Handle = handle;
        }

        /// <summary>Window handle of the dialog.</summary>
        public IntPtr Handle { get; }
    }

    /// <summary>
    /// What the callback is called for.
    /// </summary>
    public class TaskDialogCallbackArgs
    {
        internal TaskDialogCallbackArgs(TaskDialogNotification notification)
        {
            Notification = notification;
        }

        /// <summary>The notification.</summary>
        public TaskDialogNotification Notification { get; }
    }

    /// <summary>
    /// Called while a task dialog is shown; the result is not used for Created.
    /// </summary>
    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    /// <summary>
    /// A button of a task dialog: the id Show returns when it is pressed, and its text.
    /// </summary>
    public class TaskDialogButton
    {
        /// <summary>Makes the button.</summary>
        public TaskDialogButton(int id, string text)
        {
            Id = id;
            Text = text;
        }

        /// <summary>Id returned when the button is pressed.</summary>
        public int Id { get; }

        /// <summary>Text on the button.</summary>
        public string Text { get; }
    }

    /// <summary>
    /// A dialog with a title, a main instruction, content, expanded and footer texts and buttons.
    /// </summary>
    public class TaskDialog
    {
        /// <summary>Id of the OK button shown when no button is given.</summary>
        private const int IdOk = 1;

        /// <summary>Id Show returns when the dialog is closed without a button (also Esc).</summary>
        private const int IdCancel = 2;

        private const int TextWidth = 440;

        /// <summary>Title bar text.</summary>
        public string WindowTitle { get; set; }

        /// <summary>Main instruction, shown large at the top.</summary>
        public string MainInstruction { get; set; }

        /// <summary>Text below the main instruction.</summary>
        public string ContentText { get; set; }

        /// <summary>Further details, shown below the content.</summary>
        public string ExpandedText { get; set; }

        /// <summary>Text at the bottom.</summary>
        public string FooterText { get; set; }

        /// <summary>The buttons, shown left to right; an OK button when empty.</summary>
        public List<TaskDialogButton> Buttons { get; } = new List<TaskDialogButton>();

        /// <summary>Id of the button that Enter presses and that has the focus.</summary>
        public int DefaultButton { get; set; }

        /// <summary>Called with Created once the dialog window exists.</summary>
        public TaskDialogCallback Callback { get; set; }

        /// <summary>
        /// Shows the dialog, modal to the owner window (none when IntPtr.Zero), and returns the id
        /// of the button pressed, or IdCancel when the dialog was closed.
        /// </summary>
        public int Show(IntPtr owner)
        {
            int result = IdCancel;
            using (Form form = new Form())
            using (Font instructionFont = new Font(form.Font.FontFamily, form.Font.Size * 1.25f, FontStyle.Bold))
            {
                form.Text = WindowTitle ?? string.Empty;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = owner == IntPtr.Zero;
                form.StartPosition = owner == IntPtr.Zero ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                FlowLayoutPanel content = new FlowLayoutPanel
                {
                    Location = new Point(12, 12),
                    FlowDirection = FlowDirection.TopDown,
                    WrapContents = false,
                    AutoSize = true,
                };
                AddText(content, MainInstruction, instructionFont);
                AddText(content, ContentText, null);
                AddText(content, ExpandedText, null);
                AddText(content, FooterText, null);

                FlowLayoutPanel buttonRow = new FlowLayoutPanel
                {
                    FlowDirection = FlowDirection.LeftToRight,
                    WrapContents = false,
                    AutoSize = true,
                    Anchor = AnchorStyles.Right,
                    Margin = new Padding(0, 12, 0, 0),
                };
                List<TaskDialogButton> buttons = Buttons.Count > 0 ? Buttons : new List<TaskDialogButton> { new TaskDialogButton(IdOk, "OK") };
                foreach (TaskDialogButton button in buttons)
                {
                    Button control = new Button { Text = button.Text };
                    control.Size = new Size(TextRenderer.MeasureText(button.Text, control.Font).Width + 24, 28);
                    int id = button.Id;
                    control.Click += (sender, e) =>
                    {
                        result = id;
                        form.Close();
                    };
                    if (id == DefaultButton)
                    {
                        form.AcceptButton = control;
                        form.Shown += (sender, e) => control.Focus();
                    }
                    if (id == IdCancel)
                    {
                        form.CancelButton = control;
                    }
                    buttonRow.Controls.Add(control);
                }
                content.Controls.Add(buttonRow);
                form.Controls.Add(content);
                // Sized from the content: Mono's auto-sized forms cut off the last row.
                content.AutoSize = false;
                content.Size = new Size(content.GetPreferredSize(Size.Empty).Width, 1000);
                content.PerformLayout();
                content.Height = buttonRow.Bottom + buttonRow.Margin.Bottom;
                form.ClientSize = new Size(content.Width + 24, content.Height + 24);

                form.Load += (sender, e) => Callback?.Invoke(new ActiveTaskDialog(form.Handle), new TaskDialogCallbackArgs(TaskDialogNotification.Created), null);
                if (owner == IntPtr.Zero)
                {
                    form.ShowDialog();
                }
                else
                {
                    form.ShowDialog(new OwnerWindow(owner));
                }
            }
            return result;
        }

        private static void AddText(Control parent, string text, Font font)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Label label = new Label
            {
                Text = text,
                AutoSize = true,
                MaximumSize = new Size(TextWidth, 0),
                Margin = new Padding(0, 0, 0, 8),
            };
            if (font != null)
            {
                label.Font = font;
            }
            parent.Controls.Add(label);
        }

        private sealed class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
