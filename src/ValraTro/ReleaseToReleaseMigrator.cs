/*
 * Moves a user's settings from an earlier installed release of the product into the current one.
 * The logger, product data, vertical manager and Migrator all come from one
 * MigrationStartupEnvironment, reached through read-only properties. A caller picks the source
 * with SetFromVersion, then Migrate runs doMigrate, doPostMigrate and doMigrateFinished in that
 * order. MigrateProfiles builds target profiles through ProfileMigrator and then, for each
 * profile, handles menu files (CUIx or MNU), catalog and tool palette content, and profile
 * storage. Other methods copy or merge line types, hatch patterns, PGP, material library,
 * templates, shape and plot files; they log to a file log and a summary report that is turned into
 * XML at the end, and set Migrator.m_bErrors on failure.
 */
using Microsoft.Win32;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.CustomMigrator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Performs the migration steps.
    /// </summary>
    public partial class ReleaseToReleaseMigrator
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether [skip acad check].
        /// </summary>
        /// <value><c>true</c> if [skip acad check]; otherwise, <c>false</c>.</value>
        internal bool SkipAcadCheck { get; set; }

        /// <summary>
        /// MigrationEnv
        /// </summary>
        internal MigrationStartupEnvironment MigrationEnv { get; set; }

        /// <summary>
        /// Logger
        /// </summary>
        internal FileLogger Logger { get { return MigrationEnv.Logger; } }

        /// <summary>
        /// Xml logger
        /// </summary>
        internal XmlLogger SummaryReportXMLLogger { get { return MigrationEnv.SummaryReportXMLLogger; } }

        /// <summary>
        /// ThisProduct
        /// </summary>
        internal ProductInfo ProdInfo { get { return MigrationEnv.ThisProduct; } }

        /// <summary>
        /// VertManager
        /// </summary>
        internal VerticalMigratorManager VertManager { get { return MigrationEnv.VertManager; } }

        /// <summary>
        /// ProductRegRootKey
        /// </summary>
        internal string ProductRegistryRootKey { get { return MigrationEnv.ProductRegRootKey; } }

        /// <summary>
        /// Whether the current product is the base product
        /// </summary>
        internal bool IsACAD { get { return MigrationEnv.ThisProduct.isAcad; } }

        /// <summary>
        /// Migrator
        /// </summary>
        internal Migrator Migrator { get { return MigrationEnv.Migrator; } }

        /// <summary>
        /// CurrentSourceProfilePath
        /// </summary>
        static public string CurrentSourceProfilePath { get { return m_CurrentSourceProfilePath; } }

        /// <summary>
        /// CurrentTargetProfilePath
        /// </summary>
        static public string CurrentTargetProfilePath { get { return m_CurrentTargetProfilePath; } }

        /// <summary>
        /// doMigrateFinished reads this to pick the flag value it stores with SetHasMigrated: 0
        /// when it is true, 2 when it is false.
        /// </summary>
        internal bool bRun = false;
        /// <summary>
        /// Backing field for UserProfilesCheck; it starts true, so the profile-dependent steps are
        /// enabled until something turns them off.
        /// </summary>
        private bool m_userProfilesCheck = true;
        /// <summary>
        /// The constructor overwrites this on every construction, so static code that reads it
        /// reaches the most recently built instance.
        /// </summary>
        public static ReleaseToReleaseMigrator _theR2RMigrator;
        /// <summary>
        /// Built lazily by the first profile that reaches the tool palette step, then reused for
        /// every later profile handled by this instance.
        /// </summary>
        private ToolPaletteMigrator TPMigrator = null;
        public static ArrayList CUIFileMapArray = null;
        /// <summary>
        /// Registry path of the source profile being processed. MigrateProfiles sets it before the
        /// menu steps and clears it to null after them; MigrateMNUFiles reads it directly, and
        /// other code can read it through CurrentSourceProfilePath.
        /// </summary>
        internal static string m_CurrentSourceProfilePath = null;
        public static bool isTarget = false;
        /// <summary>
        /// Registry path of the matching target profile, under ProductRegistryRootKey. It has the
        /// same lifetime as the source path, and MigrateCUIxFiles uses it to write the menu values
        /// of the target profile.
        /// </summary>
        internal static string m_CurrentTargetProfilePath = null;
        /// <summary>
        /// Step switches: initializeCheckItems turns all of them on, the UserProfilesCheck setter
        /// clears the profile-dependent ones, and updateMigrationCheck lowers some of them based on
        /// the selected source product.
        /// </summary>
        internal bool CUIFilesCheck { get; set; }
        internal bool MNUMNSFilesCheck { get; set; }
        internal bool ToolPaletteFilesCheck { get; set; }
        /// <summary>
        /// Turning this off also clears the CUI, MNU, tool palette and catalog switches, because
        /// those steps run only inside the per-profile loop.
        /// </summary>
        internal bool UserProfilesCheck
        {
            get { return m_userProfilesCheck; }
            set
            {
                if (value == false)
                {
                    CUIFilesCheck = false;
                    MNUMNSFilesCheck = false;
                    ToolPaletteFilesCheck = false;
                    ContentCatalogFilesCheck = false;
                }

                // The value is stored after the dependent switches have been handled. Setting true
                // leaves the other four as they were, so switches cleared earlier are not turned
                // back on.
                m_userProfilesCheck = value;
            }
        }

        internal bool AcadLineFilesCheck { get; set; }
        internal bool UserLineFilesCheck { get; set; }
        internal bool AcadHatchFilesCheck { get; set; }
        internal bool UserHatchFilesCheck { get; set; }
        internal bool AcadPgpFilesCheck { get; set; }
        internal bool AcadMyMatLibCheck { get; set; }
        /// <summary>
        /// Also cleared by the UserProfilesCheck setter. updateMigrationCheck turns it off unless
        /// this is a vertical migration whose manager supports catalog migration.
        /// </summary>
        internal bool ContentCatalogFilesCheck { get; set; }
        internal bool TemplatesCheck { get; set; }
        internal bool PlotFilesCheck { get; set; }
        internal bool ShapeFilesCheck { get; set; }

        /// <summary>
        /// Stays null until SetFromVersion finds a match; Migrate hands this value to doMigrate as
        /// the source product.
        /// </summary>
        internal ProductInfo FromProduct { get; set; } = null;


        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="migrationEnv">MigrationStartupEnvironment object</param>
        /// <param name="skipAcadCheck">skip check</param>
        public ReleaseToReleaseMigrator(MigrationStartupEnvironment migrationEnv, bool skipAcadCheck)
        {
            // Every logger and product property reads through MigrationEnv, so it has to be
            // assigned before the Logger reads just below.
            MigrationEnv = migrationEnv;
            SkipAcadCheck = skipAcadCheck;

            // These static loggers are shared by every CUIFileMigrator and MNUFileMigrator
            // instance; constructing another ReleaseToReleaseMigrator replaces them with that
            // instance's logger.
            CUIFileMigrator._logger = Logger;
            MNUFileMigrator._logger = Logger;
            _theR2RMigrator = this;
            // All steps start enabled; callers switch individual ones off after construction.
            initializeCheckItems();
        }

        #endregion

        /// <summary>
        /// Gets the installed versions.
        /// </summary>
        /// <param name="silentMode">if silent is true, no prompt message can be shown.</param>
        /// <returns>An ArrayList of all versions installation</returns>
        internal ArrayList getInstalledVersions(bool silentMode)
        {
            // In a vertical migration the vertical may raise the minimum product and CUI versions
            // before the installed list is read, so older installs can be filtered out.
            if (VertManager.IsVerticalMigration)
            {
                // The array is handed to the vertical so it can overwrite entries in place; both
                // entries are unboxed as double below, so the vertical must leave doubles there or
                // the cast throws InvalidCastException.
                object[] versions = new object[] { Migrator.MinProductVersion, Migrator.MinCUIVersion };
                VertManager.CallVerticalMigration("LatestSupportedVersions", versions);
                // The minimums are only raised, never lowered. For example, with MinProductVersion
                // at 17.0, a returned 18.0 replaces it while a returned 16.0 leaves it at 17.0.
                if ((double)versions[0] > Migrator.MinProductVersion)
                {
                    Migrator.MinProductVersion = (double)versions[0];
                }
                if ((double)versions[1] > Migrator.MinCUIVersion)
                {
                    Migrator.MinCUIVersion = (double)versions[1];
                }
            }

            // SetFromVersion walks this list as ProductInfo objects, one per installed release
            // found under the product's registry root.
            ArrayList installations = Migrator.GetInstalledAppList(ProductRegistryRootKey);

            // With no installs the method returns null, not an empty list, so every caller must
            // test for null; the message box is shown only when neither SkipAcadCheck nor
            // silentMode is set.
            if (installations.Count == 0)
            {
                if (!SkipAcadCheck && !silentMode)
                {
                    MessageBox.Show(string.Format(LocalResources.GetString("ERROR_NO_PREVIOUS"), ProdInfo.m_product),
                        LocalResources.GetString("UI_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return null;
            }

            return installations;
        }



        /// <summary>
        /// Set source to migrate
        /// </summary>
        /// <param name="from">if from is invalid, no prompt message can be shown.</param>
        /// <returns>is valid source</returns>
        public bool SetFromVersion(string from)
        {
            // Silent mode is used here so that a missing install only yields false, with no
            // message box.
            var fromVersions = getInstalledVersions(true);
            if (fromVersions == null)
                return false;

            // The first matching entry in list order wins, so with several installs a loose value
            // of from picks the earliest one that matches.
            foreach (ProductInfo version in fromVersions)
            {

                // from matches either as a case-sensitive substring of the version's ToString text
                // or as the parent folder of m_installDir compared with IsEqualNoCase. For
                // example, an install dir of C:\Apps\Prod\ yields C:\Apps\Prod, while C:\Apps\Prod
                // without the trailing separator yields C:\Apps.
                if (version.ToString().Contains(from) || Path.GetDirectoryName(version.m_installDir).IsEqualNoCase(from))
                {
                    FromProduct = version;
                    return true;
                }
            }

            // Without a match FromProduct keeps its previous value.
            return false;
        }

        /// <summary>
        /// check items for migration. More will be added.
        /// </summary>
        private void initializeCheckItems()
        {
            // Every step is enabled here. UserProfilesCheck is set last; because its setter
            // changes nothing else when given true, the order of these assignments does not affect
            // the result.
            CUIFilesCheck = true;
            MNUMNSFilesCheck = true;
            ToolPaletteFilesCheck = true;
            AcadLineFilesCheck = true;
            UserLineFilesCheck = true;
            AcadHatchFilesCheck = true;
            UserHatchFilesCheck = true;
            AcadPgpFilesCheck = true;
            AcadMyMatLibCheck = true;
            TemplatesCheck = true;
            PlotFilesCheck = true;
            ShapeFilesCheck = true;
            ContentCatalogFilesCheck = true;
            UserProfilesCheck = true;
        }

        /// <summary>
        /// Migrates the profiles accoriding to the selected option
        /// </summary>
        internal void MigrateProfiles()
        {
            String errorMessage;
            //call profile migrator for each profile
            var srcProdInfo = Migrator.SourceProdInfo;
            // Profile names are read from the source product's registry root; a vertical migration
            // may replace the list below.
            string[] profiles = ProfileUtil.GetProfiles(srcProdInfo.m_regRootKey);

            if (VertManager.IsVerticalMigration)
            {
                object outProfiles;
                object[] parameters = new object[] { srcProdInfo.m_regRootKey };
                // If the vertical reports success but returns something other than a string array,
                // the as cast gives null and the method returns at the null check without logging.
                if (VertManager.CallVerticalMigration("GetProfiles", parameters, out outProfiles))
                {
                    profiles = outProfiles as string[];
                }
            }

            // A null list ends the method before any summary entry is written; an empty list still
            // logs a count of zero and the default profile name.
            if (profiles == null)
                return;

            LogSummaryReport_ProfileCount(SummaryReportLogUtil.LogData, profiles.Length);
            LogSummaryReport_DefaultProfileName(SummaryReportLogUtil.LogData, srcProdInfo);

            if (profiles.Length == 0)
                return;

            // The vertical's variables are added to the source and destination EnvVars before
            // ProfileMigrator runs, so the later Encode and Expand calls on paths can use them.
            if (VertManager.IsVerticalMigration)
            {
                StringDictionary environments = new StringDictionary();
                object[] envParameters = new object[] { srcProdInfo.m_regRootKey, environments };
                VertManager.CallVerticalMigration("GetMigrationEnvironmentVariables", envParameters);
                if (environments.Count > 0)
                {
                    foreach (string envName in environments.Keys)
                    {
                        srcProdInfo.EnvVars.Add(envName, environments[envName], true);
                    }
                }

                // The same dictionary is reused for the destination product, so it must be cleared
                // or the source entries would be added to the destination as well.
                environments.Clear();
                envParameters = new object[] { Migrator.destProductInfo().m_regRootKey, environments };
                VertManager.CallVerticalMigration("GetMigrationEnvironmentVariables", envParameters);
                if (environments.Count > 0)
                {
                    foreach (string envName in environments.Keys)
                    {
                        Migrator.destProductInfo().EnvVars.Add(envName, environments[envName], true);
                    }
                }
            }

            // This stays null when the ProfileMigrator constructor throws, for example when the
            // mapping file cannot be found. The null check after the catch blocks then skips every
            // per-profile step.
            ProfileMigrator profileMigrator = null;

            try
            {
                // The General section is closed in the finally block, so it is balanced whether
                // the profile migration succeeds or throws.
                Logger.LogXMLStartSection(LogSection.General);

                //get the environment variables that applies to the profiles to migrate
                profileMigrator = new ProfileMigrator(
                    ProductSpecificFilePaths.Instance.GetProductSpecificFilePath("ValraTro.xml"));
                // The template, plot and shape switches are passed to the profile migrator so it
                // can handle the related profile settings; MigrateTemplateFiles, MigratePlotFiles
                // and MigrateShapeFiles copy the files themselves.
                profileMigrator.WillMigrateTemplateFiles = TemplatesCheck;
                profileMigrator.WillMigratePlotFiles = PlotFilesCheck;
                profileMigrator.WillMigrateShapeFiles = ShapeFilesCheck;
                // This writes the target profiles under ProductRegistryRootKey. If it throws after
                // construction, profileMigrator is not null, so the per-profile steps below still
                // run.
                profileMigrator.Migrate(srcProdInfo, Migrator.destProductInfo(), ProductRegistryRootKey, Logger);
            }
            catch (FileNotFoundException fnfe)
            {
                // The more specific FileNotFoundException comes before the general catch, so a
                // missing mapping file gets its own message naming ValraTro.xml.
                errorMessage = String.Format(LocalResources.GetString("ERROR_FNF"), "ValraTro.xml", fnfe.Message);
                Logger.Log2File(errorMessage);
                Logger.LogXMLElement(LogOperation.Information, LogCategory.Error, errorMessage);
                Migrator.m_bErrors = true;
            }

            catch (Exception e)
            {
                errorMessage = String.Format(LocalResources.GetString("ERROR_PROFILE"), e.Message);
                Logger.LogXMLElement(LogOperation.Information, LogCategory.Error, errorMessage);
                Logger.Log2File(errorMessage);
                Migrator.m_bErrors = true;
            }
            finally
            {
                Logger.LogXMLEndSection();
            }

            // Without the profile migrator the target profiles were not made, so no profile step
            // below can run.
            if (profileMigrator == null)
                return;

            // Profiles pass2 : Menu Files
            var processedPartialFiles = new StringCollection();

            // CatlogMigrator
            ToolPaletteMigrator catalogMigrator = null;
            //
            // Loop through our list of profiles
            foreach (string profile in profiles)
            {
                // menuFiles is rebuilt for each profile, while processedPartialFiles lives across
                // all profiles, so a menu file already converted for one profile is only reported
                // for the next one.
                StringCollection menuFiles = new StringCollection();
                string mainMenuFile = null;
                string enterpriseMenuFile = null;

                // Cache our profile path
                m_CurrentSourceProfilePath = srcProdInfo.m_regRootKey + "\\Profiles\\" + profile;
                // Both static paths are set before the menu steps because MigrateCUIxFiles and
                // MigrateMNUFiles read them from the fields rather than from parameters.
                m_CurrentTargetProfilePath = ProductRegistryRootKey + "\\Profiles\\" + profile;

                // Now go get our relevent paths
                RegistryKey profileGenConfig = Registry.CurrentUser.OpenSubKey(m_CurrentSourceProfilePath.StripWOWFromCURegKey() + "\\General Configuration");
                // StripWOWFromCURegKey turns the root path into a subkey under HKEY_CURRENT_USER.
                // A source profile without a General Configuration key gets no menu, catalog, tool
                // palette or profile storage step at all.
                if (profileGenConfig != null)
                {
                    //
                    // Get our Main menu file
                    mainMenuFile = (String)profileGenConfig.GetValue("MenuFile");
                    // Values of length zero or one are ignored. The main menu file is added first,
                    // so when present it is menuFiles[0], which MigrateMNUFiles relies on.
                    if (mainMenuFile != null && mainMenuFile.Length > 1 && !menuFiles.Contains(mainMenuFile, true))
                    {
                        menuFiles.Add(mainMenuFile);
                    }

                    //
                    // Get our Enterprise menu file
                    enterpriseMenuFile = (String)profileGenConfig.GetValue("EnterpriseMenuFile");
                    // An enterprise file equal to the main file is not listed a second time.
                    if (enterpriseMenuFile != null && enterpriseMenuFile.Length > 1 && !menuFiles.Contains(enterpriseMenuFile, true))
                    {
                        menuFiles.Add(enterpriseMenuFile);
                    }

                    // Handle the CUI migration if requested. For CUI migration we simple migrate the files, we DO NOT cascade into selecting patial cui files
                    if (CUIFilesCheck && !profileMigrator.SrcProdInfo.IsBeforeRio())
                    {
                        // The CUIx path runs only when the source is not IsBeforeRio, and the MNU
                        // path only when it is, so at most one of the two runs for a profile.
                        MigrateCUIxFiles(profileMigrator, processedPartialFiles, profile, menuFiles, mainMenuFile, enterpriseMenuFile);
                    }

                    // Handle the MNU migration if requested. If handling MNU files we DO cascade into selecting
                    // partial migration
                    if (MNUMNSFilesCheck && profileMigrator.SrcProdInfo.IsBeforeRio())
                    {
                        // Both arguments are passed by ref: MigrateMNUFiles closes and reopens the
                        // key and may change mainMenuFile, so the caller ends up holding the last
                        // key it opened, or null.
                        MigrateMNUFiles(profileMigrator, processedPartialFiles, menuFiles, ref mainMenuFile, ref profileGenConfig);
                    }
                    // The null-conditional call covers a null key left behind by MigrateMNUFiles.
                    profileGenConfig?.Close();

                    // Cleared once the menu steps are done; the later steps receive the profile
                    // name instead, and between profiles the static paths read as null.
                    m_CurrentSourceProfilePath = null;
                    m_CurrentTargetProfilePath = null;

                    // CatalogMigrator
                    //
                    if (ContentCatalogFilesCheck)
                    {
                        try
                        {
                            // The catalog migrator is fetched once from the vertical manager and
                            // reused for all later profiles.
                            if (catalogMigrator == null && VertManager.IsVerticalMigration)
                            {
                                catalogMigrator = VertManager.GetContentCatalogMigrator(Logger);
                            }
                            
                            Logger.LogXMLStartSection(LogSection.ToolPaletteFiles);

                            if (ContentCatalogFilesCheck)
                            {
                                // A false result only flags the error; the loop still goes on to
                                // the tool palette and profile storage steps for this profile.
                                if (!catalogMigrator.Migrate(profile, profileMigrator))
                                    Migrator.m_bErrors = true;
                            }
                            else
                            {
                                catalogMigrator.Migrate(profile, null);
                            }
                        }
                        catch (SystemException se)
                        {
                            errorMessage = "ERROR_MIGRATE_CATALOGMIGRATE" + se.ToString();
                            Logger.Log2File(errorMessage);
                            Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, errorMessage);
                            Migrator.m_bErrors = true;
                        }
                        finally
                        {
                            Logger.LogXMLEndSection();
                        }
                    }

                    // ToolPaletteMigrator
                    bool willMigrateToolPaletteGroups = false;
                    if (ToolPaletteFilesCheck)
                    {
                        try
                        {
                            // The migrator is created on first use only, so
                            // CatalogMigrator.SetVersionInfo runs once per instance, before the
                            // first tool palette migration.
                            if (TPMigrator == null)
                            {
                                CatalogMigrator.SetVersionInfo(Migrator.ProductReleaseMajorVersion, Migrator.ProductReleaseMinorVersion);

                                // A vertical may supply its own tool palette migrator; if it
                                // returns null, the default one is built in the next step.
                                if (VertManager.IsVerticalMigration)
                                {
                                    TPMigrator = VertManager.GetToolPaletteMigrator(Logger);
                                }
                              
                                if (TPMigrator == null)
                                {
                                    TPMigrator = new ToolPaletteMigrator(this.Logger);
                                }
                            }

                            Logger.LogXMLStartSection(LogSection.ToolPaletteFiles);

                            // The same profileMigrator is passed so the palette migration can use
                            // the profile data it produced; a false result only flags the error.
                            if (!TPMigrator.Migrate(profile, profileMigrator))
                                Migrator.m_bErrors = true;

                            // This is set even when Migrate returned false; only an exception
                            // leaves it false, and that keeps the profile storage step from
                            // migrating palette groups.
                            willMigrateToolPaletteGroups = true;
                        }
                        catch (Exception)
                        {
                            // Only the resource message is logged here, not the exception text.
                            errorMessage = LocalResources.GetString("ERROR_MIGRATE_TOOLPALETTE");
                            Logger.Log2File(errorMessage);
                            Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, errorMessage);
                            Migrator.m_bErrors = true;
                        }
                        finally
                        {
                            Logger.LogXMLEndSection();
                        }
                    }

                    // Profile Storage File Migration
                    try
                    {
                        // A default storage migrator is always built first; a vertical override
                        // replaces it only when the vertical returns one that is not null.
                        Logger.LogXMLStartSection(LogSection.ProfileStorge);

                        // create an object converting profile files to CUIx format
                        ProfileStorageMigrator psFileMigrator = new ProfileStorageMigrator(Logger, srcProdInfo.m_regRootKey, ProductRegistryRootKey, profile);

                        if (VertManager.IsVerticalMigration)
                        {
                            ProfileStorageMigrator customPSFileMigrator = VertManager.GetProfileStorageMigrator(Logger, srcProdInfo.m_regRootKey, ProductRegistryRootKey, profile);
                            if (customPSFileMigrator != null)
                            {
                                psFileMigrator = customPSFileMigrator;
                            }
                        }

                        // Properties are always migrated; palette groups only when the tool
                        // palette step above finished without an exception. Migrate runs only when
                        // CopyShippedProfileStorageFile returns true.
                        psFileMigrator.ShouldMigrateProperties = true;
                        psFileMigrator.ShouldMigrateToolPaletteGroups = willMigrateToolPaletteGroups;
                        // copy vista/win7 pf file if needed
                        if (psFileMigrator.CopyShippedProfileStorageFile())
                        {
                            // perform the actual migration
                            psFileMigrator.Migrate();
                        }
                    }
                    catch (Exception e)
                    {
                        errorMessage = LocalResources.GetString("ERROR_MIGRATE_PROFILE_STORAGE_FILE");
                        Logger.Log2File(errorMessage);
                        Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, errorMessage);

                        Migrator.m_bErrors = true;
                        Logger.Log2File("Profile Storage File migration failed: " + e.ToString());
                        SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CustomizationFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, errorMessage);
                        // This continue is the last statement of the loop body, so its effect
                        // equals falling through; the finally block still closes the section
                        // before the next profile.
                        continue;
                    }
                    finally
                    {
                        Logger.LogXMLEndSection();
                    }
                }
            }
        }

        /// <summary>
        /// Migrates the profile with cui file selected according to the selected option
        /// </summary>
        /// <param name="profileMigrator">The profile migrator object</param>
        /// <param name="processedFiles">string collection</param>
        /// <param name="profile">selected profile</param>
        /// <param name="menuFiles">menu files</param>
        /// <param name="mainMenuFile">Main menu file</param>
        /// <param name="enterpriseMenuFile">enterprise menu file</param>
        private void MigrateCUIxFiles(ProfileMigrator profileMigrator, StringCollection processedFiles, string profile, StringCollection menuFiles, string mainMenuFile, string enterpriseMenuFile)
        {
            String logMessage;
            var srcProdInfo = Migrator.SourceProdInfo;
            // Each CUIFileMigrator is handed to this container, which lives until the using block
            // ends, so the main-file objects stay alive for the partial pass and the reference
            // cleanup that use them later.
            using (DisposableContainer disposer = new DisposableContainer())
            {
                try
                {
                    // One CuiFileMigration section covers the whole call and is closed in the
                    // outer finally block, even if a step throws.
                    Logger.LogXMLStartSection(LogSection.CuiFileMigration);
                    var cuiPartialFilesMigrated = new StringCollection();
                    // Target CUI files are located once per call, before any CUIFileMigrator
                    // instance is created.
                    CUIFileMigrator.FindTargetCUIFiles(ProductRegistryRootKey, Migrator.destProductInfo());

                    // Map to pair partial cui files with their corresponding cuix files which got the cascaded partial file updated
                    // This map should be simple, so there should be not many each batch
                    var filesMap = new Hashtable();

                    // Map for regular CUI files
                    var mainFilesMap = new Hashtable();

                    // First pass: migrate the main and enterprise menu files and collect the
                    // partial files they reference. The second pass migrates those partials, and a
                    // last pass fixes each main file's partial references.
                    foreach (string menu in menuFiles)
                    {
                        // processedFiles holds lower-cased names, so the test ignores case:
                        // ACAD.cuix is skipped after acad.cuix has been handled for any profile.
                        if (processedFiles.Contains(menu.ToLower()))
                        {
                            // Add a log entry that the file was already migrated
                            if (menu == mainMenuFile)
                            {
                                logMessage = string.Format(LocalResources.GetString("LOG_MENU_FILE_ALREADY_MIGRATED"), menu);
                                SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Migrate, SummaryReportLogCategory.CuiFileForMenu, logMessage);
                            }
                            else if (menu == enterpriseMenuFile)
                            {
                                logMessage = string.Format(LocalResources.GetString("LOG_ENTERPRISE_FILE_ALREADY_MIGRATED"), menu);
                                SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Migrate, SummaryReportLogCategory.CuiFileForEnterprise, logMessage);
                            }
                            continue;
                        }

                        // The name is recorded before migrating, so a file that fails is not
                        // retried for a later profile.
                        processedFiles.Add(menu.ToLower());

                        CUIFileMigrator cuiFile = new CUIFileMigrator(menu, Logger, srcProdInfo, Migrator.destProductInfo(), profile);
                        disposer.AddDisposableObject(cuiFile);
                        // A file whose SourceFile is null is skipped without a log entry and gets
                        // no filesMap entry.
                        if (cuiFile.SourceFile != null)
                        {
                            // FindInitialTarget runs first, then SetFinalTarget returns Error
                            // (skip this file), NeedtoMerge (merge into the existing target), or
                            // any other value, which is treated as a copy that needs no merge.
                            cuiFile.FindInitialTarget();
                            CUIFileMigrator.SetFinalTargetResult setFinalTargetResult = cuiFile.SetFinalTarget(profileMigrator, ProductRegistryRootKey);
                            if (setFinalTargetResult != CUIFileMigrator.SetFinalTargetResult.Error)
                            {
                                bool success = true;
                                if (setFinalTargetResult == CUIFileMigrator.SetFinalTargetResult.NeedtoMerge)
                                {
                                    success = cuiFile.MergeFiles();
                                }

                                // success only gates the registry updates. The image DLL and slide
                                // copies and the collection of partials below run even when a
                                // merge failed.
                                if (success)
                                {
                                    // The target profile's MenuFile is pointed at the migrated
                                    // file's TargetFile path.
                                    if (menu == mainMenuFile)
                                    {
                                        // The target profile key is opened writable. This code
                                        // does not create it; a target profile without it keeps
                                        // its menu file.
                                        RegistryKey tempGenConfig = Registry.CurrentUser.OpenSubKey(m_CurrentTargetProfilePath.StripWOWFromCURegKey() + "\\General Configuration", true);
                                        tempGenConfig?.SetValue("MenuFile", cuiFile.TargetFile);
                                        tempGenConfig?.Close();

                                        // Add an entry about the change to the menu file
                                        logMessage = string.Format(LocalResources.GetString("LOG_MENU_FILE_CHANGE"), cuiFile.TargetFile);
                                        Logger.LogXMLElement(LogOperation.Information, LogCategory.Change, logMessage);
                                        SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Warning, SummaryReportLogCategory.CuiFileForMenu, cuiFile.TargetFile);
                                    }

                                    // If the enterprise file is the same as the main file, both
                                    // blocks run for the single list entry, and both registry
                                    // values get the same target path.
                                    if (menu == enterpriseMenuFile)
                                    {
                                        RegistryKey tempGenConfig = Registry.CurrentUser.OpenSubKey(m_CurrentTargetProfilePath.StripWOWFromCURegKey() + "\\General Configuration", true);
                                        tempGenConfig?.SetValue("EnterpriseMenuFile", cuiFile.TargetFile);
                                        tempGenConfig?.Close();

                                        // Add an entry about the change to the enterprise menu file
                                        logMessage = string.Format(LocalResources.GetString("LOG_ENTERPRISE_FILE_CHANGE"), cuiFile.TargetFile);
                                        Logger.LogXMLElement(LogOperation.Information, LogCategory.Change, logMessage);
                                        SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Warning, SummaryReportLogCategory.CuiFileForEnterprise, cuiFile.TargetFile);
                                    }
                                }

                                cuiFile.CopyImagesDll();
                                cuiFile.CopySldAndSlbFiles();


                                // Since regular CUI files refer to partial CUI files, we need to keep a list of the CUIX files refering to
                                // the CUI partial file in order to remove or add partial CUI files
                                filesMap.Add(cuiFile, new List<CUIFileMigrator>());

                                // The filesMap entry added above starts with an empty list; the
                                // partial pass appends each migrated partial to the list of its
                                // parent.
                                foreach (string partial in cuiFile.GetPartialsFromSource())
                                {
                                    // A partial is collected once per call (the comparison ignores
                                    // case). The first main file that references it becomes its
                                    // parent in mainFilesMap.
                                    if (partial.Length > 1 && !cuiPartialFilesMigrated.Contains(partial, true))
                                    {
                                        // ignore FusionPortal file in vertical
                                        if (!srcProdInfo.IsBeforeJaws() || string.Compare(partial, "AcFusion.cuix", StringComparison.OrdinalIgnoreCase) != 0)
                                        {
                                            // Reached for every new partial except AcFusion.cuix
                                            // (compared ignoring case) when the source
                                            // IsBeforeJaws.
                                            cuiPartialFilesMigrated.Add(partial);
                                            if (!mainFilesMap.Contains(partial))
                                            {
                                                mainFilesMap.Add(partial, cuiFile);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The count is of distinct partials collected, logged before they are
                    // migrated, so it includes partials that are skipped later.
                    logMessage = string.Format(LocalResources.GetString("LOG_PATIAL_FILE_MIGRATED"), cuiPartialFilesMigrated.Count);
                    SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);

                    // Process the cascaded partial cui files
                    foreach (string partial in cuiPartialFilesMigrated)
                    {
                        // A partial already handled, whether for an earlier profile or as a main
                        // file, is reported and skipped, and it is not added to its parent's list.
                        if (processedFiles.Contains(partial.ToLower()))
                        {
                            logMessage = string.Format(LocalResources.GetString("LOG_PATIAL_FILE_ALREADY_MIGRATED"), partial);
                            SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Warning, SummaryReportLogCategory.CuiPartialFileMerged, logMessage);
                            continue;
                        }

                        // Recorded before migration, like the main files, so a failure is not
                        // retried for a later profile.
                        processedFiles.Add(partial.ToLower());

                        CUIFileMigrator cuiPartial = new CUIFileMigrator(partial, Logger, srcProdInfo, Migrator.destProductInfo(), profile);
                        disposer.AddDisposableObject(cuiPartial);

                        // A partial whose SourceFile is null is skipped without a log entry or a
                        // summary entry.
                        if (cuiPartial.SourceFile != null)
                        {
                            cuiPartial.FindInitialTarget();

                            // Overrides the target CUI file with the others; a Partial CUI file has the same relative
                            // path the CUI file that contains the reference
                            CUIFileMigrator.SetFinalTargetResult setFinalTargetResult = cuiPartial.SetFinalTarget(profileMigrator, ProductRegistryRootKey);
                            if (setFinalTargetResult != CUIFileMigrator.SetFinalTargetResult.Error)
                            {
                                // The parent is the first main file whose source referenced this
                                // partial, as recorded in mainFilesMap during the first pass.
                                CUIFileMigrator parentCUIFile = null;
                                if (mainFilesMap.Contains(partial))
                                {
                                    parentCUIFile = mainFilesMap[partial] as CUIFileMigrator;
                                }

                                // The parent is set before the merge and copy steps, so the
                                // partial's target handling can refer to the parent.
                                cuiPartial.setParentCUIFile(parentCUIFile);

                                if (setFinalTargetResult == CUIFileMigrator.SetFinalTargetResult.NeedtoMerge)
                                {
                                    // Unlike main files, the merge result of a partial is not
                                    // checked; copies and the log entry follow either way.
                                    cuiPartial.MergeFiles();
                                }

                                cuiPartial.CopyImagesDll();
                                cuiPartial.CopySldAndSlbFiles();

                                // The parent's key was added in the first pass, so the list is
                                // found and the partial joins the references that count as
                                // resolved.
                                var partials = filesMap[parentCUIFile] as IList<CUIFileMigrator>;
                                if (partials != null)
                                    partials.Add(cuiPartial);

                                // The log message says merge or copy according to the
                                // SetFinalTarget result, with source and target paths.
                                if (setFinalTargetResult == CUIFileMigrator.SetFinalTargetResult.NeedtoMerge)
                                {
                                    logMessage = string.Format(LocalResources.GetString("LOG_FILE_MERGE"), cuiPartial.SourceFile, cuiPartial.TargetFile);
                                }
                                else
                                {
                                    logMessage = string.Format(LocalResources.GetString("LOG_FILE_COPY"), cuiPartial.SourceFile, cuiPartial.TargetFile);
                                }

                                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Change, logMessage);
                                SummaryReportLogUtil.LogData.AddProfileXMLElement(profile, SummaryReportLogSection.CuiProfileFiles, LogOperation.Warning, SummaryReportLogCategory.CuiPartialFileMerged, logMessage);
                            }
                        }
                    }

                    // Remove partial files in main cui files from source that are not found in target
                    foreach (CUIFileMigrator cuiFile in filesMap.Keys)
                    {
                        // Each main file gets the list of partials migrated in this call; a
                        // referenced partial that was skipped (already handled or missing source)
                        // is absent from its list.
                        CUIFileMigrator.RemoveUnresolvedReferences(cuiFile, filesMap[cuiFile] as IList<CUIFileMigrator>);
                    }

                    // Remove installedApplications section in Carlisle CUI target if exists
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Migrator.destProductInfo().m_regRootKey.StripWOWFromCURegKey(), true))
                    {
                        //
                        // Now, go clean up the target file
                        if (key != null && key.OpenSubKey("InstalledApplications") is RegistryKey installedApplications) 
                        {
                            // The subkey is opened only to test that it exists, then closed before
                            // DeleteSubKeyTree removes it and everything under it from the
                            // destination root.
                            installedApplications.Close();
                            key.DeleteSubKeyTree("InstalledApplications");
                        }
                    }

                    // Delete key in Carlisle CUI target if exists
                    using (RegistryKey profileConfig = Migrator.GetProfileGeneralRegKey(Migrator.destProductInfo().m_regRootKey, profile, true))
                    {
                        if (profileConfig != null)
                        {
                            // Passing false makes DeleteValue do nothing when the value is absent
                            // instead of throwing.
                            profileConfig.DeleteValue("ACET-ACETMAIN-MENULOADED", false);
                        }
                    }
                }
                finally
                {
                    // Closes the CuiFileMigration section opened at the start, even when a step
                    // threw.
                    Logger.LogXMLEndSection();
                }
            }
        }

        /// <summary>
        /// Migrates the profile with mnu file selected
        /// </summary>
        /// <param name="profileMigrator">The profile migrator object</param>
        /// <param name="processedFiles">string collection</param>
        /// <param name="menuFiles">menu files</param>
        /// <param name="mainMenuFile">Main menu file</param>
        /// <param name="genConfig">general config</param>        
        internal void MigrateMNUFiles(ProfileMigrator profileMigrator, StringCollection processedFiles, StringCollection menuFiles, ref string mainMenuFile, ref RegistryKey genConfig)
        {
            try
            {
                // The MnuMnsFile section is closed in the finally block whichever return path is
                // taken.
                Logger.LogXMLStartSection(LogSection.MnuMnsFile);

                // prerio - first Handle the main menu file if needed
                if (menuFiles.Count > 0)
                {
                    // menuFiles[0] is the main menu file when the profile named one; otherwise it
                    // is the enterprise file, which is then converted here as the main file.
                    MNUFileMigrator mnuFileMigrator = new MNUFileMigrator(menuFiles[0], Logger);
                    // With no readable source the conversion is skipped, but the list is still
                    // cleared below.
                    if (mnuFileMigrator.OriginalSource != null)
                    {
                        // Convert the prerio MNU file. It will be automatically added to the
                        // Profile pref file as the main cui file if its MenuGroups are not empty. If
                        // we can find our target CUI main menu file, we will also add it as the partial
                        // cui file for the target file. This logic should probably be moved into the
                        // cui file migrator object and placed in a profile pass 3 after we have migrated
                        // all of our prerio menu files. But for release 1 we are simply going to assume that
                        // there is only one menu file migrated (which will always be true when we are exporting
                        // from a profile)
                        mnuFileMigrator.ConvertToCUIx(profileMigrator, ProductRegistryRootKey, true);
                        // The converted target path is recorded as given, not lower-cased as in
                        // the CUIx path.
                        processedFiles.Add(mnuFileMigrator.TargetCUIPath);
                    }

                    // Cleared so the list can be rebuilt from the Menus key, holding only partial
                    // and enterprise files.
                    menuFiles.Clear();
                }

                // go get our enterprise and partial menus (if any)
                genConfig.Close();
                // The caller's key was closed and the variable now holds the Menus key; because of
                // ref, the caller closes whatever key is current when this returns.
                genConfig = Registry.CurrentUser.OpenSubKey(m_CurrentSourceProfilePath.StripWOWFromCURegKey() + "\\Menus");
                // With no Menus key the method ends after the main file conversion.
                if (genConfig == null)
                    return;

                //
                // get all the partial and enterprise files
                string[] vns = genConfig.GetValueNames();
                if (vns != null && vns.Length > 0)
                {
                    foreach (string vn in vns)
                    {
                        // Only value names starting with Group are read, compared ordinally and so
                        // case-sensitively.
                        if (vn.StartsWith("Group", StringComparison.Ordinal))
                        {
                            string file = (string)genConfig.GetValue(vn);
                            if (file != null)
                            {
                                // A value with a space after its first character keeps only the
                                // text after the first space: MYGRP menus\extra.mnu becomes
                                // menus\extra.mnu, and MYGRP my menus\x.mnu becomes my
                                // menus\x.mnu.
                                if (file.IndexOf(" ", StringComparison.Ordinal) > 0)
                                {
                                    file = file.Substring(file.IndexOf(" ", StringComparison.Ordinal) + 1);
                                }
                                // Entries of length one or less, and names already listed, are not
                                // added.
                                if (file.Length > 1 && !menuFiles.Contains(file, true))
                                {
                                    menuFiles.Add(file);
                                }
                            }
                        }
                    }
                }

                //
                // Migrate our partial (and possibly enterprise) files (we'll skip pre-R13 and
                // our initial MNU file
                genConfig.Close();
                // The target profile's General Configuration is read through
                // CurrentTargetProfilePath, read-only, so a MenuFile written by the main
                // conversion can be seen.
                genConfig = Registry.CurrentUser.OpenSubKey(CurrentTargetProfilePath.StripWOWFromCURegKey() + "\\General Configuration");
                if (genConfig == null)
                    return;

                CustomizationSection mainSection = null;

                //
                // If we don't have a main menu file, need to get it from the CUI folder
                mainMenuFile = (String)genConfig.GetValue("MenuFile");
                // When the target profile names no menu file, the first default support file named
                // after the destination product id plus CustomizationSection.EXTENSION_OPC is
                // used; because of ref, the caller sees this value too.
                if (mainMenuFile == null || mainMenuFile.Length < 1)
                {
                    String dFname = profileMigrator.DestProdInfo.m_productId + CustomizationSection.EXTENSION_OPC;
                    mainMenuFile = Migrator.FindFirstDefaultSupportFile(IsACAD, dFname, ProductRegistryRootKey);
                }

                // Without a main file name, partials are still converted but not attached to any
                // main file.
                if (mainMenuFile != null && mainMenuFile.Length > 1)
                {
                    mainSection = new CustomizationSection(mainMenuFile);
                }

                foreach (string partialFile in menuFiles)
                {
                    // Each collected partial or enterprise file gets its own converter; a file
                    // with no readable source is skipped.
                    MNUFileMigrator mnuPartialFileMigrator = new MNUFileMigrator(partialFile, Logger);
                    if (mnuPartialFileMigrator.OriginalSource != null)
                    {
                        // Note ; we don't want to add the newly created cui file to the profile cui file list, we're only converting. We perform the
                        // configuration of the target file after we've merged/copied the original
                        mnuPartialFileMigrator.ConvertToCUIx(profileMigrator, ProductRegistryRootKey, false);
                        // Only targets marked LoadTarget are attached to the main file and
                        // recorded as processed.
                        if (mnuPartialFileMigrator.LoadTarget)
                        {
                            //
                            // Now add the file to our partial cui list (if not already exists), but do not add the pre-r13 MNU file
                            if (mainSection != null)
                            {
                                Boolean partialExists = false;
                                foreach (string v in mainSection.PartialCuiFiles)
                                {
                                    string v1 = Path.GetFileName(v);
                                    string v2 = Path.GetFileName(mnuPartialFileMigrator.TargetCUIPath);
                                    if (String.Compare(v1, v2, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        partialExists = true;
                                        break;
                                    }
                                }

                                if (!partialExists)
                                {
                                    // The main file is saved after each new partial, so it is
                                    // written once per partial added.
                                    mainSection.PartialCuiFiles.Add(mnuPartialFileMigrator.TargetCUIPath);
                                    mainSection.Save();
                                }
                            }

                            // Recorded so later profiles skip this converted file.
                            processedFiles.Add(mnuPartialFileMigrator.TargetCUIPath);
                        }
                    }
                }
            }
            finally
            {
                // Closes the MnuMnsFile section on every path, including the early returns.
                Logger.LogXMLEndSection();
            }
        }


        /// <summary>
        /// Migrate LIN files
        /// </summary>
        internal void MigrateLineFiles()
        {
            String logMessage;

            var srcProdInfo = Migrator.SourceProdInfo;

            // The LOG_LINE resource text separates this step in the file log.
            Logger.Log2File(LocalResources.GetString("LOG_LINE"));
            try //catch for for acad.lin
            {
                // One DefaultAcadLinFile section covers both the standard and the iso line type
                // files, since both sit in the same try block.
                Logger.LogXMLStartSection(LogSection.DefaultAcadLinFile);

                //
                // ACAD lin files
                //
                string sFile = srcProdInfo.m_productId.ToLower() + ".lin";
                // Source and target names come from the lower-cased ids of the two products, so a
                // product id of abc gives abc.lin.
                string dFile = ProdInfo.m_productId.ToLower() + ".lin";

                // Each name is resolved as a default support file under its own product's registry
                // root.
                string srcName = Migrator.FindFirstDefaultSupportFile(IsACAD, sFile, srcProdInfo.m_regRootKey);
                string tarName = Migrator.FindFirstDefaultSupportFile(IsACAD, dFile, ProductRegistryRootKey);
                // One LINFileMigrator serves both the standard and the iso file.
                LINFileMigrator linFileMigrator = new LINFileMigrator();
                StringCollection retFiles = linFileMigrator.MigrateFile(srcName, tarName);
                // An error entry is added only when nothing was migrated and the migrator left a
                // message; zero items with no message is reported as a plain count of zero.
                if ((retFiles.Count == 0) && (!string.IsNullOrEmpty(linFileMigrator.LastErrorMessage)))
                {
                    SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, linFileMigrator.LastErrorMessage);
                }


                // The file log gets the full message with both paths; the summary below gets a
                // count without paths plus separate source and target entries.
                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED"), retFiles.Count, dFile + LocalResources.GetString("LOG_LINE_PATTERNS"), srcName, tarName);

                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.OtherFile, logMessage);

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED_WITHOUT_PATH"), retFiles.Count, LocalResources.GetString("LOG_LINE_PATTERNS"));

                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadLinFile, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadLinFile, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, srcName);
                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadLinFile, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, tarName);

                //
                // ACAD iso lin files
                //
                sFile = srcProdInfo.m_productId.ToLower() + "iso.lin";
                // Second pass for the iso variant, with the same steps and its own summary
                // section.
                dFile = ProdInfo.m_productId.ToLower() + "iso.lin";
                srcName = Migrator.FindFirstDefaultSupportFile(IsACAD, sFile, srcProdInfo.m_regRootKey);
                tarName = Migrator.FindFirstDefaultSupportFile(IsACAD, dFile, ProductRegistryRootKey);
                retFiles = linFileMigrator.MigrateFile(srcName, tarName);
                if ((retFiles.Count == 0) && (!string.IsNullOrEmpty(linFileMigrator.LastErrorMessage)))
                {
                    SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, linFileMigrator.LastErrorMessage);
                }

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED"), retFiles.Count, dFile + LocalResources.GetString("LOG_LINE_PATTERNS"), srcName, tarName);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.OtherFile, logMessage);

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED_WITHOUT_PATH"), retFiles.Count, LocalResources.GetString("LOG_LINE_PATTERNS"));

                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadLinIsoFile, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadLinIsoFile, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, srcName);
                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadLinIsoFile, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, tarName);
            }
            catch (Exception exc)
            {
                logMessage = String.Format(LocalResources.GetString("ERROR_ACAD_LINE"), ProdInfo.m_product, exc.Message);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, logMessage);
                Migrator.m_bErrors = true;
                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
            }
            finally
            {
                Logger.LogXMLEndSection();
            }

        }

        /// <summary>
        /// Migrate user LIN files
        /// </summary>
        internal void MigrateUserLineFiles()
        {
            String logMessage;

            var srcProdInfo = Migrator.SourceProdInfo;

            Logger.Log2File(LocalResources.GetString("LOG_LINE"));
            try //catch for for .lin
            {
                // The UserLinFile section is opened inside the try block and closed in the finally
                // block.
                Logger.LogXMLStartSection(LogSection.UserLinFile);

                //
                //lin files
                //
                string dFile = ProdInfo.m_productId.ToLower() + ".lin";
                // Both folders are located with the destination product's file name, so the source
                // folder is the one holding a file named after the current product id.
                string srcName = Migrator.FindDefaultSupportFileDir(IsACAD, dFile, srcProdInfo.m_regRootKey);
                string tarName = Migrator.FindDefaultSupportFileDir(IsACAD, dFile, ProductRegistryRootKey);
                // Every .lin file in the source folder is copied into the target folder; retFiles
                // gives the count that is logged.
                StringCollection retFiles = FileMigrator.CopyFilesToNewDir(srcName, tarName, "*.lin", false);

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED"), retFiles.Count, LocalResources.GetString("LOG_USER_LIN_FILES"), srcName, tarName);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Copy, logMessage);

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED_WITHOUT_PATH"), retFiles.Count, LocalResources.GetString("LOG_USER_LIN_FILES"));

                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadUserLinFile, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadUserLinFile, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, srcName);
                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.DefaultAcadUserLinFile, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, tarName);
            }
            catch (Exception exc)
            {
                logMessage = String.Format(LocalResources.GetString("ERROR_USER_LINE"), exc.Message);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, logMessage);
                Migrator.m_bErrors = true;
                // Failures go to the common data files section of the summary, next to the
                // standard line type errors.
                SummaryReportLogUtil.LogData.AddLineTypeXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);

            }
            finally
            {
                Logger.LogXMLEndSection();
            }
        }

        /// <summary>
        /// Migrate Hatch Pattern files
        /// </summary>
        internal void MigrateHatchFiles()
        {
            String logMessage;

            var srcProdInfo = Migrator.SourceProdInfo;

            Logger.Log2File(LocalResources.GetString("LOG_LINE"));
            try //catch for for acad.pat
            {
                // One DefaultAcadPatFile section covers both the standard and the iso hatch
                // pattern files.
                Logger.LogXMLStartSection(LogSection.DefaultAcadPatFile);

                //
                //ACAD pat files
                //
                string sFile = srcProdInfo.m_productId.ToLower() + ".pat";
                // Named from the lower-cased product ids, as for line types: a product id of abc
                // gives abc.pat.
                string dFile = ProdInfo.m_productId.ToLower() + ".pat";
                string srcName = Migrator.FindFirstDefaultSupportFile(IsACAD, sFile, srcProdInfo.m_regRootKey);
                string tarName = Migrator.FindFirstDefaultSupportFile(IsACAD, dFile, ProductRegistryRootKey);
                PATFileMigrator patFileMigrator = new PATFileMigrator();
                StringCollection retFiles = patFileMigrator.MigrateFile(srcName, tarName);
                // As for line types, an error entry is added only for a zero count that comes with
                // a message from the migrator.
                if ((retFiles.Count == 0) && (!string.IsNullOrEmpty(patFileMigrator.LastErrorMessage)))
                {
                    SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, patFileMigrator.LastErrorMessage);
                }

                // The pattern text is the LOG_HATCH_PATTERNS resource, appended to the target file
                // name.
                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED"), retFiles.Count, dFile + String.Format(LocalResources.GetString("LOG_HATCH_PATTERNS")), srcName, tarName);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.OtherFile, logMessage);

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED_WITHOUT_PATH"), retFiles.Count, LocalResources.GetString("LOG_HATCH_PATTERNS"));

                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadPatFile, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadPatFile, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, srcName);
                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadPatFile, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, tarName);

                //
                // ACAD iso pat files
                //

                sFile = srcProdInfo.m_productId.ToLower() + "iso.pat";
                // Iso pass, with the same steps written to its own summary section.
                dFile = ProdInfo.m_productId.ToLower() + "iso.pat";
                srcName = Migrator.FindFirstDefaultSupportFile(IsACAD, sFile, srcProdInfo.m_regRootKey);
                tarName = Migrator.FindFirstDefaultSupportFile(IsACAD, dFile, ProductRegistryRootKey);
                retFiles = patFileMigrator.MigrateFile(srcName, tarName);
                if ((retFiles.Count == 0) && (!string.IsNullOrEmpty(patFileMigrator.LastErrorMessage)))
                {
                    SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, patFileMigrator.LastErrorMessage);
                }

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED"), retFiles.Count, dFile + String.Format(LocalResources.GetString("LOG_HATCH_PATTERNS")), srcName, tarName);

                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.OtherFile, logMessage);

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED_WITHOUT_PATH"), retFiles.Count, LocalResources.GetString("LOG_HATCH_PATTERNS"));

                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadPatIsoFile, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadPatIsoFile, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, srcName);
                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadPatIsoFile, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, tarName);
            }
            catch (Exception exc)
            {
                logMessage = String.Format(LocalResources.GetString("ERROR_ACAD_PATTERN"), ProdInfo.m_product, exc.Message);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, logMessage);
                Migrator.m_bErrors = true;
                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
            }
            finally
            {
                Logger.LogXMLEndSection();
            }
        }

        /// <summary>
        /// Migrate User Hatch Pattern files
        /// </summary>
        internal void MigrateUserHatchFiles()
        {
            String logMessage;

            var srcProdInfo = Migrator.SourceProdInfo;

            Logger.Log2File(LocalResources.GetString("LOG_LINE"));
            try //catch for for .pat
            {
                Logger.LogXMLStartSection(LogSection.UserPatFile);

                //
                //pat files
                //
                string dFile = ProdInfo.m_productId.ToLower() + ".pat";
                // As for user line types, both folders are found using the destination product's
                // .pat name.
                string srcName = Migrator.FindDefaultSupportFileDir(IsACAD, dFile, srcProdInfo.m_regRootKey);
                string tarName = Migrator.FindDefaultSupportFileDir(IsACAD, dFile, ProductRegistryRootKey);
                // Every .pat file in the source folder is copied; the count feeds both log
                // messages.
                StringCollection retFiles = FileMigrator.CopyFilesToNewDir(srcName, tarName, "*.pat", false);
                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED"), retFiles.Count, LocalResources.GetString("LOG_HATCH_USER_PAT"), srcName, tarName);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Copy, logMessage);

                logMessage = String.Format(LocalResources.GetString("LOG_ITEMS_MIGRATED_WITHOUT_PATH"), retFiles.Count, LocalResources.GetString("LOG_HATCH_USER_PAT"));

                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadUserPatFile, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadUserPatFile, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, srcName);
                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.DefaultAcadUserPatFile, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, tarName);
            }
            catch (Exception exc)
            {
                logMessage = String.Format(LocalResources.GetString("ERROR_USER_PATTERN"), exc.Message);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, logMessage);
                Migrator.m_bErrors = true;
                SummaryReportLogUtil.LogData.AddHatchPatternXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
            }
            finally
            {
                Logger.LogXMLEndSection();
            }
        }


        /// <summary>
        /// Migrates the PGP files
        /// </summary>
        internal void MigratePGPFiles()
        {
            String logMessage;

            var srcProdInfo = Migrator.SourceProdInfo;

            Logger.Log2File(LocalResources.GetString("LOG_LINE"));
            try
            {
                Logger.LogXMLStartSection(LogSection.DefaultAcadPGPFile);

                string sFile = srcProdInfo.m_productId.ToLower() + ".pgp";
                // Source and target PGP names come from the two products' lower-cased ids.
                string dFile = ProdInfo.m_productId.ToLower() + ".pgp";
                string srcName = Migrator.FindFirstDefaultSupportFile(IsACAD, sFile, srcProdInfo.m_regRootKey);
                string tarName = Migrator.FindFirstDefaultSupportFile(IsACAD, dFile, ProductRegistryRootKey);

                var pgpFileMigrator = new PGPFileMigrator();
                // Only the count of items migrated is logged; the returned names are not used
                // further.
                StringCollection retFiles = pgpFileMigrator.MigrateFile(srcName, tarName);

                logMessage = String.Format(LocalResources.GetString("PGP_MIGRATED"), retFiles.Count);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.OtherFile, logMessage);

                logMessage = String.Format(LocalResources.GetString("PGP_MIGRATED_COUNT"), retFiles.Count);
                SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.DefaultAcadPGPFile, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.DefaultAcadPGPFile, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, srcName);
                SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.DefaultAcadPGPFile, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, tarName);
            }
            catch (Exception exc)
            {
                logMessage = String.Format(LocalResources.GetString("ERROR_ACAD_PGP"), ProdInfo.m_productId.ToLower(), exc.Message);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, logMessage);
                Migrator.m_bErrors = true;
                // Unlike the line type and hatch steps, a PGP failure is filed under the PGP
                // section itself, not the common data files section.
                SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.DefaultAcadPGPFile, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
            }
            finally
            {
                Logger.LogXMLEndSection();
            }

        }


        /// <summary>
        /// Copy MyFavMatLibrary files
        /// </summary>
        internal void MigrateMyFavMaterialLibrary()
        {
            String logMessage;

            var srcProdInfo = Migrator.SourceProdInfo;

            Logger.Log2File(LocalResources.GetString("LOG_LINE"));
            try
            {
                Logger.LogXMLStartSection(LogSection.MyFavmatLibFile);
                //
                //
                var myFavLibMigrator = new MyFavMatLibMigrator(srcProdInfo.m_regRootKey,
                    ProductRegistryRootKey, Logger);

                // The result supplies the source and target library paths used in both logs.
                MatLibMigrationResult migrationResult = myFavLibMigrator.Migrate();


                //
                // Now log our success
                logMessage = String.Format(LocalResources.GetString("MY_FAV_MATLIB_MIGRATED"), migrationResult.SourceLib, migrationResult.TargetLib);
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.OtherFile, logMessage);

                // The summary gets a fixed description plus the two paths, not a count.
                SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.AcadMyFavmatLibFile, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, LocalResources.GetString("MY_FAV_MATLIB_MIGRATED_DESC"));
                SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.AcadMyFavmatLibFile, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, migrationResult.SourceLib);
                SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.AcadMyFavmatLibFile, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, migrationResult.TargetLib);
            }
            catch (Exception exc)
            {
                logMessage = LocalResources.GetString("MY_FAV_MATLIB_MIGRATED_ERROR") + exc.Message;
                Logger.Log2File(logMessage);
                Logger.LogXMLElement(LogOperation.Warning, LogCategory.Error, logMessage);
                Migrator.m_bErrors = true;
                SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.AcadMyFavmatLibFile, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
            }
            finally
            {
                Logger.LogXMLEndSection();
            }

        }    

        /// <summary>
        /// Migrates the Template Files.
        /// </summary>
        internal void MigrateTemplateFiles()
        {
            var templateFiles = new StringCollection();
            var srcProdInfo = Migrator.SourceProdInfo;
            var destProdInfo = Migrator.destProductInfo();

            // Get our source and target path
            string sourcePath = srcProdInfo.m_regRootKey.GetLocalRootFolder() + "Template";
            // The folder name is joined with no separator, so the root folder string is taken to
            // end with one.
            string targetPath = destProdInfo.m_regRootKey.GetLocalRootFolder() + "Template";

            // Read our source files
            string[] templates = GetTemplateFileList(srcProdInfo, sourcePath);
            // Templates come from the top-level folder and from its immediate subfolders only.
            if (templates != null && templates.Length > 0)
            {
                templateFiles.AddRange(templates);
            }

            // With no templates the method returns without any summary entry, unlike the plot
            // steps, which log a count of zero.
            if (templateFiles.Count == 0)
                return;

            int count = 0;            
            string logMessage = string.Empty;
            foreach (string sourceFile in templateFiles)
            {
                try
                {
                    // Set the target file name. We support environment variables
                    // but they are vertical specific. So we will set them before
                    // attempting to set the target file path
                    string encoded = srcProdInfo.EnvVars.Encode(sourceFile);
                    // The source path is encoded with the source product's variables and expanded
                    // with the destination's, so a file under a folder held in those variables
                    // lands at the same relative spot under the destination's folder.
                    string targetFile = destProdInfo.EnvVars.Expand(encoded);

                    // make sure we have our target dir
                    string targetDir = Path.GetDirectoryName(targetFile);
                    // Missing target folders are created first, so the copy does not fail for a
                    // new subfolder.
                    if (!String.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }


                    // Top-level templates always overwrite the target. A subfolder template is
                    // copied only when no target file exists, so Template\a.dwt is replaced while
                    // an existing Template\Sub\b.dwt is kept.
                    if (Path.GetDirectoryName(sourceFile).Equals(sourcePath, StringComparison.InvariantCultureIgnoreCase) || !File.Exists(targetFile))
                    {
                        CachedFileCopier.Copy(sourceFile, targetFile, true);
                        // Only actual copies are counted; skipped files are not.
                        ++count;
                    }

                    // The copy message is logged for skipped files too, with both paths.
                    logMessage = String.Format(LocalResources.GetString("COPY_SUMMARY"), sourceFile, targetFile);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLElement(LogOperation.Information, LogCategory.Copy, logMessage);
                }
                catch (Exception exc)
                {
                    logMessage = String.Format(LocalResources.GetString("ERROR_FILE_IO"), exc.Message);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLElement(LogOperation.Information, LogCategory.Error, logMessage);
                    Migrator.m_bErrors = true;
                    SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.DrawingTmeplateFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
                }
            }

            // The summary gets the number of files copied plus the two root template folders.
            logMessage = String.Format(LocalResources.GetString("COPY_DRAWING_TEMPLATE_COUNT"), count);
            SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.DrawingTmeplateFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
            SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.DrawingTmeplateFiles, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, sourcePath);
            SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.DrawingTmeplateFiles, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, targetPath);
        }


        /// <summary>
        /// Migrates the Shape Files.
        /// </summary>
        internal void MigrateShapeFiles()
        {
            var shapeFiles = new StringCollection();
            var srcProdInfo = Migrator.SourceProdInfo;
            var destProdInfo = Migrator.destProductInfo();

            // Get our source and target path
            string sourcePath = srcProdInfo.m_regRootKey.GetRoamableRootFolder() + "Support";
            // Shapes come from the Support folder under each product's roamable root.
            string targetPath = destProdInfo.m_regRootKey.GetRoamableRootFolder() + "Support";

            // Read our source files
            string[] shapes = CreateFileList(srcProdInfo, sourcePath, "shx");
            // Only .shx files directly in that folder are listed; subfolders are not searched.
            if (shapes != null)
            {
                shapeFiles.AddRange(shapes);
            }

            // If no files, return
            if (shapeFiles.Count == 0)
                return;

            // Let's copy the files. We may want to compare, but for now we'll simply flattenize
            // everything (IE a ":\ac2008\support\fonts\romans.shx" will be copied to ":\ac2007\support\romans.shx"

            int count = 0;
            string logMessage = string.Empty;
            foreach (string sourceFile in shapeFiles)
            {
                try
                {
                    // Set the target file name. We support environment variables
                    // but they are vertical specific. So we will set them before
                    // attempting to set the target file path
                    string encoded = srcProdInfo.EnvVars.Encode(sourceFile);
                    string targetFile = destProdInfo.EnvVars.Expand(encoded);

                    // make sure we have our target dir
                    string targetDir = Path.GetDirectoryName(targetFile);
                    if (!String.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }

                    // Every shape file overwrites its target, unlike templates, which keep
                    // existing subfolder files.
                    CachedFileCopier.Copy(sourceFile, targetFile, true);
                    ++count;

                    logMessage = String.Format(LocalResources.GetString("COPY_SUMMARY"), sourceFile, targetFile);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLElement(LogOperation.Information, LogCategory.Copy, logMessage);
                }
                catch (Exception exc)
                {
                    // Per-file failures are logged and flagged without stopping the loop.
                    logMessage = String.Format(LocalResources.GetString("ERROR_FILE_IO"), exc.Message);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLElement(LogOperation.Information, LogCategory.Error, logMessage);
                    Migrator.m_bErrors = true;
                    SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.ShapeFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
                }
            }

            // The summary gets the number of shape files copied and the two Support folders.
            logMessage = String.Format(LocalResources.GetString("COPY_SHAPEFILES_COUNT"), count);
            SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.ShapeFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
            SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.ShapeFiles, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, sourcePath);
            SummaryReportLogUtil.LogData.AddGeneralXMLElement(SummaryReportLogSection.ShapeFiles, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, targetPath);

        }

        /// <summary>
        /// Migrates the Plot Files.
        /// </summary>
        internal void MigratePlotFiles()
        {
            // The mapping file is loaded once and shared by the three plot steps, which run one
            // after another; a failure inside one step's file loop does not stop the others.
            var migrationProfileUtil = new MigrationProfileUtil(
                ProductSpecificFilePaths.Instance.GetProductSpecificFilePath("ValraTro.xml"));

            // For our plot files we need to manually copy PMP, PC3 and style sheet files.
            MigratePrinterConfigFiles(migrationProfileUtil);
            MigratePrinterDescFiles(migrationProfileUtil);
            MigratePrinterStyleSheetFiles(migrationProfileUtil);
        }

        /// <summary>
        /// Migrates the Printer Description (PMP) Files.
        /// </summary>
        internal void MigratePrinterDescFiles(MigrationProfileUtil profileUtil)
        {
            var printerDescFiles = new StringCollection();
            var srcProdInfo = Migrator.SourceProdInfo;
            var destProdInfo = Migrator.destProductInfo();

            // We'll copy all pmp files from the path read from the XML mapping file
            string key = profileUtil.GetDefaultPath("General\\PrinterDescDir");
            // The same mapping key is expanded against each product's variables; an empty or null
            // result falls back to Plotters\PMP Files under that product's roamable root.
            string src = srcProdInfo.EnvVars.Expand(key);
            string dest = destProdInfo.EnvVars.Expand(key);
            if (String.IsNullOrEmpty(src))
            {
                src = srcProdInfo.m_regRootKey.GetRoamableRootFolder() + "Plotters\\PMP Files";
            }
            if (String.IsNullOrEmpty(dest))
            {
                dest = destProdInfo.m_regRootKey.GetRoamableRootFolder() + "Plotters\\PMP Files";
            }


            // Get a list of files and add them
            string[] printerDescFilesList = CreateFileList(srcProdInfo, src, "pmp");
            if (printerDescFilesList != null)
            {
                printerDescFiles.AddRange(printerDescFilesList);
            }

            string logMessage = string.Empty;
            // With no PMP files, a count of zero and both folders are still written to the
            // summary.
            if (printerDescFiles.Count == 0)
            {
                logMessage = String.Format(LocalResources.GetString("PMP_SUMMARY_WITHOUT_PATH"), 0);
                SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PMPFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PMPFiles, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, src);
                SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PMPFiles, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, dest);

                return;
            }

            int count = 0;
            foreach (var sourceFile in printerDescFiles)
            {
                try
                {
                    // Set the target file name. We support environment variables
                    // but they are vertical specific. So we will set them before
                    // attempting to set the target file path
                    string encoded = srcProdInfo.EnvVars.Encode(sourceFile);
                    string targetFile = destProdInfo.EnvVars.Expand(encoded);

                    // make sure we have our target dir
                    string targetDir = Path.GetDirectoryName(targetFile);
                    if (!String.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }

                    // Each file overwrites its target; a failure is logged and flagged, and the
                    // loop goes on.
                    CachedFileCopier.Copy(sourceFile, targetFile, true);
                    ++count;

                    logMessage = String.Format(LocalResources.GetString("COPY_SUMMARY"), sourceFile, targetFile);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLElement(LogOperation.Information, LogCategory.Copy, logMessage);
                }
                catch (Exception exc)
                {
                    logMessage = String.Format(LocalResources.GetString("ERROR_FILE_IO"), exc.Message);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLElement(LogOperation.Information, LogCategory.Error, logMessage);
                    Migrator.m_bErrors = true;
                    // Per-file failures are filed under common data files; the summary count below
                    // counts only files actually copied.
                    SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
                }
            }

            logMessage = String.Format(LocalResources.GetString("PMP_SUMMARY_WITHOUT_PATH"), count);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PMPFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PMPFiles, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, src);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PMPFiles, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, dest);
        }

        /// <summary>
        /// Migrates the Printer Style Sheet (STB and CTB files) Files.
        /// </summary>
        internal void MigratePrinterStyleSheetFiles(MigrationProfileUtil profileUtil)
        {
            var printerStyleSheetFiles = new StringCollection();
            var srcProdInfo = Migrator.SourceProdInfo;
            var destProdInfo = Migrator.destProductInfo();

            // We'll copy all stb and ctb files first from the sdk or by reading the XML mapping file
            string key = profileUtil.GetDefaultPath("General\\PrinterStyleSheetDir");
            string src = srcProdInfo.EnvVars.Expand(key);
            string dest = destProdInfo.EnvVars.Expand(key);
            // Without a mapped path, an IsBeforeGator source uses Plot Styles directly under its
            // roamable root. A mapped path for such a source has every \Plotters removed,
            // case-sensitively: X\Plotters\Plot Styles becomes X\Plot Styles.
            if (String.IsNullOrEmpty(src))
            {
                if (srcProdInfo.IsBeforeGator())
                {
                    src = srcProdInfo.m_regRootKey.GetRoamableRootFolder() + "Plot Styles";
                }
                else
                {
                    src = srcProdInfo.m_regRootKey.GetRoamableRootFolder() + "Plotters\\Plot Styles";
                }
            }
            else if (srcProdInfo.IsBeforeGator())
            {
                // Just in case things aren't perfect
                src = src.Replace("\\Plotters", "");
            }

            // The destination always falls back to Plotters\Plot Styles, whatever the source
            // release.
            if (String.IsNullOrEmpty(dest))
            {
                dest = destProdInfo.m_regRootKey.GetRoamableRootFolder() + "Plotters\\Plot Styles";
            }


            // Add these for the two available environment vars
            string[] printerStyleSheetFilesList = CreateFileList(srcProdInfo, src, "stb");
            // Both .stb and .ctb files are listed from the same source folder; a missing folder
            // gives null and adds nothing.
            if (printerStyleSheetFilesList != null)
            {
                printerStyleSheetFiles.AddRange(printerStyleSheetFilesList);
            }

            printerStyleSheetFilesList = CreateFileList(srcProdInfo, src, "ctb");
            if (printerStyleSheetFilesList != null)
            {
                printerStyleSheetFiles.AddRange(printerStyleSheetFilesList);
            }

            string logMessage = string.Empty;
            // As for PMP files, zero files still produce a summary count of zero with both
            // folders.
            if (printerStyleSheetFiles.Count == 0)
            {
                logMessage = String.Format(LocalResources.GetString("PLOTSTYLE_SUMMARY_WITHOUT_PATH"), 0);
                SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotStyleFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
                SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotStyleFiles, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, src);
                SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotStyleFiles, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, dest);

                return;
            }

            // Let's copy the files. We may want to compare, but for now we'll simply flattenize
            // everything (IE a ":\ac2008\plot styles\color.stb" will be copied to ":\ac2007\plotters\plot styles\color.stb"
            int count = 0;
            foreach (var sourceFile in printerStyleSheetFiles)
            {
                try
                {
                    // Set the target file name. We support environment variables
                    // but they are vertical specific. So we will set them before
                    // attempting to set the target file path
                    string encoded = srcProdInfo.EnvVars.Encode(sourceFile);
                    string targetFile = destProdInfo.EnvVars.Expand(encoded);

                    // make sure we have our target dir
                    string targetDir = Path.GetDirectoryName(targetFile);
                    if (!String.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }

                    // Each style sheet overwrites its target; failures are logged and flagged per
                    // file.
                    CachedFileCopier.Copy(sourceFile, targetFile, true);
                    ++count;

                    logMessage = String.Format(LocalResources.GetString("COPY_SUMMARY"), sourceFile, targetFile);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLElement(LogOperation.Information, LogCategory.Copy, logMessage);
                }
                catch (Exception exc)
                {
                    logMessage = String.Format(LocalResources.GetString("ERROR_FILE_IO"), exc.Message);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLElement(LogOperation.Information, LogCategory.Error, logMessage);
                    Migrator.m_bErrors = true;
                    SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.CommonDataFiles, LogOperation.Migrate, SummaryReportLogCategory.Error, logMessage);
                }
            }

            logMessage = String.Format(LocalResources.GetString("PLOTSTYLE_SUMMARY_WITHOUT_PATH"), count);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotStyleFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotStyleFiles, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, src);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotStyleFiles, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, dest);
        }

        #region Helpers

        /// <summary>
        /// Creates a list of files in our path
        /// </summary>
        /// <param name="path">Directory</param>
        /// <param name="extension">Extension, not require the '.', just use pmp or pc3</param>
        /// <returns>A string array of files</returns>
        protected String[] CreateFileList(ProductInfo prodInfo, String path, String extension)
        {
            // The path is expanded with the product's variables first, so callers may pass paths
            // that still hold variable names.
            string expandedPath = prodInfo.EnvVars.Expand(path);
            // A missing folder yields null, not an empty array, so callers test for null.
            if (Directory.Exists(expandedPath))
            {
                string matchPattern = "*." + extension;
                // Only the top folder is searched. A three-letter pattern such as *.dwt also
                // matches longer extensions that begin with it, such as x.dwtx, per
                // Directory.GetFiles.
                return Directory.GetFiles(expandedPath, matchPattern);
            }

            return null;
        }
        /// <summary>
        /// Returns the .dwt files in path and in each immediate subfolder; it never returns null,
        /// and deeper folders are not searched. Top-level files come first, then each subfolder's
        /// files in the order GetDirectories returns them.
        /// </summary>
        protected String[] GetTemplateFileList(ProductInfo prodInfo, String path)
        {
            string[] templates = CreateFileList(prodInfo, path, "dwt");
            // A null from CreateFileList becomes an empty array, so the concatenation below always
            // has a value.
            templates = templates == null ? new string[0] : templates;
            
            // read our sub directories
            DirectoryInfo dir = new DirectoryInfo(prodInfo.EnvVars.Expand(path));
            // A missing folder returns the empty array at once, before GetDirectories could throw.
            if (!dir.Exists)
                return templates;

            foreach (var subDir in dir.GetDirectories())
            {
                var subDirTemplates = CreateFileList(prodInfo, subDir.FullName, "dwt");
                subDirTemplates = subDirTemplates == null ? new string[0] : subDirTemplates;
                // Each subfolder's list is appended to the running array.
                templates = templates.Concat(subDirTemplates).ToArray();
            }

            return templates;
        }
        #endregion

        /// <summary>
        /// Migrate once our dialog closes (custom settings migrator).
        /// </summary>
        public void Migrate()
        {
            // Runs silently: doPostMigrate shows no message box, builds no XML summary, and sets
            // DAPModule.CompleteSilent.
            doMigrate(FromProduct, true);
            doPostMigrate(true, "migrate custom settings");
            // The migrated flag is written last, after logging has been finalized.
            doMigrateFinished();
        }

        /// <summary>
        /// doMigrateFinished()
        /// </summary>
        internal void doMigrateFinished()
        {
            // The flag is written only when the product is not yet marked as migrated, so an
            // existing mark is never changed.
            if (!Migrator.HasMigrated(ProductRegistryRootKey))
            {
                // bRun selects the stored value: 0 when set, 2 otherwise.
                if (bRun)
                {
                    Migrator.SetHasMigrated(Migrator, 0);
                }
                else
                {
                    Migrator.SetHasMigrated(Migrator, 2);
                }
            }
        }

        /// <summary>
        /// Adds four intro entries to the summary: source name, destination name, the current local
        /// time in the current culture's format, and the LOG_HEADER3 text formatted with the
        /// destination name.
        /// </summary>
        private void LogSummaryReport_GeneralInformation(SummaryReportLogData log, ProductInfo srcInfo, ProductInfo destInfo)
        {
            String srcProductName = srcInfo.m_productName;
            log.AddGeneralXMLElement(SummaryReportLogSection.ADMigrationIntro, LogOperation.Migrate, SummaryReportLogCategory.srcProduct, srcProductName);

            String destProductName = destInfo.m_productName;
            log.AddGeneralXMLElement(SummaryReportLogSection.ADMigrationIntro, LogOperation.Migrate, SummaryReportLogCategory.destProduct, destProductName);

            String migrationTime = DateTime.Now.ToString();
            log.AddGeneralXMLElement(SummaryReportLogSection.ADMigrationIntro, LogOperation.Migrate, SummaryReportLogCategory.time, migrationTime);

            String thanksMessage = LocalResources.GetString("LOG_HEADER3");
            thanksMessage = String.Format(thanksMessage, destInfo.m_productName);
            log.AddGeneralXMLElement(SummaryReportLogSection.ADMigrationIntro, LogOperation.Migrate, SummaryReportLogCategory.thanks, thanksMessage);
        }

        /// <summary>
        /// The count is that of the profile list, logged before any profile is migrated, so it
        /// includes profiles whose steps later fail.
        /// </summary>
        private void LogSummaryReport_ProfileCount(SummaryReportLogData log, int nProfileCount)
        {
            String profileCountMessage = LocalResources.GetString("PROFILE_MIGRATED_COUNT");
            profileCountMessage = String.Format(profileCountMessage, nProfileCount);
            log.AddGeneralXMLElement(SummaryReportLogSection.Profiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, profileCountMessage);
        }

        /// <summary>
        /// The default profile is read from the given product's registry root.
        /// </summary>
        private void LogSummaryReport_DefaultProfileName(SummaryReportLogData log, ProductInfo prodInfo)
        {
            String defaultProfileName = Migrator.GetDefaultProfile(prodInfo.m_regRootKey);
            log.AddGeneralXMLElement(SummaryReportLogSection.Profiles, LogOperation.Migrate, SummaryReportLogCategory.ProfileName, defaultProfileName);
        }

        /// <summary>
        /// Seeds the product's path variables used by Encode and Expand. An IsBeforeRedDeer product
        /// gets only RoamableRootFolder; others also get install, local root, all-users and, when
        /// USERPROFILE is set and non-empty, the user profile folder.
        /// </summary>
        private void InitProfileEnvs(ProductInfo prodInfo)
        {
            string s = "";
            if (prodInfo.IsBeforeRedDeer()) //just be safe
            {
                s = MigUtil.GetRoamableRootFolder(prodInfo.m_regRootKey);
                prodInfo.EnvVars.Add("RoamableRootFolder", s, true);
            }
            else
            {
                s = MigUtil.GetAppInstallDir(prodInfo.m_regRootKey);
                prodInfo.EnvVars.Add("InstallFolder", s, true);

                s = MigUtil.GetLocalRootFolder(prodInfo.m_regRootKey);
                prodInfo.EnvVars.Add("LocalRootFolder", s, true);

                s = MigUtil.GetRoamableRootFolder(prodInfo.m_regRootKey);
                prodInfo.EnvVars.Add("RoamableRootFolder", s, true);

                s = MigUtil.GetAllUsersFolder(prodInfo.m_regRootKey);
                prodInfo.EnvVars.Add("AllUsersRootFolder", s, true);

                s = Environment.GetEnvironmentVariable("USERPROFILE");
                if (s != null && s.Length > 0)
                    prodInfo.EnvVars.Add("UserProfileFolder", s, true);
            }

            // TempFolder is added for every product, whatever its release.
            s = MigUtil.GetTempFolder();
            prodInfo.EnvVars.Add("TempFolder", s, true);
        }

        /// <summary>
        /// Finishes the migration, logs the result and optionally offers to show the summary report.
        /// </summary>
        /// <param name="silentMode">if true, no message box is shown</param>
        /// <param name="title">title of the message boxes</param>
        internal void doPostMigrate(bool silentMode, string title)
        {
            // The finally block finalizes both loggers and sets the completion flag even if the
            // vertical call or the report viewer throws.
            try
            {
                string logMessage, viewLogPrompt;
                // The vertical's Start call runs here, after the core steps; a failure only sets
                // the error flag, so the finished message below reports errors.
                if (VertManager.IsVerticalMigration)
                {
                    try
                    {
                        VertManager.CallVerticalMigration("Start", null);
                    }
                    catch (Exception exc)
                    {
                        logMessage = String.Format(LocalResources.GetString("ERROR_ACAD_VERTICAL"), ProdInfo.m_productId.ToLower(), exc.Message);
                        Logger.Log2File(logMessage);
                        Logger.LogXMLElement(LogOperation.Migrate, LogCategory.Error, logMessage);
                        Migrator.m_bErrors = true;
                    }
                }

                // The error flag may have been set by any earlier step; it picks both the finished
                // message and the view-log prompt.
                if (Migrator.m_bErrors)
                {
                    logMessage = String.Format(LocalResources.GetString("LOG_FINISHED_ERRORS"), System.DateTime.Now);
                    Logger.Log2File(logMessage);
                    Logger.LogXMLStartSection(LogSection.FinishMigration);
                    Logger.LogXMLElement(LogOperation.Migrate, LogCategory.Summary, logMessage);
                    viewLogPrompt = LocalResources.GetString("ERROR_VIEW");
                }
                else
                {
                    logMessage = String.Format(LocalResources.GetString("LOG_FINISHED_OK"), System.DateTime.Now);
                    if (Logger == null) MessageBox.Show("logger is null");
                    Logger.Log2File(logMessage);

                    Logger.LogXMLElement(LogOperation.Migrate, LogCategory.Summary, logMessage);
                    viewLogPrompt = LocalResources.GetString("SUCCESS_VIEW");
                }
                // The XML summary is built only in non-silent mode, before the prompt, so ViewLog
                // has a finished report to open.
                if (!silentMode)
                {
                    ConvertSummaryReportToXML();

                    DialogResult dlgResult = MessageBox.Show(viewLogPrompt, title, MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information);

                    if (dlgResult == DialogResult.Yes)
                    {
                        try
                        {
                            // Any failure to open the report shows the NO_LOG message instead of
                            // leaving the method.
                            SummaryReportXMLLogger.ViewLog();
                        }
                        catch
                        {
                            MessageBox.Show(LocalResources.GetString("NO_LOG"), title);
                        }
                    }
                }
            }
            finally
            {
                // Exactly one completion flag on DAPModule is set, matching the mode of this call.
                if (silentMode)
                {
                    DAPModule.CompleteSilent = true;
                }
                else
                {
                    DAPModule.CompleteManual = true;
                }

                // Both loggers are finalized here; in non-silent mode ConvertSummaryReportToXML
                // has already finalized the summary logger once.
                Logger.LogXMLFinalize();
                SummaryReportXMLLogger.LogXMLFinalize();
            }
        }
        private void ConvertSummaryReportToXML()
        {
            // General sections are written in dictionary order; the Profiles section gets the
            // per-profile data nested inside it before its end tag.
            var dictGeneralSections = SummaryReportLogUtil.LogData.GeneralSections.DictLogElements;

            foreach (SummaryReportLogSection key in dictGeneralSections.Keys)
            {
                SummaryReportXMLLogger.LogSummaryReportXMLStartSection(key);
                foreach (var item in dictGeneralSections[key])
                {
                    SummaryReportXMLLogger.LogXMLElement(item.Operation.ToString(), item.Category.ToString(), item.Message);
                }
                if (key == SummaryReportLogSection.Profiles)
                {
                    ConvertProfileSectionsToXML(SummaryReportXMLLogger);
                }
                SummaryReportXMLLogger.LogXMLEndSection();
            }

            // Line type, hatch and plot sections follow the general ones; each is written only if
            // it holds entries.
            ConvertLineTypeSectionToXML(SummaryReportXMLLogger);
            ConvertHatchPatternSectionToXML(SummaryReportXMLLogger);
            ConvertPlotFilesSectionToXML(SummaryReportXMLLogger);

            SummaryReportXMLLogger.LogXMLFinalize();
        }

        /// <summary>
        /// Each profile gets its own section holding its entries and then, when present, its tool
        /// palette sub-sections.
        /// </summary>
        private void ConvertProfileSectionsToXML(XmlLogger _xmlLogger)
        {
            Dictionary<string, SummaryReportLogSectionData> dictProfileSections = SummaryReportLogUtil.LogData.DictProfileSections;

            foreach (string key in dictProfileSections.Keys)
            {
                _xmlLogger.LogSummaryReportXMLStartProfileSection(key);

                SummaryReportLogSectionData sectionData = dictProfileSections[key];
                ConvertLogElementsToXML(_xmlLogger, sectionData.DictLogElements);

                ConvertToolPaletteSectionsToXML(_xmlLogger, key);
                _xmlLogger.LogXMLEndSection();
            }
        }

        private void ConvertToolPaletteSectionsToXML(XmlLogger _xmlLogger, string profileName)
        {
            Dictionary<string, SummaryReportToolPaletteLogSectionData> dictToolPaletteSections = SummaryReportLogUtil.LogData.DictToolPaletteSections;

            // use ContainsKey() to avoid KeyNotFoundException
            if (!dictToolPaletteSections.ContainsKey(profileName))
                return;

            // A ProfileCatalogFiles section wraps one sub-section per tool palette section name
            // for this profile.
            _xmlLogger.LogSummaryReportXMLStartSection(SummaryReportLogSection.ProfileCatalogFiles);
            SummaryReportToolPaletteLogSectionData toolPaletteSectionData = dictToolPaletteSections[profileName];
            foreach (string tpSectionName in toolPaletteSectionData.DictLogElements.Keys)
            {
                _xmlLogger.LogSummaryReportXMLStartToolPaletteSection(tpSectionName);

                foreach (SummaryReportLogElement item in toolPaletteSectionData.DictLogElements[tpSectionName])
                {
                    _xmlLogger.LogXMLElement(item.Operation.ToString(), item.Category.ToString(), item.Message);
                }

                _xmlLogger.LogXMLEndSection();
            }
            _xmlLogger.LogXMLEndSection();

        }



        private void ConvertLineTypeSectionToXML(XmlLogger _xmlLogger)
        {
            var dictLineTypeSections = SummaryReportLogUtil.LogData.LineTypeSections.DictLogElements;
            // An empty line type collection writes no section at all.
            if (dictLineTypeSections.Count > 0)
            {
                _xmlLogger.LogSummaryReportXMLStartSection(SummaryReportLogSection.LineTypeFiles);
                ConvertLogElementsToXML(_xmlLogger, dictLineTypeSections);
                _xmlLogger.LogXMLEndSection();
            }
        }

        private void ConvertHatchPatternSectionToXML(XmlLogger _xmlLogger)
        {
            var dictHatchPatternSections = SummaryReportLogUtil.LogData.HatchPatternSections.DictLogElements;
            // Skipped entirely when no hatch pattern entry was logged.
            if (dictHatchPatternSections.Count > 0)
            {
                _xmlLogger.LogSummaryReportXMLStartSection(SummaryReportLogSection.HatchPatternFiles);
                ConvertLogElementsToXML(_xmlLogger, dictHatchPatternSections);
                _xmlLogger.LogXMLEndSection();
            }
        }

        private void ConvertPlotFilesSectionToXML(XmlLogger _xmlLogger)
        {
            var dictPlotFilesSections = SummaryReportLogUtil.LogData.PlotFilesSections.DictLogElements;
            // Skipped entirely when no plot file entry was logged.
            if (dictPlotFilesSections.Count > 0)
            {
                _xmlLogger.LogSummaryReportXMLStartSection(SummaryReportLogSection.PlotFiles);
                ConvertLogElementsToXML(_xmlLogger, dictPlotFilesSections);
                _xmlLogger.LogXMLEndSection();
            }
        }

        private void ConvertLogElementsToXML(XmlLogger _xmlLogger,
            Dictionary<SummaryReportLogSection, List<SummaryReportLogElement>> dictLogElements)
        {
            // Each section key becomes an XML section holding its elements in the order they were
            // logged.
            foreach (SummaryReportLogSection key in dictLogElements.Keys)
            {
                _xmlLogger.LogSummaryReportXMLStartSection(key);

                foreach (SummaryReportLogElement item in dictLogElements[key])
                {
                    _xmlLogger.LogXMLElement(item.Operation.ToString(), item.Category.ToString(), item.Message);
                }

                _xmlLogger.LogXMLEndSection();
            }
        }

        private void updateMigrationCheck(ProductInfo selectedInfo)
        {
            // Disable controls if we're a vertical migration
            if (VertManager.IsVerticalMigration && !VertManager.SupportToolPaletteMigration())
            {
                ToolPaletteFilesCheck = false;
            }

            // Catalog migration is only done for verticals that support it
            if (!VertManager.IsVerticalMigration || !VertManager.SupportContentCatalogMigration())
            {
                // Catalog migration stays on only for a vertical migration whose manager supports
                // it.
                ContentCatalogFilesCheck = false;
            }

            // Handle 2010 selected profiles (NO paletTe group files are used in 2010)
            if (UserProfilesCheck)
            {
                // At or above MinCUIVersion only the CUI switch keeps its value. Below it, an
                // IsBeforeRio source gets MNU on and CUI off, and any other source gets both off.
                if (selectedInfo.m_dVersion >= Migrator.MinCUIVersion) // 2010, R18
                {
                    MNUMNSFilesCheck = false;
                }
                else // at this point we no longer need to check for 2009, all 2009 is at R18
                {
                    if (selectedInfo.IsBeforeRio())  // 2008 or previous
                    {
                        MNUMNSFilesCheck = true;
                        CUIFilesCheck = false;
                    }
                    else // It must be 2009
                    {
                        MNUMNSFilesCheck = false;
                        CUIFilesCheck = false;
                    }
                }
            }
            
            // Finally, the material library is not migrated from LT or older releases
            if (selectedInfo.isLT || selectedInfo.IsBeforeHammer())
            {
                AcadMyMatLibCheck = false;
            }            
        }

    }
}
