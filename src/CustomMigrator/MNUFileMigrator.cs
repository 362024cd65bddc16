using System;
using System.IO;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.MNUParser;
using Autodesk.AutoCAD.ValraTro;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Converts a legacy menu (.mnu/.mns) file of the source release into a customization file
    /// in the target release's roaming support folder.
    /// </summary>
    public class MNUFileMigrator
    {
        /// <summary>
        /// The log a menu file migrator writes to when it is given none.
        /// </summary>
        public static IFileLog _logger;

        private readonly IFileLog m_logger;

        /// <summary>
        /// Finds the legacy menu of the name: the .mns (which holds the user's changes) before
        /// the .mnu; a name without folder is looked for in the source release's support folders.
        /// </summary>
        public MNUFileMigrator(string menuFile, IFileLog logger)
        {
            m_logger = logger ?? _logger;
            OriginalSource = FindMenuSource(menuFile);
        }

        /// <summary>
        /// The menu file found for the given name, or null.
        /// </summary>
        public string OriginalSource { get; private set; }

        /// <summary>
        /// The customization file written by ConvertToCUIx.
        /// </summary>
        public string TargetCUIPath { get; private set; }

        /// <summary>
        /// True when the converted file holds menus and is to be loaded: as a partial file of the
        /// target's main customization file, or as the main file itself.
        /// </summary>
        public bool LoadTarget { get; private set; }

        /// <summary>
        /// Converts the menu. The file is named after the menu, with "_mnu" added when that name
        /// is the one of the target's main customization file. A main menu is then added as a
        /// partial file to the target profile's main customization file, or becomes the main file
        /// when the target has none.
        /// </summary>
        /// <param name="isMainMenu">True for the main menu, false for a partial one.</param>
        public void ConvertToCUIx(ProfileMigrator profileMigrator, string productRegKey, bool isMainMenu)
        {
            // Support file names are built from the lower-case product id (as for acad.lin).
            string productId = profileMigrator.DestProdInfo.m_productId.ToLowerInvariant();
            string targetProfile = ReleaseToReleaseMigrator.CurrentTargetProfilePath;
            string mainCuiFile = null;
            using (RegistryKey genConfig = OpenTargetGeneralConfiguration(targetProfile, false))
            {
                mainCuiFile = MigUtil.GetSafeRegString(genConfig, "MenuFile");
            }
            if (string.IsNullOrEmpty(mainCuiFile) || !File.Exists(mainCuiFile))
            {
                mainCuiFile = Migrator.FindFirstDefaultSupportFile(true, productId + CustomizationSection.EXTENSION_OPC, productRegKey);
            }

            string name = Path.GetFileNameWithoutExtension(OriginalSource);
            string supportDir = Path.Combine(productRegKey.GetRoamableRootFolder(), "Support");
            TargetCUIPath = Path.Combine(supportDir, name + CustomizationSection.EXTENSION_OPC);
            string mainName = mainCuiFile != null ? Path.GetFileName(mainCuiFile) : productId + CustomizationSection.EXTENSION_OPC;
            if (string.Equals(Path.GetFileName(TargetCUIPath), mainName, StringComparison.OrdinalIgnoreCase))
            {
                TargetCUIPath = Path.Combine(supportDir, name + "_mnu" + CustomizationSection.EXTENSION_OPC);
            }

            MenuFile menu = MenuFile.Read(OriginalSource);
            menu.SaveAsCustomizationFile(TargetCUIPath);
            LoadTarget = !menu.IsEmpty;

            string logMessage = string.Format(LocalResources.GetString("LOG_MENU_FILE_CONVERTED"),
                OriginalSource, TargetCUIPath, menu.PopMenuCount, menu.ToolbarCount);
            MigUtil.Log(m_logger, LogOperation.Information, LogCategory.Change, logMessage);
            string profile = ProfileName(targetProfile);
            if (profile != null)
            {
                SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
            }

            if (!isMainMenu || !LoadTarget)
            {
                return;
            }
            if (mainCuiFile != null && File.Exists(mainCuiFile))
            {
                var mainSection = new CustomizationSection(mainCuiFile);
                bool listed = false;
                foreach (string partial in mainSection.PartialCuiFiles)
                {
                    listed |= string.Equals(Path.GetFileName(partial), Path.GetFileName(TargetCUIPath), StringComparison.OrdinalIgnoreCase);
                }
                if (!listed)
                {
                    mainSection.PartialCuiFiles.Add(TargetCUIPath);
                    mainSection.Save();
                }
                SetMenuFile(targetProfile, mainCuiFile, profile);
            }
            else
            {
                SetMenuFile(targetProfile, TargetCUIPath, profile);
            }
        }

        /// <summary>
        /// Points the target profile's main menu at the file.
        /// </summary>
        private void SetMenuFile(string targetProfile, string menuFile, string profile)
        {
            using (RegistryKey genConfig = OpenTargetGeneralConfiguration(targetProfile, true))
            {
                if (genConfig == null)
                {
                    return;
                }
                genConfig.SetValue("MenuFile", menuFile);
            }
            string logMessage = string.Format(LocalResources.GetString("LOG_MENU_FILE_CHANGE"), menuFile);
            m_logger.LogXMLElement(LogOperation.Information, LogCategory.Change, logMessage);
            if (profile != null)
            {
                SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Warning, SummaryReportLogCategory.CuiFileForMenu, menuFile);
            }
        }

        private static RegistryKey OpenTargetGeneralConfiguration(string targetProfile, bool writable)
        {
            if (string.IsNullOrEmpty(targetProfile))
            {
                return null;
            }
            return Registry.CurrentUser.OpenSubKey(targetProfile.StripWOWFromCURegKey() + "\\General Configuration", writable);
        }

        /// <summary>
        /// The profile name at the end of a "...\Profiles\&lt;name&gt;" key, or null.
        /// </summary>
        private static string ProfileName(string profileKey)
        {
            const string marker = "\\Profiles\\";
            int index = profileKey == null ? -1 : profileKey.LastIndexOf(marker, StringComparison.OrdinalIgnoreCase);
            return index < 0 ? null : profileKey.Substring(index + marker.Length);
        }

        private static string FindMenuSource(string menuFile)
        {
            if (string.IsNullOrEmpty(menuFile))
            {
                return null;
            }
            string basePath = menuFile;
            string extension = Path.GetExtension(menuFile).ToLowerInvariant();
            if (extension == ".mnu" || extension == ".mns" || extension == ".mnc" || extension == ".cui")
            {
                basePath = Path.ChangeExtension(menuFile, null);
            }
            if (!Path.IsPathRooted(basePath))
            {
                ReleaseToReleaseMigrator migrator = ReleaseToReleaseMigrator._theR2RMigrator;
                if (migrator == null || migrator.Migrator.SourceProdInfo == null)
                {
                    return null;
                }
                ProductInfo source = migrator.Migrator.SourceProdInfo;
                foreach (string menuExtension in new[] { ".mns", ".mnu" })
                {
                    string found = Migrator.FindFirstDefaultSupportFile(source.isAcad, basePath + menuExtension, source.m_regRootKey);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            foreach (string candidate in new[] { basePath + ".mns", basePath + ".mnu" })
            {
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
