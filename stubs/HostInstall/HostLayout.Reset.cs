// The reset's part of the host installation stand-in: user files of the newer release for every
// branch of the wipe and of its backup (plain, read-only, excluded, empty, synchronized).
using System.IO;

namespace HostInstall
{
    public partial class HostLayout
    {
        /// <summary>Folder of the roaming root that the reset spares (the Customization Sync folder).</summary>
        public const string CustomizationSyncFolderName = "Customization Sync";
        /// <summary>A file in the Customization Sync folder: neither deleted nor backed up.</summary>
        public const string ResetSyncedFile = "SyncedSettings.xml";
        /// <summary>A roaming Support file that is deleted and backed up.</summary>
        public const string ResetUserFile = "ResetUser.lsp";
        /// <summary>A read-only roaming Support file that is deleted and backed up.</summary>
        public const string ResetReadOnlyFile = "ResetReadOnly.mnl";
        /// <summary>A roaming Support file whose extension the backup leaves out; deleted.</summary>
        public const string ResetTempFile = "ResetSession.tmp";
        /// <summary>An empty file in the roaming root that the backup leaves out; deleted.</summary>
        public const string ResetEmptyFile = "ResetEmpty.dat";
        /// <summary>A file in the local root that is deleted and backed up.</summary>
        public const string ResetLocalFile = "ResetLocal.ini";
        /// <summary>A local Support file whose extension the backup leaves out; deleted.</summary>
        public const string ResetLocalConfigFile = "ResetGraphics.cfg";

        partial void AddResetFiles()
        {
            Release r = Newer;
            string roamingSupport = Path.Combine(r.RoamingDir, "Support");
            WriteFile(Path.Combine(roamingSupport, ResetUserFile), "(princ)\n");
            string readOnly = Path.Combine(roamingSupport, ResetReadOnlyFile);
            WriteFile(readOnly, "(princ \"read-only\")\n");
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);
            WriteFile(Path.Combine(roamingSupport, ResetTempFile), "session\n");
            WriteFile(Path.Combine(r.RoamingDir, ResetEmptyFile), "");
            WriteFile(Path.Combine(r.RoamingDir, CustomizationSyncFolderName, ResetSyncedFile), "<Sync />\n");
            WriteFile(Path.Combine(r.LocalDir, ResetLocalFile), "[Local]\nLast=1\n");
            WriteFile(Path.Combine(r.LocalDir, "Support", ResetLocalConfigFile), "[Graphics]\n");
        }
    }
}
