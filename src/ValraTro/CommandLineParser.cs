/*
 * Turns the program's command-line arguments into flags and values that Program reads after one
 * Parse call. Switches are matched case-insensitively and in any order, and unknown arguments are
 * skipped without error. An option that takes a value consumes the next argument, and such an
 * option given as the last argument is ignored. The export and import argument objects are created
 * once in the constructor and filled in place, so launchers handed them see the parsed values.
 */
using System;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Export options: whether network files are included, and the zip file name, which stays empty
    /// until /file supplies one.
    /// </summary>
    public class ExportSettingsArg
    {

        public ExportSettingsArg()
        {
            IncludeNetworkFiles = false;
            ExportZipFileName = "";
        }

        public bool IncludeNetworkFiles { get; set; }

        public string ExportZipFileName { get; set; }
    }

    /// <summary>
    /// Import option holding the file name taken from /file; it is an empty string when /file is
    /// not given.
    /// </summary>
    public class ImportSettingsArg
    {

        public ImportSettingsArg()
        {
            ImportFileName = "";
        }


        public string ImportFileName { get; set; }
    }


    internal class CommandLineParser
    {
        /// <summary>
        /// Sets each option to its "not given" value, so a missing switch reads as false or an
        /// empty string rather than null. DapMode is not set here and keeps the bool default of
        /// false.
        /// </summary>
        public CommandLineParser()
        {
            SkipACADCheck = false;
            LaunchImportSettings = false;
            LaunchExportSettings = false;
            LaunchResetSettings = false;
            SilentMode = false;
            Product = String.Empty;
            Language = String.Empty;
            ExportSettings = new ExportSettingsArg();
            ImportSettings = new ImportSettingsArg();
            FromProduct = "";
            InplaceMerge = false;
            SourceCuix = String.Empty;
            TargetCuix = String.Empty;
            EchoLogToConsole = false;
        }

        /// <summary>
        /// Walks the arguments once, left to right. A repeated option overwrites the earlier value,
        /// and flags can only be turned on. For example, "/FILE a.zip /product X" sets both file
        /// names to a.zip and Product to X, and the index moves past each value so it is not read
        /// as a switch. An empty array leaves the constructor defaults unchanged.
        /// </summary>
        public void Parse(string[] args)
        {
            if (args.Length > 0)
            {
                for (int iIndex = 0; iIndex < args.Length; ++iIndex)
                {
                    switch (args[iIndex].ToLower())
                    {
                        case "/a":
                            {
                                SkipACADCheck = true;
                                break;
                            }
                        case "/i":
                            {
                                LaunchImportSettings = true;
                                break;
                            }
                        case "/e":
                            {
                                LaunchExportSettings = true;

                                break;
                            }
                        case "/net":
                            {
                                // /net only changes the export arguments; it does not turn on
                                // export by itself.
                                ExportSettings.IncludeNetworkFiles = true;
                                break;
                            }
                        case "/file":
                            {
                                // verify argument is included.
                                if (args.Length > iIndex + 1)
                                {
                                    // One value feeds both the export zip name and the import file
                                    // name, so a single /file works with either /i or /e.
                                    ExportSettings.ExportZipFileName = args[iIndex + 1];
                                    ImportSettings.ImportFileName = args[iIndex + 1];

                                    // Skips the consumed value so the next pass reads the
                                    // following switch. Because of the bound check above, a
                                    // trailing /file is ignored rather than read past the end of
                                    // the array.
                                    ++iIndex;
                                }

                                break;
                            }
                        case "/s":
                            {
                                SilentMode = true;
                                break;
                            }
                        case "/reset":
                            {
                                LaunchResetSettings = true;
                                break;
                            }
                        case "/product":
                            {
                                // Same pattern as /file: a value is taken only when another
                                // argument follows.
                                if (args.Length > iIndex + 1)
                                {
                                    Product = args[iIndex + 1];
                                    iIndex++;
                                }
                                break;
                            }
                        case "/language":
                            {
                                if (args.Length > iIndex + 1)
                                {
                                    Language = args[iIndex + 1];
                                    iIndex++;
                                }
                                break;
                            }
                        case "/from":
                            {
                                if (args.Length > iIndex + 1)
                                {
                                    FromProduct = args[iIndex + 1];
                                    ++iIndex;
                                }
                                break;
                            }
                        case "/dap":
                            {
                                // With DapMode on, Main returns right after its startup collection
                                // setup unless /a is also given.
                                DapMode = true;
                                break;
                            }
                        case "/inplace":
                            {
                                // Selects the in-place launcher that uses /source and /target.
                                // Main picks it only when neither /i nor /e was given.
                                InplaceMerge = true;
                                break;
                            }
                        case "/source":
                            {
                                if (args.Length > iIndex + 1)
                                {
                                    SourceCuix = args[iIndex + 1];
                                    ++iIndex;
                                }
                                break;
                            }
                        case "/target":
                            {
                                if (args.Length > iIndex + 1)
                                {
                                    TargetCuix = args[iIndex + 1];
                                    ++iIndex;
                                }
                                break;
                            }
                        case "/consolelog":
                            {
                                EchoLogToConsole = true;
                                break;
                            }
                    }
                }

            }
        }

        public bool SkipACADCheck { get; private set; }

        public bool LaunchImportSettings { get; private set; }

        public bool LaunchExportSettings { get; private set; }

        public bool LaunchResetSettings { get; private set; }

        public bool SilentMode { get; private set; }

        public String Language { get; private set; }

        public String Product { get; private set; }

        public bool DapMode { get; private set; }

        public string TargetProduct { get; private set; }

        public ExportSettingsArg ExportSettings { get; private set; }

        public ImportSettingsArg ImportSettings { get; private set; }

        /// <summary>
        /// Unlike the other options, this setter is public, because Main fills in a detected
        /// default product when /from was not given.
        /// </summary>
        public string FromProduct { get; set; }

        public bool InplaceMerge { get; private set; }

        public string SourceCuix { get; private set; }

        public string TargetCuix { get; private set; }

        public bool EchoLogToConsole { get; private set; }

    }
}
