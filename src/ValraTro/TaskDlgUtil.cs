using System;
using System.Collections.Generic;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Shows task dialogs defined in a dialog resource, filling the values of Dictionary into
    /// their texts.
    /// </summary>
    public abstract class TaskDlgUtil
    {
        /// <param name="taskDialogsUri">The resource that defines the dialogs.</param>
        protected TaskDlgUtil(Uri taskDialogsUri)
        {
            TaskDialogsUri = taskDialogsUri;
        }

        protected Uri TaskDialogsUri { get; private set; }

        /// <summary>
        /// Values filled into the dialog texts by key, such as "ProductName".
        /// </summary>
        public Dictionary<string, string> Dictionary { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Shows the dialog of the key and returns the id of the button pressed.
        /// </summary>
        public int ShowTaskDialog(string taskDialogKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Called by the dialog on its notifications; returns whether the dialog closes.
        /// </summary>
        protected abstract bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);
    }
}
