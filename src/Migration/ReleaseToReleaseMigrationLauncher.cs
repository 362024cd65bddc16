/*
 * Runs a release-to-release migration of user settings from an earlier installed release into this
 * product. The launcher first checks prerequisites: whether the product is running (unless that
 * check is skipped) and whether its registry root key exists. It then reads a process environment
 * variable that can turn the run into a suppression-only step. In silent mode it migrates directly
 * from the given source version. Otherwise it shows the category window, and the migration runs
 * while that window closes. A Help action chooses between compiled help and web-based help, or
 * hands the request to a vertical migration.
 */
using System;
using Autodesk.AutoCAD.ValraTro;
using Autodesk.AutoCAD.CustomMigrator;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using AdMigLib;
using System.Windows.Input;
using System.Windows.Forms.Integration;
using System.Windows;
using Autodesk.AutoCAD.ValraTro.Utilities;

namespace Autodesk.AutoCAD.Migration
{
    public class ReleaseToReleaseMigrationLauncher : FeatureLauncher
    {
        private bool SkipAcadCheck { get; set; }
        private bool SuppressMigration { get; set; }
        private bool SilentMode { get; set; }
        private string FromVersion { get; set; }
        /// <summary>
        /// Hides the base property and casts it with "as", so it reads null unless the base
        /// environment is a MigrationStartupEnvironment; the constructor assigns one so later
        /// accesses get the derived type.
        /// </summary>
        private new MigrationStartupEnvironment StartupEnv
        {
            get { return base.StartupEnv as MigrationStartupEnvironment; }
            set { base.StartupEnv = value; }
        }
        #region ctor
        public ReleaseToReleaseMigrationLauncher(bool bSkipAcadCheck, bool silentMode, string from)
        {
            SkipAcadCheck = bSkipAcadCheck;
            StartupEnv = new MigrationStartupEnvironment();
            SuppressMigration = false;
            SilentMode = silentMode;
            FromVersion = from;
        }
        #endregion

        #region Override methods
        /// <summary>
        /// The running-product check comes first and is bypassed when SkipAcadCheck is set; the
        /// registry-key check always runs, and each failing check shows its own message unless in
        /// silent mode.
        /// </summary>
        protected override bool CheckPrerequisite()
        {
            if (!SkipAcadCheck && !EnsureAutoCADNotRunning())
                return false;

            if (!EnsureProductRegistryRootKeyExists())
                return false;

            return true;
        }

        protected override void OnStartUpEnvironmentBuilt()
        {
            // The base call comes first so the startup environment is complete before the
            // suppression flag is derived.
            base.OnStartUpEnvironmentBuilt();

            if (SkipAcadCheck)
            {
                string suppressMigrationEnvironmentVariable = Environment.GetEnvironmentVariable("ValraTro_SuppressMigration", EnvironmentVariableTarget.Process);

                // The comparison is exact and case-sensitive: "true" suppresses, while "True" or
                // "1" leave migration enabled.
                if (suppressMigrationEnvironmentVariable == "true")
                    SuppressMigration = true;
            }
        }

        protected override LaunchResult LaunchImp()
        {
            // A suppressed run only records suppression under the product's registry root and
            // reports success without migrating anything.
            if (SuppressMigration)
            {
                Migrator.SetMigrationSuppressed(this.StartupEnv.ProductRegRootKey);
                return LaunchResult.Succeeded;
            }

            // Check whether the migration is already done
            if (Migrator.HasMigrated(this.StartupEnv.ProductRegRootKey))
            {
                // If so, ask the user whether they really want to do this
                string txtMessage = string.Format(LocalResources.GetString("NOTICE_ALREADYRUN"), this.StartupEnv.ThisProduct.m_productName);
                // In silent mode no dialog is shown and the migration is repeated; interactively,
                // any answer other than OK ends the launch as a success with no migration.
                if (!SilentMode && MigratorMessageBox.Show(
                    txtMessage,
                    LocalResources.GetString("NOTICE_WARNING"),
                    LocalResources.GetString("UI_TITLE")) != System.Windows.Forms.DialogResult.OK)
                {
                    return LaunchResult.Succeeded;
                }
            }

            var releaseMigrator = new ReleaseToReleaseMigrator(this.StartupEnv, this.SkipAcadCheck);
            // Only the silent path can return Failed, when the requested source version is
            // rejected; the interactive path reports Succeeded whatever the user does in the
            // window.
            if (SilentMode)
            {
                if (!releaseMigrator.SetFromVersion(FromVersion))
                {
                    return LaunchResult.Failed;
                }
                    
                releaseMigrator.Migrate();
            }
            else
            {
                ModernUIEntry(releaseMigrator);
            }
            return LaunchResult.Succeeded;
        }

        private void HelpCommand(ReleaseToReleaseMigrator releaseMigrator)
        {
            // The install folder is taken by cutting the entry assembly path after its last
            // backslash, e.g. "C:\App\mig.exe" gives "C:\App\", and the compiled help name is the
            // product id followed by "_sig.chm".
            string strEntryAssemblyPath = Assembly.GetEntryAssembly().Location;
            string htmHelpID;
            string strHelpFilePath = strEntryAssemblyPath.Substring(0, strEntryAssemblyPath.LastIndexOf("\\", System.StringComparison.Ordinal) + 1) + "help\\" + releaseMigrator.ProdInfo.m_productId + "_sig.chm";
            bool isOffline = false;

            if (File.Exists(strHelpFilePath))
            {
                htmHelpID = "admigrate.htm";
            }
            else
            {
                string localHelpPath = string.Empty;
                // Without the compiled file, the help location is read from the LocalHelpPath
                // value under CadManagerControl\Help beneath the destination product's HKLM root
                // key; a missing key or value leaves the path empty.
                using (RegistryKey hklmKey = Registry.LocalMachine.OpenSubKey(releaseMigrator.Migrator.destProductInfo().m_regRootKey, false))
                {
                    if (hklmKey != null)
                        using (RegistryKey cadManagerControlKey = hklmKey.OpenSubKey(@"CadManagerControl\Help"))
                        {
                            if (cadManagerControlKey != null)
                                localHelpPath = (string)cadManagerControlKey.GetValue("LocalHelpPath", string.Empty);   
                        }
                }

                if (!string.IsNullOrEmpty(localHelpPath))
                {
                    strHelpFilePath = Path.Combine(localHelpPath, "index.html");
                    // A configured folder lacking index.html falls back to index.html in the
                    // install help folder, the same target used when no folder is configured.
                    if (!File.Exists(strHelpFilePath))
                    {
                        strHelpFilePath = Path.Combine(strEntryAssemblyPath.Substring(0, strEntryAssemblyPath.LastIndexOf("\\", System.StringComparison.Ordinal) + 1), "help\\index.html");
                    }
                }
                else
                {
                    strHelpFilePath = Path.Combine(strEntryAssemblyPath.Substring(0, strEntryAssemblyPath.LastIndexOf("\\", System.StringComparison.Ordinal) + 1), "help\\index.html");
                }

                // Web help takes the topic as a query string rather than a compiled-help topic
                // name, and isOffline selects that viewer below.
                htmHelpID = "?contextId=admigrate";
                isOffline = true;
            }

            if (releaseMigrator.VertManager.IsVerticalMigration)
            {
                // A vertical migration receives a null owner, the chosen path and the topic id,
                // and does its own display in place of either viewer.
                object[] args = { null, strHelpFilePath, htmHelpID };
                releaseMigrator.VertManager.CallVerticalMigration("VerticalHelp", args);
            }
            else
            {
                if (!isOffline)
                {
                    System.Windows.Forms.Help.ShowHelp(null, strHelpFilePath, HelpNavigator.Topic, htmHelpID);
                }
                else
                {
                    WebBasedHelp.ShowHelp(strHelpFilePath, htmHelpID);
                }
            }
        }

        private void ModernUIEntry(ReleaseToReleaseMigrator r2rmigrator)
        {
            MainWindow window = new MainWindow();
            MigrationCategoryDataCreator creator = new MigrationCategoryDataCreator(r2rmigrator, window);
            MigrationDataCollection mds = creator.CreateMigrationData();
            // When no category data can be built the window is never shown and doMigrateFinished
            // is not called.
            if (mds == null)
            {
                return;
            }

            window.Loaded += (d, e) => { window.MigrationData = mds; };
            bool bAnyChecked = false;
            window.HelpAction = () => this.HelpCommand(r2rmigrator);

            bool bMigrationDone = false;
            // The migration itself runs inside the Closing handler, before the window disappears,
            // with a wait cursor shown; the captured flags carry the outcome to the Closed
            // handler.
            window.Closing += (d, e) =>
            {
                if (window.DialogResult == true)
                {
                    window.Cursor = System.Windows.Input.Cursors.Wait;
                    bAnyChecked = FillMigrationOptions(window.MigrationData.CurrentMigrationData, r2rmigrator);

                    if (bAnyChecked)
                    {
                        // SourceVersionIndex is used as an index into the list from
                        // getInstalledVersions(false), so both must agree on ordering.
                        var pInfo = r2rmigrator.getInstalledVersions(false)[window.SourceVersionIndex] as ProductInfo;
                        bMigrationDone = r2rmigrator.doMigrate(pInfo, bAnyChecked);
                    }
                }
            };

            window.Closed += (d, e) =>
            {
                // Post-migration steps run only when the dialog was accepted, at least one
                // category was checked and doMigrate reported success.
                if (window.DialogResult == true && bAnyChecked && bMigrationDone)
                {
                    r2rmigrator.doPostMigrate(false, window.Title);
                }
            };

            // Enables keyboard input for a WPF window opened from a Windows Forms message loop; it
            // must precede ShowDialog.
            ElementHost.EnableModelessKeyboardInterop(window);
            window.ShowDialog();
            // Runs after the window closes on every outcome, including cancel.
            r2rmigrator.doMigrateFinished();
        }

        /// <summary>
        /// Copies the checked categories into the migrator's flags, publishes them to DAPModule,
        /// and returns true when at least one flag is set.
        /// </summary>
        private bool FillMigrationOptions(MigrationData data, ReleaseToReleaseMigrator r2rmigrator)
        {
            r2rmigrator.CUIFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_CUI);
            r2rmigrator.MNUMNSFilesCheck = false;
            r2rmigrator.ToolPaletteFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_ToolPalettes);
            r2rmigrator.UserProfilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_UserProfiles);
            // Line types and hatch patterns each drive two flags, the Acad and the User one, from
            // a single category, so both always match.
            r2rmigrator.AcadLineFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_LineTypes);
            r2rmigrator.UserLineFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_LineTypes);
            r2rmigrator.AcadHatchFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_HatchPatterns);
            r2rmigrator.UserHatchFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_HatchPatterns);
            r2rmigrator.AcadPgpFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_CommandAlias);
            r2rmigrator.AcadMyMatLibCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_Materials);
            r2rmigrator.ContentCatalogFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_ContentCatalog);
            r2rmigrator.TemplatesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_Templates);
            r2rmigrator.PlotFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_PlotFiles);
            r2rmigrator.ShapeFilesCheck = data.IsCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_Shapes);

            // The data object holds a subset of the flags: content catalog and the Acad line and
            // hatch flags are not included.
            DAPModule.UIDapData = new ModernUIDapData
            {
                USER_PROFILES_SELECTED = r2rmigrator.UserProfilesCheck,
                CUI_SELECTED = r2rmigrator.CUIFilesCheck,
                TOOLPALETTES_SELECTED = r2rmigrator.ToolPaletteFilesCheck,
                PGP_SELECTED = r2rmigrator.AcadPgpFilesCheck,
                PLOT_FILES_SELECTED = r2rmigrator.PlotFilesCheck,
                TEMPLATES_SELECTED = r2rmigrator.TemplatesCheck,
                USER_HATCH_SELECTED = r2rmigrator.UserHatchFilesCheck,
                USER_LINE_TYPE_SELECTED = r2rmigrator.UserLineFilesCheck,
                USER_SHAPES_SELECTED = r2rmigrator.ShapeFilesCheck,
                MATERIAL_SELECTED = r2rmigrator.AcadMyMatLibCheck
            };

            if (r2rmigrator.CUIFilesCheck)
                return true;
            if (r2rmigrator.MNUMNSFilesCheck)
                return true;
            if (r2rmigrator.ToolPaletteFilesCheck)
                return true;
            if (r2rmigrator.UserProfilesCheck)
                return true;
            if (r2rmigrator.AcadLineFilesCheck)
                return true;
            if (r2rmigrator.UserLineFilesCheck)
                return true;
            if (r2rmigrator.AcadHatchFilesCheck)
                return true;
            if (r2rmigrator.UserHatchFilesCheck)
                return true;
            if (r2rmigrator.AcadPgpFilesCheck)
                return true;
            if (r2rmigrator.AcadMyMatLibCheck)
                return true;
            if (r2rmigrator.ContentCatalogFilesCheck)
                return true;
            if (r2rmigrator.TemplatesCheck)
                return true;
            if (r2rmigrator.PlotFilesCheck)
                return true;
            if (r2rmigrator.ShapeFilesCheck)
                return true;

            return false;
        }
        #endregion

        #region Private methods
        private bool EnsureAutoCADNotRunning()
        {
            // Reads the running state captured in the startup environment, so a product started
            // after that point is not detected here.
            if (this.StartupEnv.ProductIsRunning)
            {
                ShowMessage(string.Format(LocalResources.GetString("NOTICE_ISRUNNING"), this.StartupEnv.ProductName),
                    LocalResources.GetString("UI_TITLE"));
                return false;
            }

            return true;
        }

        private bool EnsureProductRegistryRootKeyExists()
        {
            // The message asks for the product to be run, so a missing root key is treated as the
            // product never having been started.
            if (!this.StartupEnv.ProductRegRootKeyExists)
            {
                ShowMessage(string.Format(LocalResources.GetString("NOTICE_PRODUCT_MUST_BE_RUN"), this.StartupEnv.ProductName),
                    LocalResources.GetString("UI_TITLE"));
                return false;
            }

            return true;
        }

        private void ShowMessage(string message, string title)
        {
            // In silent mode the error is dropped, but callers still get false and the launch
            // stops.
            if (!SilentMode)
            {
                System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }


        #endregion
    }
}
