/*
 * Imports settings from a previously exported zip package into the current product. After the same
 * prerequisites as the export (product not running unless skipped, registry root key present),
 * ImportCustomizations initializes the XML log, gets the package path from a dialog or the
 * constructor argument, extracts the package into the migration folder and loads its migration
 * data file. The package is rejected unless the product id, tag, version and language tag in
 * ThisProduct match the destination product info. Profile settings, "my settings", loose files,
 * material libraries and optional vertical hooks are then applied, with errors logged and flagged
 * through Migrator.m_bErrors, and showResult reports the outcome with an offer to view the log.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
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
    public class ImportSettingsLauncher : FeatureLauncher
    {
        private bool SkipAcadCheck { get; set; }
        /// <summary>
        /// Set during ImportCustomizations and used by ImportLooseFiles to translate packaged paths
        /// to destination paths, so loose files can be imported only after it is assigned.
        /// </summary>
        private CM.ProfileMigrator ProfileMigrator { get; set; }
        private bool SilentMode { get; set; }
        /// <summary>
        /// Its ImportFileName is read in silent mode and written by the open dialog otherwise, so a
        /// null argument raises a NullReferenceException in getImportFileName.
        /// </summary>
        private ImportSettingsArg ImportSettings { get; set; }

        /// <summary>
        /// Hides the base property with the import/export type; the "as" cast yields null if the
        /// base holds another environment type.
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
        /// Unlike the export launcher, the argument is kept whole in either mode.
        /// </summary>
        public ImportSettingsLauncher(bool bSkipAcadCheck, bool silentMode, ImportSettingsArg importSettings)
        {
            SkipAcadCheck = bSkipAcadCheck;
            StartupEnv = new ImportExportSettingsStartupEnvironment();
            SilentMode = silentMode;
            ImportSettings = importSettings;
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
        /// Returns Succeeded regardless of the import outcome; the outcome reaches the user through
        /// showResult and the log.
        /// </summary>
        protected override LaunchResult LaunchImp()
        {
            ImportCustomizations();

            return LaunchResult.Succeeded;
        }

        private bool EnsureAutoCADNotRunning()
        {
            if (StartupEnv.ProductIsRunning)
            {
                string message = string.Format(LocalResources.GetString("NOTICE_ISRUNNING_IMPORTEXPORT"),
                                                StartupEnv.ProductName,
                                                StartupEnv.ProductName);
                // In silent mode nothing is shown, but false is still returned.
                ShowMessage(message, StartupEnv.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private bool EnsureProductRegistryRootKeyExists()
        {
            if (!StartupEnv.ProductRegRootKeyExists)
            {
                // Passing false selects the import wording of the launch prompt; the launch stops
                // whether or not the product gets started.
                ImportExportSettings.LaunchProductFirst(StartupEnv.ThisProduct, MigUtil.GetAppInstallDir(StartupEnv.ProductRegRootKey), false);
                return false;
            }
            return true;
        }

        private void ImportCustomizations()
        {
            // message is reused for every user-facing text and log text below. bOk carries only
            // the profile migrator's return value and stays false if an exception is thrown before
            // or inside that call.
            string message = string.Empty;
            bool bOk = false;

            // This exit, and the one after a cancelled file dialog, happen before any zip work and
            // show no result dialog.
            if (!StartupEnv.Logger.LogXMLInitialize())
            {
                StartupEnv.Logger.LogXMLFinalize();
                return;
            }

            StartupEnv.Migrator.GetInstalledAppList(StartupEnv.ProductRegRootKey);

            //Get the Import filename
            if (!getImportFileName())
            {
                StartupEnv.Logger.LogXMLFinalize();
                return;
            }

            StartupEnv.ThisProduct.zipInt = new ZipInterface();

            // Extraction targets the migration folder. A negative status aborts: -2 selects the
            // "not an export package" text and -1 the unzip error; any other negative value shows
            // the box with an empty text.
            int status = StartupEnv.ThisProduct.zipInt.initZipExtraction(ImportSettings.ImportFileName, StartupEnv.MigrationFolder);
            if (status < 0)
            {
                if (status == -2)
                {
                    message = string.Format(LocalResources.GetString("ERROR_NOT_EXPORT_PACKAGE"), StartupEnv.ProductName);
                }
                else if (status == -1)
                {
                    message = LocalResources.GetString("ERROR_UNZIPPING_FILE");
                }
                ShowMessage(message, LocalResources.GetString("IMPORT_TITLE"));
                StartupEnv.Logger.LogXMLFinalize();
                return;
            }

            //set the migration type to export
            StartupEnv.ThisProduct.m_migrationType = ProductInfo.MigrationType.Export;
            // Points the data file at MigrationDataFile.xml in the migration folder, the
            // extraction target above, before PostProcessDataFile runs.
            StartupEnv.ThisProduct.dataFile = new DataFile(Path.Combine(StartupEnv.MigrationFolder, "MigrationDataFile.xml"));
            StartupEnv.ThisProduct.PostProcessDataFile();

            //check to see if the migration is OK with destination resource file
            //enforce the requirement in two modes:
            //1. The same version (build) from customization perspective
            //2. Same language (LCID) and product tag (not the brand)
            bool bImport = true;
            // Each of the four fields is compared case-insensitively under the invariant culture,
            // and any mismatch clears bImport; for example, language tags "enu" and "ENU" pass,
            // while differing versions reject the package.
            if (string.Compare(StartupEnv.ThisProduct.m_productId, StartupEnv.Migrator.destProductInfo().m_productId, true, CultureInfo.InvariantCulture) != 0)
            {
                bImport = false;
            }

            if (string.Compare(StartupEnv.ThisProduct.m_productTag, StartupEnv.Migrator.destProductInfo().m_productTag, true, CultureInfo.InvariantCulture) != 0)
            {
                bImport = false;
            }

            if (string.Compare(StartupEnv.ThisProduct.m_version, StartupEnv.Migrator.destProductInfo().m_version, true, CultureInfo.InvariantCulture) != 0)
            {
                bImport = false;
            }

            if (string.Compare(StartupEnv.ThisProduct.m_languageTag, StartupEnv.Migrator.destProductInfo().m_languageTag, true, CultureInfo.InvariantCulture) != 0)
            {
                bImport = false;
            }
            if (!bImport)
            {
                // On rejection, the unzip is closed and the extracted data file is deleted before
                // returning; no result dialog follows.
                message = string.Format(LocalResources.GetString("ERROR_IMPORT_TYPE"),
                                        StartupEnv.ProductName,
                                        StartupEnv.ThisProduct.m_version,
                                        StartupEnv.ThisProduct.m_languageTag);
                ShowMessage(message, LocalResources.GetString("IMPORT_TITLE"));
                StartupEnv.ThisProduct.zipInt.closeUnzip();
                File.Delete(StartupEnv.ThisProduct.dataFile.FileName);
                StartupEnv.Logger.LogXMLFinalize();
                return;
            }

            //check to see if the two versions, used to export and import, use the same code page
            if (string.Compare(StartupEnv.ThisProduct.dataFile.Culture, CultureInfo.CurrentCulture.Name, true, CultureInfo.InvariantCulture) != 0)
            {
                // A culture mismatch between the data file and the current culture only warns, and
                // the import continues.
                ShowMessage(LocalResources.GetString("WARNING_DIFFERENTCODEPAGE"), LocalResources.GetString("IMPORT_TITLE"));
            }

            try
            {
                // Disposing the form at the end of the block closes it; the DoEvents calls let
                // pending window messages be processed between the long steps.
                using (ProgressForm progressForm = new ProgressForm())
                {
                    if (!SilentMode)
                    {
                        progressForm.Show();
                    }
                    Application.DoEvents();

                    // Opens the import log section, which the finally block closes whether or not
                    // an exception occurs.
                    StartupEnv.Logger.LogXMLStartSection(LogSection.SectionImport);
                    message = string.Format(LocalResources.GetString("IMPORT_FILE"), ImportSettings.ImportFileName);
                    StartupEnv.Logger.LogXMLElement(LogOperation.Summary, LogCategory.Information, message);

                    string profileMigratorPath = ProductSpecificFilePaths.Instance.GetProductSpecificFilePath("ValraTro.xml");
                    // Assigned before ImportLooseFiles runs, because that method needs it for path
                    // translation.
                    ProfileMigrator = new ProfileMigrator(profileMigratorPath);
                    Application.DoEvents();

                    if (StartupEnv.VertManager.IsVerticalMigration)
                    {
                        // UnZipPreProcess receives ZipExtractUtil's extraction directory and the
                        // registry root key; variables from VerticalEnvironmentVariables go to the
                        // destination product info, whereas the export adds them to the source.
                        object[] args = { ZipExtractUtil.ExtractDir, StartupEnv.ProductRegRootKey };
                        StartupEnv.VertManager.CallVerticalMigration("UnZipPreProcess", args);

                        StringDictionary dic = new StringDictionary();
                        object[] args2 = { dic };
                        StartupEnv.VertManager.CallVerticalMigration("VerticalEnvironmentVariables", args2);
                        if (dic.Count > 0)
                        {
                            foreach (String key in dic.Keys)
                            {
                                StartupEnv.Migrator.destProductInfo().EnvVars.Add(key, dic[key], true);
                            }
                        }
                    }
                    Application.DoEvents();

                    // The package's product info is passed first and the destination second; only
                    // this call's return value feeds bOk.
                    bOk = ProfileMigrator.Migrate(StartupEnv.ThisProduct,
                                                  StartupEnv.Migrator.destProductInfo(),
                                                  StartupEnv.ProductRegRootKey,
                                                  StartupEnv.Logger);
                    Application.DoEvents();

                    // Its return value is not used, and IncludeNetworkedFiles is not set here.
                    MySettingsMigrator ms = new MySettingsMigrator();
                    ms.Migrate(StartupEnv.ThisProduct,
                               StartupEnv.Migrator.destProductInfo(),
                               StartupEnv.ProductRegRootKey,
                               StartupEnv.Logger);
                    Application.DoEvents();

                    //Import the loose files
                    ImportLooseFiles();
                    Application.DoEvents();

                    //Import the material libraries from the zip file
                    ImportMaterialLibraries();
                    Application.DoEvents();

                    if (StartupEnv.VertManager.IsVerticalMigration)
                    {
                        StartupEnv.VertManager.CallVerticalMigration("UnZipPostProcess", null);
                    }
                    Application.DoEvents();
                }
            }
            catch (System.Exception exception)
            {
                // Any exception from the steps above is written to the XML log and the text log
                // and sets m_bErrors; bOk keeps the value it had when the throw happened.
                message = string.Format(LocalResources.GetString("ERROR_UNKNOWN"), exception.Message);
                StartupEnv.Logger.LogXMLElement(LogOperation.Error, LogCategory.Error, message);
                StartupEnv.Logger.Log2File(message);
                CM.Migrator.m_bErrors = true;
            }
            finally
            {
                // Cleanup order: close the log section, close the unzip if a ZipInterface is
                // assigned, delete the extraction folder recursively, then delete the extracted
                // data file.
                StartupEnv.Logger.LogXMLEndSection();

                if (null != StartupEnv.ThisProduct.zipInt)
                {
                    StartupEnv.ThisProduct.zipInt.closeUnzip();
                }

                //delete the migration folder with cached info
                if (Directory.Exists(StartupEnv.ThisProduct.m_zipExtractDir))
                {
                    Directory.Delete(StartupEnv.ThisProduct.m_zipExtractDir, true);
                }

                //remove the migration data file from the temp folder where it was unzipped
                if (File.Exists(StartupEnv.ThisProduct.dataFile.FileName))
                {
                    File.Delete(StartupEnv.ThisProduct.dataFile.FileName);
                }
            }

            // Runs after cleanup on every path that passed extraction and the compatibility check.
            showResult(bOk);
        }

        /// <summary>
        /// Finalizes the log first so the file is complete before it can be opened. Success shows
        /// the log location, and otherwise a failure text. In silent mode nothing is displayed; if
        /// opening the log throws, a NO_LOG message is shown instead.
        /// </summary>
        private void showResult(bool noErrors)
        {
            StartupEnv.Logger.LogXMLFinalize();

            string message;
            ImportDialog imDialog = new ImportDialog();
            if (noErrors)
            {
                message = string.Format(LocalResources.GetString("IMPORT_LOG_LOCATION"), StartupEnv.Logger.XmlLogger.LogFile);
                imDialog.labelLogText = message;
            }
            else
            {
                message = LocalResources.GetString("IMPORT_FAILURE");
                imDialog.successMsg = message;
            }

            if (!SilentMode)
            {
                imDialog.ShowDialog();
                if (imDialog.displayLog)
                {
                    try
                    {
                        StartupEnv.Logger.XmlLogger.ViewLog();
                    }
                    catch
                    {
                        ShowMessage(LocalResources.GetString("NO_LOG"), LocalResources.GetString("IMPORT_TITLE"));
                    }
                }
            }
        }

        /// <summary>
        /// Silent mode takes the given path as is and stores only its folder. Interactively, a
        /// cancelled dialog or an empty name returns false, and a chosen file's folder becomes the
        /// next initial import directory.
        /// </summary>
        private bool getImportFileName()
        {
            if (SilentMode)
            {
                Properties.Settings.Default.ImportInitialDirectory = Path.GetDirectoryName(ImportSettings.ImportFileName);
                return true;
            }
            OpenFileDialog fileDialog = new OpenFileDialog();
            if (Properties.Settings.Default.ImportInitialDirectory != null && Properties.Settings.Default.ImportInitialDirectory.Length > 0)
            {
                fileDialog.InitialDirectory = Properties.Settings.Default.ImportInitialDirectory;
            }
            else
            {
                fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            fileDialog.Title = LocalResources.GetString("IMPORT_TITLE");
            fileDialog.Filter = LocalResources.GetString("ZIP_FILEDIALOG_FILTERS");

            if (fileDialog.ShowDialog() != DialogResult.OK || Util.IsEmpty(fileDialog.FileName))
            {
                return false;
            }

            Properties.Settings.Default.ImportInitialDirectory = Path.GetDirectoryName(fileDialog.FileName);
            ImportSettings.ImportFileName = fileDialog.FileName;
            return true;
        }

        private void ShowMessage(string message, string title, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon)
        {
            if (SilentMode)
            {
                return;
            }
            MessageBox.Show(message, title, messageBoxButtons, messageBoxIcon);
        }

        /// <summary>
        /// Both overloads return early in silent mode.
        /// </summary>
        private void ShowMessage(string message, string title)
        {
            if (SilentMode)
            {
                return;
            }
            MessageBox.Show(message, title);
        }

        /// <summary>
        /// Extracts the loose files listed in the data file, then copies each one to the
        /// destination path given by ProfileMigrator.TranslateFilePath.
        /// </summary>
        private void ImportLooseFiles()
        {
            StringCollection sources = StartupEnv.ThisProduct.dataFile.LooseFiles;

            ZipExtractUtil.ExtractResult extractResult = ZipExtractUtil.ExtractFiles(StartupEnv.ThisProduct.zipInt, sources);

            if (extractResult.ContainsErrors)
            {
                // Each failed file is logged and removed from the data file's loose file list, and
                // m_bErrors marks the import as having errors.
                CM.Migrator.m_bErrors = true;
                foreach (string file in extractResult.FailedExtractFiles)
                {
                    string strLog = string.Format(LocalResources.GetString("ERROR_FILE_EXTRACT"), file);
                    StartupEnv.Logger.LogXMLElement(LogOperation.Error, LogCategory.Error, strLog);

                    //remove this file from the data file, so that it's not included in the copying file list
                    //to prevent the subsequent error
                    StartupEnv.ThisProduct.dataFile.LooseFiles.Remove(file);
                }
            }

            //if the files are unzipped unsuccessfully, no need to continue
            if (!MigUtil.Verify(sources.Count == extractResult.ExtractedFiles.Count))
            {
                return;
            }

            for (int i = 0; i < extractResult.ExtractedFiles.Count; i++)
            {
                string msg = string.Empty;
                try
                {
                    string src = sources[i];

                    //now paste the files to their rightful location
                    string dst = ProfileMigrator.TranslateFilePath(src);

                    string sourceFilePath = extractResult.ExtractedFiles[i];

                    // Check if the file exists
                    if (!File.Exists(sourceFilePath))
                    {
                        // An extracted file that is missing is skipped without a log entry.
                        continue;
                    }

                    // A destination equal to either active log file, as judged by IsEqualNoCase,
                    // is skipped with a warning instead of being copied over.
                    if (dst.IsEqualNoCase(StartupEnv.Logger.TxtLogger.LogFile) ||
                        dst.IsEqualNoCase(StartupEnv.Logger.XmlLogger.LogFile))
                    {
                        msg = $"Skip importing the log file which is currently used: {dst}.";
                        StartupEnv.Logger.LogXMLElement(LogOperation.Summary, LogCategory.Warning, msg);
                        continue;
                    }

                    // On success, the copy is logged to both the XML log and the text log.
                    CachedFileCopier.Copy(sourceFilePath, dst, true);

                    msg = string.Format(LocalResources.GetString("COPY_SUMMARY"), src, dst);
                    StartupEnv.Logger.LogXMLElement(LogOperation.Info, LogCategory.File, msg);
                    StartupEnv.Logger.Log2File(msg);
                }
                catch (System.Exception ex)
                {
                    // A failure on one file is logged and flagged, and the loop continues with the
                    // next file.
                    msg = string.Format(LocalResources.GetString("ERROR_FILE_IO"), ex.Message);
                    StartupEnv.Logger.LogXMLElement(LogOperation.Info, LogCategory.Error, msg);
                    CM.Migrator.m_bErrors = true;
                }
            }
        }

        /// <summary>
        /// Imports the material libraries listed in the data file; any exception is logged and sets
        /// m_bErrors instead of stopping the import.
        /// </summary>
        private void ImportMaterialLibraries()
        {
            try
            {
                MatLibImporter matLibImp = new MatLibImporter(StartupEnv.ThisProduct, StartupEnv.Migrator.destProductInfo(), StartupEnv.Logger);

                matLibImp.Import(StartupEnv.ThisProduct.dataFile.MaterialLibraryFiles);
            }
            catch (System.Exception)
            {
                string message = LocalResources.GetString("LOG_ERROR_IMPORT_MATERIAL_LIB");
                StartupEnv.Logger.LogXMLElement(LogOperation.Info, LogCategory.Error, message);
                CM.Migrator.m_bErrors = true;
            }
        }
    }
}
