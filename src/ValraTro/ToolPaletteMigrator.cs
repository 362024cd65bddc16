/*
 * Migrates tool palette catalogs from a source product profile to a target one, one scheme at a
 * time ("ToolPalette" and "AuthorPalette" by default). For each scheme, Migrate reads the source
 * palette and registered-tools paths from the profile's General registry key, falling back to
 * defaults from the destination profile's translation rules. It maps each source folder to a
 * target folder, then backs up and deletes those target folders. It reseeds the shipped default
 * folder from the user data cache, hands the work to the base class's MigrateCore, and writes the
 * target locations back to the target profile's registry. PathMap, MigratedPaths and ShippedGUIDs
 * persist on the instance across schemes and calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Catalog migrator for tool palettes, whose catalog copying is done by the base class's
    /// MigrateCore using the SchemeInfo pairs built here.
    /// </summary>
    public class ToolPaletteMigrator : CatalogMigrator
    {
        /// <summary>
        /// Assigned at the start of Migrate; LoadToolPaletteGUIDs and GetDefaultPathFromProfile
        /// dereference its DestProfile, so it must be set before either runs.
        /// </summary>
        protected ProfileMigrator ProfileMigrator { get; set; }
        /// <summary>
        /// Used as a set: keys are the destination profile's shipped palette IDs and values are
        /// always null. It stays null until the first Migrate call loads it.
        /// </summary>
        protected Hashtable ShippedGUIDs { get; set; }
        /// <summary>
        /// Purged source location strings already migrated. Migrate never clears this list, so it
        /// spans every scheme and call on the same instance.
        /// </summary>
        public List<string> MigratedPaths { get; protected set; } = new List<string>();

        public ToolPaletteMigrator(IFileLog logger) : base(logger)
        {
        }

        /// <summary>
        /// Hashtable.Add throws on a duplicate key, so each ID in the destination profile must be
        /// unique for loading to succeed.
        /// </summary>
        public void LoadToolPaletteGUIDs()
        {
            this.ShippedGUIDs = new Hashtable();
            if((ProfileMigrator.DestProfile.ToolPaletteIDs != null) && (ProfileMigrator.DestProfile.ToolPaletteIDs.Item != null))
            {
                foreach(var o in ProfileMigrator.DestProfile.ToolPaletteIDs.Item)
                {
                    this.ShippedGUIDs.Add(o.ID, null);
                }
            }
        }

        /// <summary>
        /// Any source catalog item whose upper-cased ID is not a shipped ID is treated as
        /// user-created and so always counts as modified. Only shipped items get the base class's
        /// check.
        /// </summary>
        protected override bool IsSourceItemModifiedByUser(CatalogItem sourceItem, bool bDeepCheck)
        {
            if(!this.ShippedGUIDs.ContainsKey(sourceItem.ID.ToString().ToUpper()))
            {
                return true;
            }
            else
            {
                return base.IsSourceItemModifiedByUser(sourceItem, bDeepCheck);
            }
        }

        /// <summary>
        /// Always returns true. A scheme whose data cache copy fails is recorded as failed in the
        /// summary report and skipped, including its registry update.
        /// </summary>
        public virtual bool Migrate(string profileName, ProfileMigrator profileMigrator)
        {
            ProfileMigrator = profileMigrator;
            if(this.ShippedGUIDs == null)
            {
                this.LoadToolPaletteGUIDs();
            }

            var schemeNames = GetSchemeNames();
            this.TargetBackupInfo.Clear();

            foreach(var schemeName in schemeNames)
            {
                // The registry value name is the scheme plus "Path", e.g. "ToolPalettePath". The
                // "General\" form is the key the translation rules are matched against in
                // GetDefaultPathFromProfile.
                var sourceRegistryKeyName = schemeName + "Path";
                var sourceRegistryKeyNameInXML = @"General\" + sourceRegistryKeyName;

                var sourceToolPaletteFileLocation = null as string;
                var sourceRegisteredToolsLocation = null as string;

                // The source profile key is opened read-only; only the target key is written
                // later.
                using(var profileGeneralKey = Migrator.GetProfileGeneralRegKey(SourceProductInfo.m_regRootKey, profileName, false))
                {
                    sourceToolPaletteFileLocation = GetSourcePaletteFileLocationFromRegistry(sourceRegistryKeyName, sourceRegistryKeyNameInXML, sourceToolPaletteFileLocation, profileGeneralKey);
                    sourceToolPaletteFileLocation = GetDistinctPaths(sourceToolPaletteFileLocation);

                    sourceRegisteredToolsLocation = GetSourceRegisteredToolsPathFromRegistry(sourceRegisteredToolsLocation, profileGeneralKey);
                    sourceRegisteredToolsLocation = GetDistinctPaths(sourceRegisteredToolsLocation);
                    // Applied after deduplication and only to the palette list, not to the
                    // registered tools list.
                    FixUncIssue(ref sourceToolPaletteFileLocation);
                }

                LogHelper.LogMessage("Source Palette location is {0}", sourceToolPaletteFileLocation);
                LogHelper.LogMessage("Source Registered Tools location is {0}", sourceRegisteredToolsLocation);

                // Calculating Palette location

                List<string> locationsToBackup = new List<string>();
                List<string> targetLocations = new List<string>();

                if(!string.IsNullOrEmpty(sourceToolPaletteFileLocation))
                {
                    // Each semicolon-separated folder is translated separately. Empty entries such
                    // as those produced by ";;" are dropped.
                    var sourceToolPaletteFileLocations = sourceToolPaletteFileLocation.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach(var u in sourceToolPaletteFileLocations)
                    {
                        // PathMap is keyed by the purged source folder, so
                        // TranslateSourcePathToTargetPath returns this same target when the folder
                        // comes up again in a later scheme or call.
                        var targetToolPaletteFileLocationEntry = CatalogExtensionMethods.PurgePath(this.TranslateSourcePathToTargetPath(schemeName, u));
                        PathMap[CatalogExtensionMethods.PurgePath(u)] = targetToolPaletteFileLocationEntry;

                        LogHelper.LogMessage("The corresponding target location to source location \"{0}\" is: \"{1}\"", u, targetToolPaletteFileLocationEntry);
                        // Two source folders that translate to the same target, compared
                        // case-insensitively, yield one target entry, so it is backed up and
                        // written to the registry once.
                        if(!targetLocations.Contains(targetToolPaletteFileLocationEntry, StringComparer.InvariantCultureIgnoreCase))
                        {
                            targetLocations.Add(targetToolPaletteFileLocationEntry);
                        }
                    }
                }

                locationsToBackup.AddRange(targetLocations);

                // The comparison uses the whole purged list, not single folders. A scheme whose
                // list equals one already migrated skips backup, cache copy and MigrateCore, but
                // still gets its summary entries and registry value below.
                if(this.MigratedPaths.Contains(CatalogExtensionMethods.PurgePath(sourceToolPaletteFileLocation), StringComparer.InvariantCultureIgnoreCase))
                {
                    LogHelper.LogMessage("Source Palette location is skipped because it is always migrated.");
                }
                else
                {
                    // Making a copy of the target NON_DEFAULT directories to be deleted as a part of the Default migration
                    this.BackupTargetDirectory(locationsToBackup);

                    var folderCopyLogMessage = LocalResources.GetString("LOG_FOLDER_COPY");

                    // Only backups that produced a copy are logged. Missing folders succeed
                    // without a backup location and are passed over here.
                    foreach(TargetBackupInfo backupInfo in this.TargetBackupInfo.Values)
                    {
                        if(backupInfo.BackupSucceeded && !string.IsNullOrEmpty(backupInfo.BackupLocation))
                        {
                            var message = string.Format(folderCopyLogMessage, backupInfo.TargetLocation, backupInfo.BackupLocation);
                            this.LogHelper.Logger.LogXMLElement(LogOperation.log_Task_Succeeded, LogCategory.RestoreOther, message);
                        }
                    }

                    var targetToolPaletteFileDefaultLocation = this.GetTargetPaletteFileDefaultLocation(schemeName);

                    try
                    {
                        // Deletes the shipped default folder and repopulates it from the user data
                        // cache. On any exception the scheme gets a zero-count entry plus the
                        // error text, and the rest of this scheme, including its registry update,
                        // is skipped.
                        ReplaceDefaultPaletteFilesWithUserDataCache(schemeName, targetToolPaletteFileDefaultLocation);
                    }
                    catch(Exception ex)
                    {
                        var errorMessage = string.Format(LocalResources.GetString("TOOLPALETTE_CATELOG_COUNT_MIGRATED"), 0, schemeName);
                        Autodesk.AutoCAD.CustomMigrator.SummaryReportLogUtil.LogData.AddToolPaletteXMLElement(profileName, schemeName, LogOperation.log_Task_Failed, SummaryReportLogCategory.CatalogCountMigrated, errorMessage);

                        errorMessage = LocalResources.GetString("LOG_TOOLPALETTE_ERROR_COPY_DATACACHE") + ex.Message;
                        Autodesk.AutoCAD.CustomMigrator.SummaryReportLogUtil.LogData.AddToolPaletteXMLElement(profileName, schemeName, LogOperation.log_Task_Failed, SummaryReportLogCategory.Error, errorMessage);
                        continue;
                    }

                    // The source Shapes.atc path comes from the source roamable root. The target
                    // registered tools folder is fixed at Support\RegisteredTools under the target
                    // root rather than translated.
                    SchemeInfo source = new SchemeInfo(schemeName, sourceToolPaletteFileLocation, sourceRegisteredToolsLocation, System.IO.Path.Combine(MigUtil.GetRoamableRootFolder(SourceProductInfo.m_regRootKey), @"Support\Shapes.atc"));
                    SchemeInfo target = new SchemeInfo(schemeName, targetToolPaletteFileDefaultLocation, System.IO.Path.Combine(MigUtil.GetRoamableRootFolder(TargetProductInfo.m_regRootKey), @"Support\RegisteredTools"), System.IO.Path.Combine(MigUtil.GetRoamableRootFolder(TargetProductInfo.m_regRootKey), @"Support\Shapes.atc"));

                    MigrateCore(source, target);
                    // Recorded only after MigrateCore returns, so a later scheme with the same
                    // source list is skipped at the check above.
                    this.MigratedPaths.Add(CatalogExtensionMethods.PurgePath(sourceToolPaletteFileLocation));
                }
                this.AddToSummaryReport(profileName, schemeName, CatalogExtensionMethods.PurgePath(sourceToolPaletteFileLocation));

                // Runs for skipped schemes too, so every scheme that passes the cache copy ends
                // with its target list written to the registry.
                MigratePaletteLocationsInRegistry(schemeName, profileName, sourceRegistryKeyName, sourceToolPaletteFileLocation, targetLocations);
            }
            return true;
        }

        /// <summary>
        /// Removes case-insensitive duplicates while keeping first-seen order, then rejoins with
        /// ';'. For example "C:\A;c:\a;;D:\B" becomes "C:\A;D:\B". When no non-empty entry exists,
        /// e.g. "" or ";;", the input is returned unchanged.
        /// </summary>
        private string GetDistinctPaths(string locations)
        {
            var sourceToolPaletteFileLocations = locations.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            sourceToolPaletteFileLocations = sourceToolPaletteFileLocations.Distinct(StringComparer.InvariantCultureIgnoreCase).ToArray<string>();
            if(sourceToolPaletteFileLocations.Count<string>() > 0)
            {
                var strLocations = sourceToolPaletteFileLocations[0];
                for(var i = 1; i < sourceToolPaletteFileLocations.Count<string>(); i++)
                {
                    strLocations += ";";
                    strLocations += sourceToolPaletteFileLocations[i];
                }
                return strLocations;
            }

            return locations;
        }

        /// <summary>
        /// For each source folder, every entry in MigratedCatalogs whose directory equals that
        /// folder (case-insensitive) gets a success line, and the matches are counted into one
        /// total line. The pending ErrorMessages are then reported under this scheme and cleared,
        /// so the next scheme starts with none.
        /// </summary>
        private void AddToSummaryReport(string profileName, string schemeName, string sourceToolPaletteFileLocation)
        {
            var sourceToolPaletteFileLocations = sourceToolPaletteFileLocation.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for(int i = 0; i < sourceToolPaletteFileLocations.Count<string>(); i++)
            {
                sourceToolPaletteFileLocations[i] = CatalogExtensionMethods.PurgePath(sourceToolPaletteFileLocations[i]);
            }

            string summaryMessage = "";
            var paletteCount = 0;

            foreach(var u in sourceToolPaletteFileLocations)
            {
                var sourceToolPaletteFileLocationEntry = CatalogExtensionMethods.PurgePath(u);

                foreach(var sourceCatalogFilePath in MigratedCatalogs.Keys)
                {
                    var catalogFolder = Path.GetDirectoryName(sourceCatalogFilePath);
                    if(string.Equals(sourceToolPaletteFileLocationEntry, catalogFolder, StringComparison.CurrentCultureIgnoreCase))
                    {
                        summaryMessage = string.Format(LocalResources.GetString("TOOLPALETTE_CATALOG_MIGRATED"), sourceCatalogFilePath, MigratedCatalogs[sourceCatalogFilePath]);
                        Autodesk.AutoCAD.CustomMigrator.SummaryReportLogUtil.LogData.AddToolPaletteXMLElement(profileName, schemeName, LogOperation.log_Task_Succeeded, SummaryReportLogCategory.CatalogMigration, summaryMessage);
                        paletteCount++;
                    }
                }
            }
            summaryMessage = string.Format(LocalResources.GetString("TOOLPALETTE_CATELOG_COUNT_MIGRATED"), paletteCount, schemeName);
            Autodesk.AutoCAD.CustomMigrator.SummaryReportLogUtil.LogData.AddToolPaletteXMLElement(profileName, schemeName, LogOperation.log_Task_Succeeded, SummaryReportLogCategory.CatalogCountMigrated, summaryMessage);

            foreach(var errorMessage in this.ErrorMessages)
            {
                Autodesk.AutoCAD.CustomMigrator.SummaryReportLogUtil.LogData.AddToolPaletteXMLElement(profileName, schemeName, LogOperation.log_Task_Failed, SummaryReportLogCategory.Error, errorMessage);
            }
            this.ErrorMessages.Clear();
        }

        /// <summary>
        /// When some entry after the first begins with a single backslash and no ";\\" appears
        /// anywhere, every ";\" is doubled. For example "C:\A;\server\share" becomes
        /// "C:\A;\\server\share". If any entry already has ";\\", the string is left untouched.
        /// </summary>
        protected virtual void FixUncIssue(ref string sourceToolPaletteFileLocation)
        {
            if(sourceToolPaletteFileLocation.Contains(";\\") && !sourceToolPaletteFileLocation.Contains(@";\\"))
            {
                sourceToolPaletteFileLocation = sourceToolPaletteFileLocation.Replace(@";\", @";\\");
            }
        }

        /// <summary>
        /// The incoming value is ignored and overwritten. The "RegisteredToolsPath" value is read
        /// from the profile key, with the translation-rule default used when the value is absent,
        /// and is then expanded against the source product.
        /// </summary>
        protected virtual string GetSourceRegisteredToolsPathFromRegistry(string sourceRegisteredToolsLocation, RegistryKey profileGeneralKey)
        {
            sourceRegisteredToolsLocation = Convert.ToString(profileGeneralKey.GetValue("RegisteredToolsPath", GetDefaultPathFromProfile(@"General\RegisteredToolsPath")));
            sourceRegisteredToolsLocation = sourceRegisteredToolsLocation.Expand(SourceProductInfo);
            return sourceRegisteredToolsLocation;
        }

        /// <summary>
        /// Same pattern as the registered tools lookup. The passed-in location is ignored, and the
        /// named registry value or its rule default is expanded against the source product.
        /// </summary>
        protected virtual string GetSourcePaletteFileLocationFromRegistry(string registryKeyName, string registryKeyNameInXML, string sourceToolPaletteFileLocation, RegistryKey profileGeneralKey)
        {
            sourceToolPaletteFileLocation = Convert.ToString(profileGeneralKey.GetValue(registryKeyName, GetDefaultPathFromProfile(registryKeyNameInXML)));
            sourceToolPaletteFileLocation = sourceToolPaletteFileLocation.Expand(SourceProductInfo);
            return sourceToolPaletteFileLocation;
        }

        /// <summary>
        /// Opens the target profile key writable and ensures each target folder exists. A folder
        /// that cannot be created is only logged and is still written. Entries are joined with ';'
        /// and the trailing separator is trimmed; an empty list writes an empty string.
        /// </summary>
        protected virtual void MigratePaletteLocationsInRegistry(string schemeName, string profileName, string registryKeyName, string sourceLocations, List<string> targetLocations)
        {
            using(var targetProfileKey = Migrator.GetProfileGeneralRegKey(TargetProductInfo.m_regRootKey, profileName, true))
            {
                System.Text.StringBuilder sbLocations = new System.Text.StringBuilder();
                foreach (var loc in targetLocations)
                {
                    try
                    {
                        if (!System.IO.Directory.Exists(loc))
                        {
                            System.IO.Directory.CreateDirectory(loc);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogException("Ignorable exception when creating target directory {0} : {1}", loc, e.ToString());
                    }
                    sbLocations.Append(loc + ";");
                }

                var dest = sbLocations.ToString().TrimEnd(';');

                targetProfileKey.SetValue(registryKeyName, dest);
                this.LogHelper.Logger.LogXMLElement(LogOperation.log_Task_Info, LogCategory.RestoreItem, string.Format(LocalResources.GetString("TOOLPALETTE_MIGRATED"), schemeName, sourceLocations, dest));
            }
        }

        /// <summary>
        /// The default folder is deleted recursively before the copy, because
        /// RecursivelyCopyDirectory uses File.Copy without overwrite and would throw on existing
        /// files. Exceptions propagate to Migrate's catch.
        /// </summary>
        protected virtual void ReplaceDefaultPaletteFilesWithUserDataCache(string schemeName, string targetToolPaletteLocation)
        {
            if(Directory.Exists(targetToolPaletteLocation))
            {
                Directory.Delete(targetToolPaletteLocation, true);
            }

            var userDataCacheFolder = GetUserDataCacheTPFolder(schemeName);
            RecursivelyCopyDirectory(userDataCacheFolder, targetToolPaletteLocation);
        }

        /// <summary>
        /// The array order sets which scheme migrates first, and so which one is skipped when two
        /// schemes share an identical source list.
        /// </summary>
        protected virtual string[] GetSchemeNames()
        {
            return new[] { "ToolPalette", "AuthorPalette" };
        }

        /// <summary>
        /// For example "ToolPalette" gives &lt;target roamable
        /// root&gt;\Support\ToolPalette_Shipped.
        /// </summary>
        protected virtual string GetTargetPaletteFileDefaultLocation(string schemeName)
        {
            var baseDirectory = MigUtil.GetRoamableRootFolder(TargetProductInfo.m_regRootKey);
            var supportRelativePath = string.Format(@"Support\{0}_Shipped", schemeName);

            return Path.Combine(baseDirectory, supportRelativePath);
        }

        /// <summary>
        /// Only folders under the target roamable Support folder are handled; any other folder is
        /// skipped without a backup entry. A missing folder is recorded as a success with no backup
        /// location. An existing folder is copied to "&lt;folder&gt;_Backup", unless that backup
        /// already exists and is kept as is, and is then deleted in both cases.
        /// </summary>
        public virtual void BackupTargetDirectory(List<string> locationsToBackup)
        {
            foreach(var targetLocation in locationsToBackup)
            {
                TargetBackupInfo backupInfo = new TargetBackupInfo();
                backupInfo.TargetLocation = targetLocation;

                var moveToBackupApprovedDirectory = Path.Combine(MigUtil.GetRoamableRootFolder(TargetProductInfo.m_regRootKey), @"Support");
                if(!MigUtil.Verify(targetLocation.StartsWith(moveToBackupApprovedDirectory, StringComparison.InvariantCultureIgnoreCase)))
                {
                    backupInfo.BackupAlreadyExists = false;
                    backupInfo.BackupSucceeded = false;
                    continue;
                }

                if(!Directory.Exists(targetLocation))
                {
                    backupInfo.BackupAlreadyExists = false;
                    backupInfo.BackupSucceeded = true;
                    AddTargetBackupInfo(backupInfo);
                    continue;
                }

                // PurgePath normalises the folder text first, so "<folder>" and "<folder>\" lead
                // to the same "_Backup" sibling.
                backupInfo.BackupLocation = targetLocation.PurgePath() + "_Backup";

                try
                {
                    if(Directory.Exists(backupInfo.BackupLocation))
                    {
                        backupInfo.BackupAlreadyExists = true;
                        backupInfo.BackupSucceeded = true;
                        AddTargetBackupInfo(backupInfo);
                    }
                    else
                    {
                        RecursivelyCopyDirectory(targetLocation, backupInfo.BackupLocation);
                        backupInfo.BackupSucceeded = true;
                    }
                    Directory.Delete(targetLocation, true);
                }
                catch(Exception e)
                {
                    backupInfo.BackupSucceeded = false;
                    var t = e.GetType();
                    // Exception types are matched exactly, so derived types such as
                    // PathTooLongException are rethrown. The listed ones mark the backup failed
                    // and move to the next folder; finally still records the entry.
                    if(t == typeof(IOException) || t == typeof(UnauthorizedAccessException) || t == typeof(DirectoryNotFoundException))
                    {
                        continue;
                    }
                    throw;
                }
                finally
                {
                    AddTargetBackupInfo(backupInfo);
                }
            }
        }

        /// <summary>
        /// Copies files first, then recurses into subfolders. The read-only flag is removed from
        /// each copy so the copied files can later be changed or deleted. File.Copy throws if a
        /// destination file already exists.
        /// </summary>
        protected virtual void RecursivelyCopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach(string s in Directory.GetFiles(source))
            {
                string fileName = Path.GetFileName(s);
                string sourceFile = Path.Combine(source, fileName);
                string destFile = Path.Combine(target, fileName);

                System.IO.File.Copy(sourceFile, destFile);
                var message = string.Format(LocalResources.GetString("LOG_FILE_COPY"), sourceFile, destFile);
                this.LogHelper.Logger.LogXMLElement(LogOperation.log_Task_Succeeded, LogCategory.RestoreOther, message);
                if((File.GetAttributes(destFile) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // XOR runs only when the flag is set, so here it always clears ReadOnly and
                    // keeps every other attribute.
                    File.SetAttributes(destFile, File.GetAttributes(destFile) ^ FileAttributes.ReadOnly);
                }
            }
            foreach(string subDir in Directory.GetDirectories(source))
            {
                string name = Path.GetFileName(subDir);
                string subSource = Path.Combine(source, name);
                string subTarget = Path.Combine(target, name);
                this.RecursivelyCopyDirectory(subSource, subTarget);
            }
        }

        /// <summary>
        /// Returns null when there is no destination profile or rule list, and an empty string when
        /// no rule matches. Otherwise it returns the first rule with a non-null DefaultLocation
        /// whose source key matches regKey, ignoring case.
        /// </summary>
        protected virtual string GetDefaultPathFromProfile(string regKey)
        {
            if(ProfileMigrator.DestProfile == null || ProfileMigrator.DestProfile.TransRule == null)
            {
                return null;
            }

            foreach(var rule in ProfileMigrator.DestProfile.TransRule)
            {
                if(rule.DefaultLocation != null && rule.SrcRegKey.IsEqualNoCase(regKey))
                {
                    return rule.DefaultLocation;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Tries three steps in order: a PathMap entry for the purged source, then the base
        /// translation when it differs from the source and lies under the target support folder,
        /// then the first "Migrated &lt;scheme&gt; N" folder not already used as a PathMap target.
        /// For example, when "...\support\Migrated ToolPalette 1" is taken, "...\support\Migrated
        /// ToolPalette 2" is returned.
        /// </summary>
        override protected string TranslateSourcePathToTargetPath(string schemeName, string sourcePath)
        {
            var defaultPath = base.TranslateSourcePathToTargetPath(schemeName, sourcePath);
            var supportDirectory = Path.Combine(MigUtil.GetRoamableRootFolder(TargetProductInfo.m_regRootKey), "support");
            sourcePath = CatalogExtensionMethods.PurgePath(sourcePath);
            if(this.PathMap.ContainsKey(sourcePath))
            {
                return this.PathMap[sourcePath];
            }
            //Default path might be *sn\support\*, it might conflict with other migrated files
            else if(!defaultPath.IsEqualNoCase(sourcePath) && defaultPath.StartsWith(supportDirectory, StringComparison.InvariantCultureIgnoreCase))
            {
                return defaultPath;
            }

            var migFolderPrefix = string.Format("Migrated {0}", schemeName);
            // N runs from 1 to 98. When all 98 names are already PathMap targets, an empty string
            // is returned.
            for(var i = 1; i < 99; i++)
            {
                var targetPath = Path.Combine(supportDirectory, string.Format("{0} {1}", migFolderPrefix, i.ToString()));

                //Check if path already translated
                if(!this.PathMap.Values.Contains(targetPath, StringComparer.InvariantCultureIgnoreCase))
                {
                    return targetPath;
                }
            }
            return string.Empty;
        }
    }
}
