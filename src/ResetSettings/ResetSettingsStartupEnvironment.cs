/*
 * Extends the mutex startup environment with the local root folder, a reset logger and a check for
 * whether the product has ever been run.
 */
using Autodesk.AutoCAD.ValraTro;
using Autodesk.AutoCAD.CustomMigrator;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.ResetSettings;

public class ResetSettingsStartupEnvironment : MutexStartupEnvironment
{
    public string LocalUserRootFolder { get; protected set; }

    /// <remarks>
    /// Sets this.Logger = new ResetSettingsLogger(this.MigrationFolder);
    /// </remarks>
    public override void BuildEnvironment() {
        // Runs first so that ProductRegRootKey and MigrationFolder, read below, are filled in.
        base.BuildEnvironment();

        this.LocalUserRootFolder = MigUtil.GetLocalRootFolder(this.ProductRegRootKey);

        this.Logger = new ResetSettingsLogger(this.MigrationFolder);
    }

    /// <summary>
    /// to indicate that whether the product has been run in the past.
    /// </summary>
    public bool ProductHasBeenRun {
        // True only when the product key exists, opens, and has a MiniDump subkey holding a
        // SessionStartCount value; a missing key or value at any step returns false.
        get {
            if (!this.ProductRegRootKeyExists)
                return false;

            string regPath = MigUtil.StripWOWFromCURegKey(this.ProductRegRootKey);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath)) {
                if (!MigUtil.Verify(key != null))
                    return false;
                using (var minidumpKey = key.OpenSubKey("MiniDump")) {
                    if (minidumpKey == null) return false;
                    if (minidumpKey.GetValue("SessionStartCount") == null) return false;
                }
            }
            return true;
        }
    }

    public ResetSettingsLogger Logger { get; protected set; }
}
