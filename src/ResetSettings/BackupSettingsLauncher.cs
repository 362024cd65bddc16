/*
 * Builds the backup zip taken before a settings reset by reusing the export-settings flow with
 * reset-specific overrides. A static table of file names and extensions decides what is left out.
 * The reset environment and dialog helper passed in supply the two root folders and the retry
 * dialog. The zip must be saved outside both roots, since they are about to be wiped, and the
 * loose-file pass walks those same roots. Success and failure messages are silenced so the calling
 * reset launcher reports the outcome itself.
 */
using System;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.ImportExportSettings;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace Autodesk.AutoCAD.ResetSettings;

class BackupSettingsLauncher : ExportSettingsLauncher {
    /// <summary>
    /// Keys are matched against both a file's lowercased extension, with its leading dot, and its
    /// lowercased name, so one table holds both kinds of entry; for example 'Cache.TMP' is skipped
    /// through '.tmp'.
    /// </summary>
    static BackupSettingsLauncher() {
        ExcludedFiles = new StringDictionary();
        // Skip the ResetSettings files
        ExcludedFiles.SafeAdd("ResetSettiings.xml", string.Empty);
        ExcludedFiles.SafeAdd("migration.xsl", string.Empty);
        ExcludedFiles.SafeAdd("BackupSettings.xml", string.Empty);
        ExcludedFiles.SafeAdd("BackupSettings.log", string.Empty);
        ExcludedFiles.SafeAdd("migration.xsl", string.Empty);
        ExcludedFiles.SafeAdd("migrationdatafile.xml", string.Empty);
        // Skip the "dump" files;
        ExcludedFiles.SafeAdd(".tmp", string.Empty);
        ExcludedFiles.SafeAdd(".err", string.Empty);
        ExcludedFiles.SafeAdd(".cache", string.Empty);
        // Autocad 2008
        ExcludedFiles.SafeAdd("support.cdc", string.Empty);
        // Autocad Map 3d
        ExcludedFiles.SafeAdd(".cfg", string.Empty);
        ExcludedFiles.SafeAdd(".dhlp", string.Empty);
        ExcludedFiles.SafeAdd(".mnr", string.Empty);
    }

    public BackupSettingsLauncher(ResetSettingsStartupEnvironment resetSettingsEnv,
        ResetSettingsTaskDlgUtil taskDlgUtil, bool silentMode,
        ValraTro.ExportSettingsArg backupSettings)
        : base(false, silentMode, backupSettings) {
        this.ResetSettingsEnv = resetSettingsEnv;
        this.TaskDlgUtil = taskDlgUtil;
    }

    // Use same resources as ExportSettingsLauncher.
    // Tailored locally if needed.
    internal ResetSettingsStartupEnvironment ResetSettingsEnv { get; set; }
    internal ResetSettingsTaskDlgUtil TaskDlgUtil { get; set; }

    static StringDictionary ExcludedFiles { get; set; }

    /// <summary>
    /// Replaces the logger built by the base step with a backup logger writing to the migration
    /// folder; when the environment isn't an ImportExportSettingsStartupEnvironment, the base
    /// logger stays.
    /// </summary>
    protected override void OnStartUpEnvironmentBuilt() {
        base.OnStartUpEnvironmentBuilt();

        var bkStartupEnv = StartupEnv as ImportExportSettingsStartupEnvironment;
        if (bkStartupEnv != null)
            bkStartupEnv.Logger = new ValraTro.BackupSettingsLogger(StartupEnv.MigrationFolder);
    }

    /// <summary>
    /// Turns network files off without asking and returns true so the export goes on.
    /// </summary>
    protected override bool AskForIncludeNetworkedFilesOption() {
        // Do not include in reset settings backups
        IncludeNetworkFiles = false;
        return true;
    }

    /// <summary>
    /// Loops until the chosen zip path starts with neither root, compared case-insensitively. For
    /// example, a root of C:\Profile\Roaming rejects c:\profile\roaming\b.zip and shows the
    /// select-different-folder dialog before asking again. A false from the base prompt ends the
    /// loop and returns false.
    /// </summary>
    protected override bool AskForExportedZIPFileName(string dialogTitleOverride) {
        bool validFileName = false;
        while (!validFileName) {
            if (!base.AskForExportedZIPFileName(ValraTro.LocalResources.GetString("BACKUP_SETTINGS_TITLE")))
                return false;
            validFileName = true; // Invalid only when inside a folder that gets reset, ask again.
            foreach (string invalidFolder in new string[] {
                this.ResetSettingsEnv.RoamingRootFolder,
                this.ResetSettingsEnv.LocalUserRootFolder}) {
                if (this.ExportedZIPFileName.StartsWith(invalidFolder, StringComparison.InvariantCultureIgnoreCase)) {
                    validFileName = false;
                    break;
                }
            }
            if (!validFileName)
                this.TaskDlgUtil.ShowFilesSelectDifferentFolderDialog();
        }
        return true;
    }

    protected override void AddLooseFilesToZip() {
        foreach (var folder in new string[] {
            this.ResetSettingsEnv.LocalUserRootFolder,
            this.ResetSettingsEnv.RoamingRootFolder}) {
            if (!IncludeNetworkFiles && MigUtil.IsNetworkPath(folder))
                continue;
            // Walks every file under each root recursively. A file is added only if it is outside
            // the sync folder, not excluded and not empty, and it is listed as a loose file only
            // when addFileToZip returns 0.
            foreach (var file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories)) {
                // Skip Customization Sync folder
                if (file.StartsWith(StartupEnv.CustomizationSyncFolder, StringComparison.InvariantCultureIgnoreCase))
                    continue;
                string ext = Path.GetExtension(file).ToLower();
                string name = Path.GetFileName(file).ToLower();
                if (ExcludedFiles.ContainsKey(ext) || ExcludedFiles.ContainsKey(name))
                    continue;
                if (new FileInfo(file).Length <= 0)
                    continue;
                if (StartupEnv.ThisProduct.zipInt.addFileToZip(file) == 0)
                    StartupEnv.ThisProduct.dataFile.LooseFiles.Add(file);
            }
        }
    }

    /// <summary>
    /// Left empty; ResetSettingsLauncher shows its own confirmation, which includes the backup
    /// path.
    /// </summary>
    protected override void ShowSuccessMessageToUser() {
        // Do no show confirm dialog from this export settings
    }

    protected override void ShowFailureMessageToUser(SystemException ex) {
        // Do no show export failed dialog from this export settings
    }
}
