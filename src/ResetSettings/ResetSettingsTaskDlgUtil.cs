/*
 * Shows the reset feature's task dialogs, loaded by key from a XAML resource, and returns the
 * pressed button as ExitOption. A callback clears the small window icons when each dialog is
 * created.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.ResetSettings;

internal sealed class ResetSettingsTaskDlgUtil : Autodesk.AutoCAD.ValraTro.TaskDlgUtil {

    /// <summary>
    /// The values 1, 2, 6 and 7 match the Win32 OK, Cancel, Yes and No results, so casting the base
    /// result keeps their meaning; 1001 and 1002 are the results of the backup choice.
    /// </summary>
    public enum ExitOption {
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
        Backup = 1001,
        NoBackup = 1002,
    }

    private const uint WM_SETICON = 0x0080;
    private const int ICON_SMALL = 0;
    private const int ICON_SMALL2 = 2;

    [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern
    int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

    static readonly Uri ResetSettingsTaskDlgUrl = new Uri("/ValraTro;component/ResetSettings/Taskdialogs.xaml", UriKind.Relative);

    public ResetSettingsTaskDlgUtil()
        : base(ResetSettingsTaskDlgUrl) { }

    /// <summary>
    /// Sending WM_SETICON with a zero handle for ICON_SMALL and ICON_SMALL2 removes the small icons
    /// from the dialog window.
    /// </summary>
    protected override bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object mpCallbackData) {
        if (args.Notification == TaskDialogNotification.Created) {
            SendMessage(taskDialog.Handle, WM_SETICON, ICON_SMALL, 0);
            SendMessage(taskDialog.Handle, WM_SETICON, ICON_SMALL2, 0);
        }
        return false;
    }

    /// <summary>
    /// Hides the base method to cast its integer result to ExitOption.
    /// </summary>
    new public ExitOption ShowTaskDialog(string taskDlgKey) {
        return (ExitOption)base.ShowTaskDialog(taskDlgKey);
    }

    public void ShowNoSettingToResetDialog() {
        this.ShowTaskDialog("TaskDialog_NoSettingsToReset");
    }

    internal void ShowProductInRunningDialog() {
        this.ShowTaskDialog("TaskDialog_ProductIsRunning");
    }

    public ExitOption ShowRequestForBackupDialog() {
        return this.ShowTaskDialog("TaskDialog_RequestForBackup");
    }

    public ExitOption ShowBackupFailedDialog() {
        return this.ShowTaskDialog("TaskDialog_BackupFailed");
    }

    public void ShowConfirmWithBackupDialog(string backupFileName) {
        // Set through the indexer, so repeated calls overwrite the path instead of adding a second
        // entry.
        this.Dictionary["BackupFilePath"] = backupFileName;
        this.ShowTaskDialog("TaskDialog_ConfirmWithBackup");
    }

    public void ShowConfirmWithoutBackupDialog() {
        this.ShowTaskDialog("TaskDialog_ConfirmWithoutBackup");
    }

    public ExitOption ShowFailureDialog() {
        return this.ShowTaskDialog("TaskDialog_Failure");
    }

    public ExitOption ShowFilesNotDeletedDialog() {
        return this.ShowTaskDialog("TaskDialog_FilesNotDeleted");
    }

    public void ShowFilesSelectDifferentFolderDialog() {
        this.ShowTaskDialog("TaskDialog_SelectDifferentFolder");
    }
}
