/*
 * Runs the settings reset: it checks that the product is idle and has been run before, optionally
 * backs up settings through BackupSettingsLauncher, then deletes the product's current-user
 * registry tree and the files under its local and roaming root folders, and finally relaunches the
 * product. Shared flags carry results between steps: IsBackupProvided and BackupFilePath go from
 * the backup to the confirmation dialog, and FilesNotAllDeleted goes from the deletion walk to the
 * closing dialog. SilentMode skips every dialog or replaces it with a fixed choice, and the XML
 * log opened in LaunchImp is finalized in its finally block.
 */
using System;
using Autodesk.AutoCAD.ValraTro;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.ImportExportSettings;
using Microsoft.Win32;
using System.IO;
using System.Security.Principal;
using static Autodesk.AutoCAD.ResetSettings.ResetSettingsTaskDlgUtil;

namespace Autodesk.AutoCAD.ResetSettings;

public class ResetSettingsLauncher : FeatureLauncher
{
    /// <summary>
    /// Silent mode and backup settings are passed in; every other flag starts cleared until a
    /// backup or wipe sets it.
    /// </summary>
    public ResetSettingsLauncher(bool silentMode, ExportSettingsArg backupSettings) {
        this.StartupEnv = new ResetSettingsStartupEnvironment();
        this.TaskDlgUtil = new ResetSettingsTaskDlgUtil();
        this.IsBackupProvided = false;
        this.BackupFilePath = string.Empty;
        this.FilesNotAllDeleted = false;
        // set silentmode only when provided by trigger from other process.
        this.SilentMode = silentMode;
        // a ref is setted when provided by trigger from other process after the other process has provide the backup file.
        this.BackupSettings = backupSettings;
    }

    private ResetSettingsTaskDlgUtil TaskDlgUtil { get; set; }
    bool IsBackupProvided { get; set; }
    string BackupFilePath { get; set; }
    bool FilesNotAllDeleted { get; set; }
    bool SilentMode { get; set; }
    ExportSettingsArg BackupSettings { get; set; }

    /// <summary>
    /// Narrows the base environment to the reset type; the getter returns null if another type was
    /// stored.
    /// </summary>
    ResetSettingsStartupEnvironment StartupEnv
    {
        get { return base.StartupEnv as ResetSettingsStartupEnvironment; }
        set { base.StartupEnv = value; }
    }

    private LogHelper LogHelper { get; set; }

    /// <summary>
    /// Fills the dialog dictionary first so the two refusal dialogs below can show the feature and
    /// product names; either refusal stops the launch.
    /// </summary>
    protected override bool CheckPrerequisite() {
        this.InitTaskDialogUtil();
        // check if the product is running is only necessary to reset Settings path.
        if (this.StartupEnv.ProductIsRunning) {
            ShowProductInRunning();
            return false;
        }

        if (!this.StartupEnv.ProductHasBeenRun) {
            ShowNoSettingToReset();
            return false;
        }
        
        return true;
    }

    private void ShowNoSettingToReset() {
        if (!SilentMode)
            this.TaskDlgUtil.ShowNoSettingToResetDialog();
    }

    private void ShowProductInRunning() {
        if (!SilentMode)
            this.TaskDlgUtil.ShowProductInRunningDialog();
    }

    protected override void OnStartUpEnvironmentBuilt() {
        base.OnStartUpEnvironmentBuilt();

        // LaunchImp and the backup and wipe steps all log through this helper, so it must exist
        // before they run.
        this.LogHelper = new LogHelper(this.StartupEnv.Logger);
    }

    protected override LaunchResult LaunchImp() {
        try {
            // If the XML log cannot start, it is still finalized, and the launch reports Failed
            // before anything changes.
            if (!this.StartupEnv.Logger.LogXMLInitialize()) {
                this.StartupEnv.Logger.LogXMLFinalize();
                return LaunchResult.Failed;
            }

            this.LogHelper.LogUsage("ResetSettings");
            this.LogHelper.LogStartSection(LogSection.Product);
            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_HEADER_1"), this.StartupEnv.ProductName, MigUtil.GetExecutingAssemblyFileVersion());
            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_HEADER_2"), DateTime.Now.ToString());
            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_HEADER_3"), this.StartupEnv.ProductName);
            this.LogHelper.LogEndSection();

            if (this.SilentMode) {
                // Silent mode backs up only when a zip name was supplied; with null settings or an
                // empty name, the reset goes on without a backup. A cancelled backup returns
                // Succeeded without wiping anything.
                if (this.BackupSettings != null && this.BackupSettings.ExportZipFileName != "" && this.BackupSettings.ExportZipFileName != null) {
                    // backup the profile.
                    if (!this.BackupUserSettings())
                        return LaunchResult.Succeeded;
                }
                // otherwise does not backup.
            }
            else {
                // show dialog to let the user decides backup or not.
                ExitOption result = this.TaskDlgUtil.ShowRequestForBackupDialog();
                this.LogHelper.LogMessage("User selected: {0}.", result.ToString());

                // Cancel and a refused backup both end with Succeeded and nothing changed; only an
                // unexpected dialog result reports Failed.
                switch (result) {
                    case ExitOption.Cancel:
                        return LaunchResult.Succeeded;
                    case ExitOption.Backup:
                        // also returns if can't backup.
                        if (!this.BackupUserSettings())
                            return LaunchResult.Succeeded;
                        break;
                    case ExitOption.NoBackup:
                        break;
                    default:
                        return LaunchResult.Failed;
                }
            }
            // A failed wipe still returns Succeeded after the failure dialog or log entry, and the
            // product is not relaunched.
            if (!this.WipeOutUserSettings()) {
                OnResetSettingsFailed();
                return LaunchResult.Succeeded;
            }

            if (this.FilesNotAllDeleted) {
                this.OnFileNotAllDeleted();
            }
            else {
                this.LogHelper.LogMessage("Reset Settings succeeded without errors.");
                this.ShowConfirm();
            }

            // disable migration check for next launch.
            Environment.SetEnvironmentVariable("ValraTro_SuppressMigration",
                "true", EnvironmentVariableTarget.Process);

            // Only runs after a wipe: records the reset for the usage data.
            logResetDAP();

            // Runs after the process-level variable is set, so a child process started from here
            // inherits it; it is not written to the user's persistent environment.
            this.LaunchProduct();
            return LaunchResult.Succeeded;
        }
        finally {
            // Runs on every exit path, including paths that already finalized the log before
            // showing it.
            this.StartupEnv.Logger.LogXMLFinalize();
        }
    }

    /// <summary>
    /// Marks the reset and, when a last migration time is found, buckets the days since then: at
    /// most 1 gives 1, up to 7 gives 7, up to 30 gives 30, and anything longer leaves the value
    /// unset. For example, 3.5 days falls in the second range and sets 7.
    /// </summary>
    private void logResetDAP() {
        DAPModule.ExecutedReset = true;
        DateTime lastMigTime;
        if (MigrationDataIni.GetLastMigrationTime(
                    this.StartupEnv.RoamingRootFolder,
                    out lastMigTime)) {
            TimeSpan deltaTime = DateTime.Now - lastMigTime;
            if (deltaTime.TotalDays <= 1)
                DAPModule.ResetDaysAfterMigration = 1;
            if (deltaTime.TotalDays > 1 &&
                deltaTime.TotalDays <= 7)
                DAPModule.ResetDaysAfterMigration = 7;
            if (deltaTime.TotalDays > 7 &&
                deltaTime.TotalDays <= 30)
                DAPModule.ResetDaysAfterMigration = 30;
        }
        DAPModule.CheckAcadTargetVersion(this.StartupEnv.ThisProduct);
    }

    /// <summary>
    /// Only a Yes on the failure dialog writes the failure element and opens the log; finalizing
    /// first lets the viewer see the full log. Silent mode always writes the element and finalizes,
    /// with no dialog.
    /// </summary>
    private void OnResetSettingsFailed() {
        if (!this.SilentMode) {
            if (this.TaskDlgUtil.ShowFailureDialog() == ExitOption.Yes) {
                this.LogHelper.Logger.LogXMLElement(LogOperation.Failed,
                    LogCategory.ResetSettingsFailed,
                    "Reset Settings failed!");
                this.StartupEnv.Logger.LogXMLFinalize();
                this.ViewLog();
            }
        }
        else {
            this.LogHelper.Logger.LogXMLElement(LogOperation.Failed,
                LogCategory.ResetSettingsFailed,
                "Reset Settings failed!");
            this.StartupEnv.Logger.LogXMLFinalize();
        }
    }

    /// <summary>
    /// Silent mode logs and finalizes with no dialog; otherwise the log is finalized and opened
    /// only when the user answers Yes.
    /// </summary>
    private void OnFileNotAllDeleted() {
        if (this.SilentMode) {
            this.LogHelper.LogMessage("Reset Settings succeeded but not all files deleted and user chooses to view the log!");
            this.StartupEnv.Logger.LogXMLFinalize();
        }
        else {
            if (this.TaskDlgUtil.ShowFilesNotDeletedDialog() == ExitOption.Yes) {
                this.LogHelper.LogMessage("Reset Settings succeeded but not all files deleted and user chooses to view the log!");
                this.StartupEnv.Logger.LogXMLFinalize();
                this.ViewLog();
            }
            else
                this.LogHelper.LogMessage("Reset Settings succeeded but not all files deleted and user doesn't want to view the log!");
        }
    }

    /// <summary>
    /// The backup path shown comes from BackupUserSettings; silent mode shows neither dialog.
    /// </summary>
    private void ShowConfirm() {
        if (this.IsBackupProvided) {
            if (!this.SilentMode) {
                this.TaskDlgUtil.ShowConfirmWithBackupDialog(this.BackupFilePath);
            }
        }
        else {
            if (!this.SilentMode)
                this.TaskDlgUtil.ShowConfirmWithoutBackupDialog();
        }
    }

    /// <summary>
    /// Any exception from the viewer is swallowed, so a failed log display cannot break the reset
    /// flow.
    /// </summary>
    protected virtual void ViewLog() {
        try {
            this.StartupEnv.Logger.ViewLog();
        }
        catch {
            // eat it, no matter why log failed to show.
        }
    }

    /// <summary>
    /// Seeds the shared dialog dictionary with the feature and product names;
    /// ShowConfirmWithBackupDialog later adds the backup path to the same dictionary.
    /// </summary>
    protected virtual void InitTaskDialogUtil() {
        this.TaskDlgUtil.Dictionary.Add("FeatureName", LocalResources.GetString("FEATURE_NAME_RESET_SETTINGS"));
        this.TaskDlgUtil.Dictionary.Add("ProductName", this.StartupEnv.ProductName);
    }

    #region Backup user settings

    /// <summary>
    /// Runs a nested BackupSettingsLauncher that shares this environment and dialog helper. Returns
    /// false, which stops the reset, when the user cancels or declines to continue after a failure.
    /// Any result other than Cancelled or Failed counts as success and records the zip path for the
    /// confirmation dialog.
    /// </summary>
    protected virtual bool BackupUserSettings() {
        this.LogHelper.LogStartSection(LogSection.BackupUserSettings);

        try {
            var launcher = new BackupSettingsLauncher(this.StartupEnv, this.TaskDlgUtil, this.SilentMode, this.BackupSettings);
            launcher.Launch();
            if (launcher.Result == ExportSettingsLauncher.ExportSettingResult.Cancelled) {
                this.LogHelper.LogMessage("User cancels backup, quit silently");
                return false;
            }

            if (launcher.Result == ExportSettingsLauncher.ExportSettingResult.Failed) {
                this.LogHelper.LogMessage("Backup failed, ask user if wants to continue.");
                this.IsBackupProvided = false;

                return this.ShowBackupFail();
            }

            // Backup succeeded.
            this.LogHelper.LogMessage("Backup succeeded: {0}.", launcher.ExportedZIPFileName);
            this.IsBackupProvided = true;
            this.BackupFilePath = launcher.ExportedZIPFileName;

            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_BACKUP_ZIP_LOCATION"), this.BackupFilePath);
            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_BACKUP_DESC"), this.StartupEnv.ProductName);

            return true;
        }
        finally {
            // Closes the section opened above on every return path.
            this.LogHelper.LogEndSection();
        }
    }

    /// <summary>
    /// After a failed backup, the reset goes on in silent mode; otherwise it goes on only on Yes.
    /// </summary>
    private bool ShowBackupFail() {
        if (this.SilentMode)
            return true;
        return this.TaskDlgUtil.ShowBackupFailedDialog() == ExitOption.Yes;
    }

    #endregion Backup user settings

    #region WipeOutUserSettings actions

    /// <summary>
    /// Both roots must be set before anything is removed. The registry tree goes first, and a
    /// failure there returns false before any file is touched. File deletion failures don't fail
    /// the wipe but set FilesNotAllDeleted.
    /// </summary>
    protected virtual bool WipeOutUserSettings() {
        this.LogHelper.LogStartSection(LogSection.WipeOutUserSettings);

        try {
            if (!MigUtil.Verify(!string.IsNullOrEmpty(this.StartupEnv.RoamingRootFolder) && !string.IsNullOrEmpty(this.StartupEnv.LocalUserRootFolder)))
                return false;

            this.LogHelper.LogMessage("Starting wipe out user settings...");

            // DeleteSubKeyTree throws when the key is missing or cannot be removed, and any
            // exception here fails the wipe.
            try {
                // Cleanup the registry
                Registry.CurrentUser.DeleteSubKeyTree(this.StartupEnv.ProductRegRootKey);

                this.LogHelper.LogMessage("Registry tree was successfully deleted: {0}.", this.StartupEnv.ProductRegRootKey);
            }
            catch (Exception ex) {
                this.LogHelper.LogError(LocalResources.GetString("ERROR_REGISTRY_DELETE"),
                    @"HKEY_CURRENT_USER\" + this.StartupEnv.ProductRegRootKey);
                this.LogHelper.LogMessage("Failed to delete product registry root key due to the exception {0}.", ex.ToString());
                return false;
            }

            // Cleared here so the flag reflects only this wipe.
            this.FilesNotAllDeleted = false;

            foreach (var folder in new string[] { this.StartupEnv.LocalUserRootFolder, this.StartupEnv.RoamingRootFolder }) {
                DeleteFileOneByOne(folder);
            }

            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_RESET_HEADER"));
            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_RESET_REGISTRY"), @"HKEY_CURRENT_USER\" + this.StartupEnv.ProductRegRootKey);
            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_RESET_LOCAL_PROFILE"), this.StartupEnv.ProductName, StartupEnv.LocalUserRootFolder);
            this.LogHelper.LogGeneralInfo(LocalResources.GetString("RS_LOG_RESET_ROAMING"), this.StartupEnv.ProductName, StartupEnv.RoamingRootFolder);

            return true;
        }
        finally {
            this.LogHelper.LogEndSection();
        }

    }

    /// <summary>
    /// Deletes depth first: subfolders, then this folder's files, then the folder itself. The
    /// migration and sync folders are skipped when they appear as direct subfolders, matched by
    /// full path ignoring case. Directory.Delete without recursion removes only an empty folder, so
    /// a folder that still holds a skipped folder, the first-run file or a file that failed to
    /// delete stays, and the exception is only logged.
    /// </summary>
    protected virtual void DeleteFileOneByOne(string folder) {
        if (!Directory.Exists(folder))
            return;

        // Must not delete the Migration folder.
        foreach (string subFolder in Directory.GetDirectories(folder)) {
            if (subFolder.IsEqualNoCase(StartupEnv.MigrationFolder)) {
                this.LogHelper.LogMessage("Migration folder is skipt: {0}.", this.StartupEnv.MigrationFolder);
                continue;
            }

            if (subFolder.IsEqualNoCase(StartupEnv.CustomizationSyncFolder)) {
                this.LogHelper.LogMessage("Customization Sync folder is skipt: {0}.", this.StartupEnv.CustomizationSyncFolder);
                continue;
            }

            this.DeleteFileOneByOne(subFolder);
        }

        bool anyLockedFile = false;

        foreach (string file in Directory.GetFiles(folder)) {
            try {
                if (file.IsEqualNoCase(Program.DAPFirstRunFile()))
                    continue; // Skip this first run file.
                FileInfo fileInfo = new FileInfo(file);
                // The read-only flag is cleared first because FileInfo.Delete refuses to delete
                // read-only files.
                if (fileInfo.IsReadOnly)
                    fileInfo.IsReadOnly = false;
                fileInfo.Delete();

                this.LogHelper.LogMessage("File is deleted: {0}.", file);
            }
            catch (Exception ex) {
                // Any failure marks both this folder, so it isn't removed, and the whole wipe, so
                // the files-not-deleted dialog appears.
                anyLockedFile = true;
                this.FilesNotAllDeleted = true;
                this.LogHelper.LogError(LocalResources.GetString("ERROR_FILE_DELETE"), ex.Message);
            }
        }

        if (!anyLockedFile) {
            // May fail to delete if there is a command prompte pointing to the folder.
            try {
                Directory.Delete(folder);
                this.LogHelper.LogMessage("Directory is deleted: {0}.", folder);
            }
            catch (Exception ex) { // no matter why
                this.LogHelper.LogMessage("Directory is not deleted: {0}", ex.Message);
            }
        }
    }

    #endregion

    /// <summary>
    /// Delegates to the environment, after the wipe and closing dialog.
    /// </summary>
    protected virtual void LaunchProduct() {
        this.StartupEnv.LaunchProduct();
    }
}
