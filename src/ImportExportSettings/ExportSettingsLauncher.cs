/*
 * Exports the current product's settings into a zip package. CheckPrerequisite stops the launch
 * while the product is running (unless that check is skipped) or when its registry root key is
 * missing, and in the latter case the user is offered a launch of the product. LaunchImp runs
 * ExportCustomizations. It initializes the XML log, writes product info into a fresh migration
 * data file, and takes the network-file option and zip path from dialogs, or from the constructor
 * argument in silent mode. It then fills the zip through the profile and "my settings" migrators,
 * material libraries, loose files and optional vertical hooks, and finally saves the data file and
 * adds it to the zip. The outcome is kept in Result, and the virtual members let subclasses change
 * the prompts, messages and extra zip content.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.AcZipInterface;
using Autodesk.AutoCAD.ValraTro;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.Customization;
using CM = Autodesk.AutoCAD.CustomMigrator;
using Properties = Autodesk.AutoCAD.ValraTro.Properties;

namespace Autodesk.AutoCAD.ImportExportSettings
{
    public class ExportSettingsLauncher : FeatureLauncher
    {
        private bool SkipAcadCheck { get; set; }
        /// <summary>
        /// Comes from the constructor argument in silent mode or from the export dialog otherwise;
        /// it is passed to both migrators and to the material library exporter.
        /// </summary>
        protected bool IncludeNetworkFiles { get; set; }
        /// <summary>
        /// Target zip path. It stays empty until the constructor (silent mode only) or the save
        /// dialog supplies it, and its folder is stored as the next initial export directory.
        /// </summary>
        public string ExportedZIPFileName { get; set; }
        private bool SilentMode { get; set; }

        /// <summary>
        /// Cancelled is the first enum member, so it is also the default before any export runs;
        /// ExportCustomizations resets it to Cancelled and changes it only on completion or on a
        /// SystemException.
        /// </summary>
        public ExportSettingResult Result { get; set; }

        public enum ExportSettingResult
        {
            Cancelled,
            Completed,
            Failed
        }

        /// <summary>
        /// Hides the base property with the import/export type so that DataFile can be reached; the
        /// getter casts with "as", so it yields null if the base holds another environment type.
        /// </summary>
        private new ImportExportSettingsStartupEnvironment StartupEnv
        {
            get
            {
                return base.StartupEnv as ImportExportSettingsStartupEnvironment;
            }
            set
            {
                base.StartupEnv = value;
            }
        }

        /// <summary>
        /// The argument is read only in silent mode. With silentMode false or a null argument,
        /// network files stay excluded and the zip name stays empty until the dialogs fill them in.
        /// </summary>
        public ExportSettingsLauncher(bool bSkipAcadCheck, bool silentMode, ExportSettingsArg exportsettings)
        {
            SkipAcadCheck = bSkipAcadCheck;
            StartupEnv = new ImportExportSettingsStartupEnvironment();
            ExportedZIPFileName = string.Empty;
            SilentMode = silentMode;
            IncludeNetworkFiles = false;
            ExportedZIPFileName = string.Empty;
            if (silentMode && null != exportsettings)
            {
                IncludeNetworkFiles = exportsettings.IncludeNetworkFiles;
                ExportedZIPFileName = exportsettings.ExportZipFileName;
            }
        }

        /// <summary>
        /// Returns false to stop the launch when the product is running (checked only if
        /// bSkipAcadCheck was false) or when its registry root key is missing.
        /// </summary>
        protected override bool CheckPrerequisite()
        {
            if (!SkipAcadCheck)
            {
                if (!EnsureAutoCADNotRunning())
                {
                    return false;
                }
            }
            if (!EnsureProductRegistryRootKeyExists())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The return value does not reflect the export outcome; that outcome is held in Result.
        /// </summary>
        protected override LaunchResult LaunchImp()
        {
            ExportCustomizations();
            return LaunchResult.Succeeded;
        }

        private bool EnsureAutoCADNotRunning()
        {
            if (StartupEnv.ProductIsRunning)
            {
                // The product name fills both placeholders of the notice; in silent mode nothing
                // is shown, but false is still returned.
                ShowMessage(string.Format(LocalResources.GetString("NOTICE_ISRUNNING_IMPORTEXPORT"), StartupEnv.ProductName, StartupEnv.ProductName), StartupEnv.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private bool EnsureProductRegistryRootKeyExists()
        {
            if (!StartupEnv.ProductRegRootKeyExists)
            {
                // Passing true selects the export wording of the launch prompt; false is returned
                // whether or not the product gets started, so the export has to be run again
                // afterwards.
                ImportExportSettings.LaunchProductFirst(StartupEnv.ThisProduct, MigUtil.GetAppInstallDir(StartupEnv.ProductRegRootKey), true);
                return false;
            }
            return true;
        }

        private void ExportCustomizations()
        {
            try
            {
                //flag to record if exporting action is successful or not.
                Result = ExportSettingResult.Cancelled;

                // Returning here inside the try still runs the finally block, which deletes the
                // data file, finalizes the log again and closes any assigned zip; Result stays
                // Cancelled.
                if (!StartupEnv.Logger.LogXMLInitialize())
                {
                    StartupEnv.Logger.LogXMLFinalize();
                    return;
                }

                //check and delete previous migration info if any
                MigUtil.DeleteFile(StartupEnv.DataFile, true);

                //Create the info about the current product
                StartupEnv.Migrator.GetInstalledAppList(StartupEnv.ProductRegRootKey);
                // The data file at StartupEnv.DataFile was deleted just above, so the package
                // records only this run's product info.
                StartupEnv.ThisProduct.m_migrationType = ProductInfo.MigrationType.Export;
                StartupEnv.ThisProduct.dataFile = new DataFile(StartupEnv.DataFile);
                StartupEnv.ThisProduct.dataFile.SetProductInfo(StartupEnv.ThisProduct);

                //show UI to ask if the include network file option needs to be selected or not
                if (!AskForIncludeNetworkedFilesOption())
                {
                    // A cancelled dialog leaves Result as Cancelled and shows no message.
                    return;
                }

                //Show the save file dialog box
                if (!AskForExportedZIPFileName(string.Empty))
                {
                    return;
                }

                // Disposing the form at the end of the block closes it on success or on an
                // exception; the DoEvents calls between steps let pending window messages, such as
                // progress repaints, be processed.
                using (ProgressForm progress = new ProgressForm())
                {
                    if (!SilentMode)
                    {
                        progress.Show();
                    }
                    Application.DoEvents();

                    // Remembers the chosen folder as the next initial directory of the save dialog
                    // before any content is written.
                    Properties.Settings.Default.ExportInitialDirectory = Path.GetDirectoryName(ExportedZIPFileName);

                    //Init the zip file name and export zip
                    StartupEnv.ThisProduct.zipInt = new ZipInterface();
                    // Once zipInt is assigned, the finally block closes it on every exit; the path
                    // is also recorded on the product info.
                    StartupEnv.ThisProduct.zipInt.createZipFile(ExportedZIPFileName);
                    StartupEnv.ThisProduct.m_zipFileName = ExportedZIPFileName;
                    Application.DoEvents();

                    //Extended export
                    if (StartupEnv.VertManager.IsVerticalMigration)
                    {
                        // Vertical hooks are called by name; ZipPreProcess gets the zip path and
                        // registry root key before any content is added.
                        object[] args = { ExportedZIPFileName, StartupEnv.ThisProduct.m_regRootKey };
                        StartupEnv.VertManager.CallVerticalMigration("ZipPreProcess", args);
                        StringDictionary dic = new StringDictionary();
                        object[] args2 = { dic };
                        // VerticalEnvironmentVariables fills the dictionary, and each pair is
                        // added to the product's environment variables, which are written to the
                        // data file after profile migration.
                        StartupEnv.VertManager.CallVerticalMigration("VerticalEnvironmentVariables", args2);
                        if (dic.Count > 0)
                        {
                            foreach (String key in dic.Keys)
                            {
                                StartupEnv.ThisProduct.EnvVars.Add(key, dic[key], true);
                            }
                        }
                    }
                    Application.DoEvents();

                    // Profile rules come from the product-specific ValraTro.xml; this call has the
                    // same signature as the import call, but the two product infos are swapped.
                    CM.ProfileMigrator profileMigrator = new CM.ProfileMigrator(ProductSpecificFilePaths.Instance.GetProductSpecificFilePath("ValraTro.xml"))
                    {
                        IncludeNetworkedFiles = IncludeNetworkFiles
                    };
                    profileMigrator.Migrate(StartupEnv.Migrator.destProductInfo(),
                                            StartupEnv.ThisProduct,
                                            StartupEnv.ProductRegRootKey,
                                            StartupEnv.Logger);
                    Application.DoEvents();

                    // Runs after the profile migrator, so the data file gets the environment
                    // variables, including any added by the vertical hook.
                    StartupEnv.ThisProduct.dataFile.SetSourceVariables(StartupEnv.ThisProduct.EnvVars);
                    Application.DoEvents();

                    MySettingsMigrator ms = new MySettingsMigrator
                    {
                        IncludeNetworkedFiles = IncludeNetworkFiles
                    };
                    ms.Migrate(StartupEnv.Migrator.destProductInfo(),
                               StartupEnv.ThisProduct,
                               StartupEnv.ProductRegRootKey,
                               StartupEnv.Logger);
                    Application.DoEvents();

                    //Export the material libraries to the zip file
                    AddMaterialLibrariesToZip();
                    Application.DoEvents();

                    //Export the loose files
                    AddLooseFilesToZip();

                    if (StartupEnv.VertManager.IsVerticalMigration)
                    {
                        // ZipPostProcess runs after all package content is added and before the
                        // data file is saved and appended.
                        StartupEnv.VertManager.CallVerticalMigration("ZipPostProcess", null);
                    }
                    Application.DoEvents();

                    //now save the data file
                    StartupEnv.ThisProduct.dataFile.Save();

                    //Now add the Migration data file to the zip file
                    StartupEnv.ThisProduct.zipInt.addFileToZip(StartupEnv.ThisProduct.dataFile.FileName);
                }

                //Operation successful
                Result = ExportSettingResult.Completed;
                // Reached only when every step above returned without a SystemException.
                ShowSuccessMessageToUser();
            }
            catch (System.SystemException exception)
            {
                // Only SystemException is caught; other exception types propagate after the
                // finally block has run.
                Result = ExportSettingResult.Failed;
                ShowFailureMessageToUser(exception);
            }
            finally
            {
                //delete any stale copy of the migration data file
                MigUtil.DeleteFile(StartupEnv.DataFile, false);

                StartupEnv.Logger.LogXMLFinalize();

                // Closing here follows the addition of the data file; the null check skips closing
                // when no ZipInterface has been assigned.
                if (null != StartupEnv.ThisProduct.zipInt)
                {
                    StartupEnv.ThisProduct.zipInt.closeZipFile();
                }
            }
        }

        /// <summary>
        /// Returns true to continue. Silent mode keeps the constructor's value; otherwise any
        /// dialog result other than OK cancels the export, and the checkbox choice is stored only
        /// on OK.
        /// </summary>
        protected virtual bool AskForIncludeNetworkedFilesOption()
        {
            if (SilentMode)
            {
                return true;
            }
            //ask the include network files option 
            ExportDialog exportDialog = new ExportDialog(StartupEnv);

            exportDialog.BodyMessage.Text = string.Format(LocalResources.GetString("EXPORT_SETTINGS_BODY"), StartupEnv.ProductName);
            if (exportDialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            IncludeNetworkFiles = exportDialog.IncludeNetworkedFiles;
            return true;
        }

        /// <summary>
        /// Silent mode keeps the constructor's name as given. The dialog starts in the last export
        /// folder, or in My Documents when none is stored, and proposes product name + localized
        /// body + ".zip"; for example, product name P and body B give PB.zip. An empty override
        /// uses the localized default title.
        /// </summary>
        protected virtual bool AskForExportedZIPFileName(string dialogTitleOverride)
        {
            if (SilentMode)
            {
                return true;
            }

            SaveFileDialog fileDialog = new SaveFileDialog();
            if (Properties.Settings.Default.ExportInitialDirectory != null && Properties.Settings.Default.ExportInitialDirectory.Length > 0)
            {
                fileDialog.InitialDirectory = Properties.Settings.Default.ExportInitialDirectory;
            }
            else
            {
                fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            // Lets the user name a file that does not exist yet.
            fileDialog.CheckFileExists = false;
            fileDialog.Filter = LocalResources.GetString("ZIP_FILEDIALOG_FILTERS");
            fileDialog.FileName = StartupEnv.ProductName + LocalResources.GetString("DEFAULT_EXPORT_FILENAME_BODY") + ".zip";

            if (!string.IsNullOrEmpty(dialogTitleOverride))
            {
                fileDialog.Title = dialogTitleOverride;
            }
            else
            {
                fileDialog.Title = LocalResources.GetString("EXPORT_TITLE");
            }

            // Cancel or an empty name stops the export; ExportedZIPFileName changes only on
            // success.
            if (fileDialog.ShowDialog() != DialogResult.OK || Util.IsEmpty(fileDialog.FileName))
            {
                return false;
            }

            ExportedZIPFileName = fileDialog.FileName;
            return true;
        }

        /// <summary>
        /// Any exception from the material library export is swallowed, so this step neither stops
        /// the export nor changes Result.
        /// </summary>
        protected virtual void AddMaterialLibrariesToZip()
        {
            try
            {
                MatLibExporter matLibExporter = new MatLibExporter(StartupEnv.ThisProduct, StartupEnv.Logger);
                matLibExporter.Export(IncludeNetworkFiles);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing in this class; overrides run after the material libraries and before
        /// ZipPostProcess.
        /// </summary>
        protected virtual void AddLooseFilesToZip()
        {
        }

        protected virtual void ShowSuccessMessageToUser()
        {
            string message = string.Format(LocalResources.GetString("EXPORT_SUCCESS"), this.ExportedZIPFileName);
            ShowMessage(message, StartupEnv.ProductName);
        }

        protected virtual void ShowFailureMessageToUser(SystemException ex)
        {
            // The failure text includes the exception message; like the success message, it is
            // suppressed in silent mode.
            string message = string.Format(LocalResources.GetString("EXPORT_FAILURE"), ex.Message);
            ShowMessage(message, StartupEnv.ProductName);
        }

        /// <summary>
        /// Both overloads return early in silent mode, so these messages never block a silent run.
        /// </summary>
        private void ShowMessage(string message, string title)
        {
            if (SilentMode)
            {
                return;
            }
            MessageBox.Show(message, title);
        }

        private void ShowMessage(string message, string title, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon)
        {
            if (SilentMode)
            {
                return;
            }
            MessageBox.Show(message, title, messageBoxButtons, messageBoxIcon);
        }
    }
}
