/*
 * Asks the vertical migration manager, by method name, for a reset launcher; the result is null
 * when the returned object is not a ResetSettingsLauncher.
 */
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ResetSettings;

static class VerticalMigratorManagerExtensionMethods {
    public static ResetSettingsLauncher GetResetSettingsLauncher(this VerticalMigratorManager verMgr, bool silentMode, ValraTro.ExportSettingsArg backupSettings) {
        object[] args = new object[] { silentMode, backupSettings };
        object result;
        verMgr.CallVerticalMigration("GetResetSettingsLauncher", args, out result);
        return result as ResetSettingsLauncher;
    }
}
