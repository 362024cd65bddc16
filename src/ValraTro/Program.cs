/*
 * Entry point that parses the arguments, passes product parameters to the native library, and
 * picks up the identity ini file. It then runs one feature: reset settings, import, export,
 * in-place CUIx handling, or by default release-to-release migration. A first-run marker file and
 * environment variables decide whether DAPModule is started, and DapMode can end the run right
 * after that setup. Static state (the parser and the first-run flag) lets Main's final cleanup
 * decide whether to gather customization data for other installed products and send it. The exit
 * code is the launcher's result, 0 for the early exits, and 1 on any exception.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.ResetSettings;
using Autodesk.AutoCAD.MNUParser;
using Autodesk.AutoCAD.Migration;
using Autodesk.AutoCAD.ImportExportSettings;
using Autodesk.AutoCAD.Customization;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;

namespace Autodesk.AutoCAD.ValraTro
{
    class Program
    {
        /// <summary>
        /// True when no first-run marker existed at startup; CollectDAP then collects even without
        /// /dap.
        /// </summary>
        private static bool IsDAPFirstRun = false;

        /// <summary>
        /// Static so that CollectDAP, called from Main's finally block, can read DapMode after
        /// parsing.
        /// </summary>
        private static CommandLineParser cmdLineParser = new CommandLineParser();

        /// <summary>
        /// Native call that fills the buffer with the identity ini path; Main passes a
        /// 260-character buffer together with its size.
        /// </summary>
        [DllImport("userdata.dll", CharSet = CharSet.Auto)]
        private static extern uint GetCurrentProductIdentityIniPath(System.Text.StringBuilder iniPath, UInt32 size);

        [DllImport("userdata.dll", CharSet = CharSet.Auto)]
        private static extern uint acudInitProductParams(string szProductName, string szProductLanguage);

        /// <summary>
        /// Enumerates the installed products and records customization info for each one whose
        /// registry root key differs from the key read from the ini, so the running product itself
        /// is skipped. Each result is added to DAPModule.InstalledAcadInfo.
        /// </summary>
        private static void EnumProductsAndCollectCustomizationInfo()
        {
            MigratorEx.EnumProducts();
            string targetKey = MigUtil.GetVerifiedRootKeyFromIni();
            foreach (ProductInfo product in MigratorEx.InstalledProducts)
            {
                if (product.m_regRootKey != targetKey)
                {
                    DAPCustomizationInfo customInfoItem = new DAPCustomizationInfo();
                    UserCustomization.CheckAllCustomization(product, customInfoItem);
                    DAPModule.InstalledAcadInfo.Add(customInfoItem);
                }
            }            
        }

        /// <summary>
        /// Reports whether the first-run marker exists. A null path (no roaming root) counts as not
        /// done, so every such run is treated as a first run.
        /// </summary>
        private static bool CheckDAPAlreadyDone()
        {
            string path = DAPFirstRunFile();
            if (path == null)
                return false;
            return File.Exists(path);
        }

        /// <summary>
        /// Writes an empty marker file; only its presence matters. Any exception is swallowed so a
        /// failed write does not stop startup, but the next run will then count as a first run
        /// again.
        /// </summary>
        private static void CreateDAPFirstRunFile()
        {
            try
            {
                string path = DAPFirstRunFile();
                if (path == null)
                    return;
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, "");
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Cached marker path. It stays null, and is recomputed on each call, for as long as the
        /// roaming root cannot be found.
        /// </summary>
        static string _DAPFirstRunFile = null;

        internal static string DAPFirstRunFile()
        {
            if (_DAPFirstRunFile == null)
            {
                string baseRoot = MigUtil.GetRoamableRootFolder(MigUtil.GetVerifiedRootKeyFromIni());
                if (baseRoot == null)
                    return null;
                // The marker is a file named DAP directly under the roaming root folder.
                _DAPFirstRunFile = Path.Combine(baseRoot, "DAP");
            }
            return _DAPFirstRunFile;
        }

        /// <summary>
        /// Collects only when init has finished and no earlier collection step threw. Exceptions
        /// from Collect are swallowed, and the finally block uninitialises the module whenever init
        /// has finished, including after the return.
        /// </summary>
        private static void SendDAP()
        {
            try
            {
                if (!DAPModule.DAPExceptionTriggered && DAPModule.InitFinished)
                {
                    DAPModule.Collect();
                }
                return;
            }
            catch (Exception)
            { }
            finally
            {
                if (DAPModule.InitFinished)
                {
                    DAPModule.DAPUninit();
                }
            }
        }

        /// <summary>
        /// Gathers product info only for /dap runs or first runs. A failure is recorded in
        /// DAPExceptionTriggered, so SendDAP later skips its Collect step.
        /// </summary>
        internal static void CollectDAP()
        {
            try
            {
                if (cmdLineParser.DapMode || IsDAPFirstRun)
                {
                    EnumProductsAndCollectCustomizationInfo();
                }
            }
            catch (Exception)
            {
                DAPModule.DAPExceptionTriggered = true;
            }
        }

        /// <summary>
        /// Get whether Debug mode is enabled. This is set via an environment variable.
        /// </summary>
        /// <returns>True if Debug mode is on, else False otherwise.</returns>
        public static bool IsDebugMode()
        {
            // Reads only the process-level variable. The comparison is exact, so "True" or "1"
            // leave debug mode off.
            var stringValue = Environment.GetEnvironmentVariable("ValraTro_DebugMode",
                                                                        EnvironmentVariableTarget.Process);
            return stringValue == "true";
        }

        [STAThread]
        static int Main(string[] args)
        {
            try
            {
                // Parse command line arguments.
                cmdLineParser.Parse(args);

                // Product and language, empty strings when not given, go to the native library
                // before the identity ini path is requested.
                acudInitProductParams(cmdLineParser.Product, cmdLineParser.Language);
                System.Text.StringBuilder iniPath = new System.Text.StringBuilder(260);
                Program.GetCurrentProductIdentityIniPath(iniPath, 260);
                
                // An empty result leaves IdentityIniParser's file name as it was.
                if (!String.IsNullOrEmpty(iniPath.ToString()))
                {
                    IdentityIniParser.IdentityFileName = iniPath.ToString();
                }

                // Any non-empty ValraTro_SuppressMC3 skips the marker file, the
                // SuppressMigration exit and DAPInit altogether.
                if (String.IsNullOrEmpty(Environment.GetEnvironmentVariable("ValraTro_SuppressMC3")))
                {
                    // The marker is created on the first run, so later runs see IsDAPFirstRun as
                    // false.
                    IsDAPFirstRun = !CheckDAPAlreadyDone();
                    if (IsDAPFirstRun)
                    {
                        CreateDAPFirstRunFile();
                    }
                    
                    // Only the exact value "true" ends the run here with 0, and the return still
                    // passes through Main's finally block.
                    if (Environment.GetEnvironmentVariable("ValraTro_SuppressMigration", EnvironmentVariableTarget.Process) == "true")
                    {
                        return 0;
                    }

                    WhitelistFile.SettleDownloadFile();
                    DAPModule.DAPInit();
                }

                // /dap alone stops here with 0, leaving collection and sending to the finally
                // block; adding /a lets the run go on to a feature launcher.
                if (cmdLineParser.DapMode && !cmdLineParser.SkipACADCheck)
                {
                    return 0;
                }

                VerticalMigratorManager vertManager = VerticalMigratorManager.GetManager();

                // Check for reset settings.
                if (cmdLineParser.LaunchResetSettings)
                {
                    // The reset path returns before help, the MNU parser and the settings save
                    // below are set up or run.
                    ResetSettingsLauncher resetSettingsLauncher = null;

                    // Are we under vertical environment ?
                    if (vertManager.IsVerticalMigration)
                    {
                        // Get vertical specific reset settings launcher. 
                        resetSettingsLauncher =
                            vertManager.GetResetSettingsLauncher(cmdLineParser.SilentMode,
                                                                         cmdLineParser.ExportSettings);
                    }

                    // Did we fail to get child vertical resetsettings launcher. 
                    if (resetSettingsLauncher == null)
                    {
                        // Revert to base reset settings launcher.
                        resetSettingsLauncher = new ResetSettingsLauncher(cmdLineParser.SilentMode,
                                                                                  cmdLineParser.ExportSettings);
                    }

                    return resetSettingsLauncher.Launch();
                }

                // Default return code. 
                int exitCode = -1;

                // Initialize MNU Parser.
                FeatureLauncher featureLauncher = null;
                // The inner finally block saves settings and shuts down the parser and help even
                // if a launcher throws; that exception then reaches the outer catch, and Main
                // returns 1.
                try
                {
                    WebBasedHelp.InitializeHelp();
                    Parser.Initialize();

                    if (cmdLineParser.LaunchImportSettings)
                    {
                        featureLauncher = new ImportSettingsLauncher(cmdLineParser.SkipACADCheck, cmdLineParser.SilentMode, cmdLineParser.ImportSettings);
                        exitCode = featureLauncher.Launch();
                    }
                    else if (cmdLineParser.LaunchExportSettings)
                    {
                        featureLauncher = new ExportSettingsLauncher(cmdLineParser.SkipACADCheck, cmdLineParser.SilentMode, cmdLineParser.ExportSettings);
                        exitCode = featureLauncher.Launch();
                    }
                    else if (cmdLineParser.InplaceMerge)
                    {
                        featureLauncher = new CuiFileInplaceLauncher(cmdLineParser.SourceCuix, cmdLineParser.TargetCuix);
                        exitCode = featureLauncher.Launch();
                    }
                    else
                    {
                        // By default perform release-to-release migration.
                        if (cmdLineParser.FromProduct.Equals(string.Empty))
                        {
                            // An empty /from is replaced by the detected default product before
                            // the release-to-release launcher runs.
                            cmdLineParser.FromProduct = DefaultACADDetect.DefaultACAD();
                        }
                        featureLauncher = new ReleaseToReleaseMigrationLauncher(cmdLineParser.SkipACADCheck, cmdLineParser.SilentMode, cmdLineParser.FromProduct);
                        exitCode = featureLauncher.Launch();
                    }
                }
                finally
                {
                    // Save application settings.
                    Properties.Settings.Default.Save();

                    Parser.Terminate();
                    WebBasedHelp.ShutDownHelp();
                }

                // If Echo option is on then dump the log file to the console. 
                if (cmdLineParser.EchoLogToConsole && featureLauncher != null)
                {
                    // Only a MigrationStartupEnvironment carries the logger; other environments
                    // print nothing. The XML log is preferred, and the text log is printed only
                    // when no XML logger exists at all, even if the XML log file itself is
                    // missing.
                    MigrationStartupEnvironment startupEnv =
                        featureLauncher.StartupEnv as MigrationStartupEnvironment;
                    if (startupEnv != null)
                    {
                        if (startupEnv.Logger != null)
                        {
                            if (startupEnv.Logger.XmlLogger != null)
                            {
                                if (File.Exists(startupEnv.Logger.XmlLogger.LogFile))
                                {
                                    Console.Out.WriteLine(File.ReadAllText(startupEnv.Logger.XmlLogger.LogFile));
                                }
                            }
                            else if (startupEnv.Logger.TxtLogger != null)
                            {
                                if (File.Exists(startupEnv.Logger.TxtLogger.LogFile))
                                {
                                    Console.Out.WriteLine(File.ReadAllText(startupEnv.Logger.TxtLogger.LogFile));
                                }
                            }
                        }
                    }
                }

                return exitCode;
            }
            catch (System.Exception)
            {
                // Any exception from parsing, the native calls or a launcher maps to exit code 1,
                // and the finally block below still runs.
                return (1);
            }
            finally
            {
                // Runs on every exit path, early returns included. When the module is active, the
                // host services static set by the startup environment is cleared first. Product
                // info is collected here only if nothing was collected earlier, then SendDAP sends
                // it and uninitialises the module. An inactive module is only uninitialised.
                if (DAPModule.InitFinished)
                {
                    if (DAPModule.IsDAPActive())
                    {
                        Autodesk.AutoCAD.Customization.CustomizationSection.HostServices = null;
                        if (DAPModule.InstalledAcadInfo.Count() == 0)
                        {
                            CollectDAP();
                            
                        }
                        SendDAP();
                    }
                    else
                    {
                        DAPModule.DAPUninit();
                    }
                }
            }
        }
    }
}
