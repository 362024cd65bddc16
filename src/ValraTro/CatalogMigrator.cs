/*
 * Migrates user changes in palette catalogs from a source product's scheme to a target's and saves
 * the merged catalogs into mapped target folders. A subclass fills PathMap and TargetBackupInfo,
 * then calls MigrateCore, which indexes both schemes and runs MigrateCatalogSet over each source
 * palette catalog. Each catalog is skipped, merged into its matching target catalog through
 * MigrateCatalogItem and PurgeCatalogItem, or deep-cloned when it is new, and is then saved. Saved
 * paths go into MigratedCatalogs and backup problems into ErrorMessages. The version properties
 * and the product info accessors are shared static state that must be set before any migration
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.CustomMigrator;
using DrawingsColor = System.Drawing.Color;
using System.Drawing.Imaging;


namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Base class for any catalog Migrator.
    /// </summary>
    public abstract class CatalogMigrator
    {
        /// <summary>
        /// Static and shared by all migrators. SetVersionInfo sets both values and also pushes them
        /// to CatalogHelper's host settings.
        /// </summary>
        public static int MajorVersion { get; protected set; }
        public static int MinorVersion { get; protected set; }

        public static void SetVersionInfo(int majorVersion, int minorVersion)
        {
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;

            CatalogHelper.SetMajorMinorVersion(majorVersion, minorVersion);
        }

        /// <summary>
        /// Both helpers are created anew for each MigrateCore run and disposed at its end, so
        /// methods that use them work only during that run.
        /// </summary>
        private CatalogHelper SourceHelper { get; set; }
        private CatalogHelper TargetHelper { get; set; }
        protected IFileLog Logger { get; set; }

        protected CatalogMigrationLogHelper LogHelper { get; set; }

        /// <summary>
        /// Maps a source folder, without a trailing backslash, to its target folder. Lookups use
        /// the default case-sensitive comparer, and a source catalog whose folder is not a key is
        /// not migrated.
        /// </summary>
        protected Dictionary<string, string> PathMap { get; set; }

        /// <summary>
        /// Keyed by lowercase target folder without a trailing backslash. Every target folder
        /// reached through PathMap needs an entry, or IsTargetBackupFailed throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, TargetBackupInfo> TargetBackupInfo { get; set; }

        /// <summary>
        /// Maps each source catalog path to the path it was saved to; only the first save for a
        /// source path is recorded.
        /// </summary>
        protected Dictionary<string, string> MigratedCatalogs { get; set; }

        protected List<string> ErrorMessages { get; set; }

        public CatalogMigrator(IFileLog logger)
        {
            this.Logger = logger;
            LogHelper = new CatalogMigrationLogHelper(logger);
            this.TargetBackupInfo = new Dictionary<string, TargetBackupInfo>();
            PathMap = new Dictionary<string, string>();
            MigratedCatalogs = new Dictionary<string, string>();
            ErrorMessages = new List<string>();
        }

        /// <summary>
        /// Normalizes the path the same way AddTargetBackupInfo does, so C:\Dst\Pal\ and c:\dst\pal
        /// find the same entry.
        /// </summary>
        protected bool IsTargetBackupFailed(string strTargetLocation)
        {
            return !this.TargetBackupInfo[strTargetLocation.PurgePath().ToLower()].BackupSucceeded;
        }

        /// <summary>
        /// Returns false and keeps the existing entry when the normalized folder is already
        /// present. The info's TargetLocation is rewritten to the normalized form in both cases.
        /// </summary>
        protected bool AddTargetBackupInfo(TargetBackupInfo info)
        {
            info.TargetLocation = info.TargetLocation.PurgePath().ToLower();
            if (this.TargetBackupInfo.ContainsKey(info.TargetLocation))
            {
                LogHelper.LogMessage("Palette Locations contain duplicated folders: {0}", info.TargetLocation);
                return false;
            }
            this.TargetBackupInfo.Add(info.TargetLocation, info);
            return true;
        }
        
        protected ProductInfo SourceProductInfo
        {
            get
            {
                // Requires the static ReleaseToReleaseMigrator instance and its Migrator to be
                // set; otherwise reading this property throws NullReferenceException.
                return ReleaseToReleaseMigrator._theR2RMigrator.Migrator.SourceProdInfo;
            }
        }

        protected ProductInfo TargetProductInfo
        {
            get
            {
                return ReleaseToReleaseMigrator._theR2RMigrator.Migrator.destProductInfo();
            }
        }

        /// <summary>
        /// Loads both schemes, indexes them, then migrates only the palette catalog set. GDI+ must
        /// start first; if it fails, nothing is loaded and false is returned, as it is when a
        /// catalog of the set could not be migrated. Every helper goes into the container, so all
        /// are disposed when the block ends, on failure too.
        /// </summary>
        protected virtual bool MigrateCore(SchemeInfo sourceInfo, SchemeInfo targetInfo)
        {
            using (DisposableContainer disposables = new DisposableContainer())
            {
                GdiplusInitializer gdiInitializer = new GdiplusInitializer();
                disposables.AddDisposableObject(gdiInitializer);

                if (!gdiInitializer.InitializeGdiplus())
                {
                    LogHelper.LogMessage("GDI Initialization failed.");
                    return false;
                }
                else
                {
                    LogHelper.LogMessage("GDI was successfully initialized.");
                }

                SourceHelper = new CatalogHelper(this.Logger);
                TargetHelper = new CatalogHelper(this.Logger);

                disposables.AddDisposableObject(SourceHelper);
                disposables.AddDisposableObject(TargetHelper);

                SourceHelper.LoadScheme(sourceInfo);
                LogHelper.LogMessage("Source Scheme was successfully loaded.");

                TargetHelper.LoadScheme(targetInfo);
                LogHelper.LogMessage("Target scheme was successfully loaded.");

                // validate the items inside scheme.
                SourceHelper.IndexCatalogs();
                // Both schemes must be indexed before MigrateCatalogSet runs, because its ID
                // lookups and validity checks read these tables.
                TargetHelper.IndexCatalogs();

                if (!MigrateCatalogSet(
                    SourceHelper.Scheme.GetCatalogSet(CatalogTypeFlags.PaletteCatalog),
                    TargetHelper.Scheme.GetCatalogSet(CatalogTypeFlags.PaletteCatalog)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the item, or any descendant if bDeepCheck is set, reports IsUserModified; the
        /// search stops at the first hit.
        /// </summary>
        protected virtual bool IsSourceItemModifiedByUser(
            CatalogItem sourceItem, 
            bool bDeepCheck)
        {
            if (sourceItem.IsUserModified())
            {
                return true;
            }
            else
            {
                if (bDeepCheck && sourceItem.HasChildren)
                {
                    for (int i = 0; i < sourceItem.ChildCount; i++)
                    {
                        if (IsSourceItemModifiedByUser(sourceItem.GetChild(i), bDeepCheck))
                            return true;
                    }
                }
                return false;
            }
        }

        protected virtual bool IsTargetItemUpdatedBySWD(
            CatalogItem targetItem,
            bool bDeepCheck)
        {
            int majorNum, minorNum, fixNum;
            targetItem.GetRevision(out majorNum, out minorNum, out fixNum);
            Revision revision = new Revision(majorNum, minorNum, fixNum);
            // A target whose revision compatibility is above the source product's version is
            // treated as updated by SWD. It then counts as modified, so a purge keeps it.
            if ((int)revision.Compatibility > (int)SourceProductInfo.Version)
            { // the target item was updated by SWD, so it's not good to update it by source user.
                return true;
            }
            else
            {
                if (bDeepCheck && targetItem.HasChildren)
                {
                    for (int i = 0; i < targetItem.ChildCount; i++)
                    {
                        if (IsTargetItemUpdatedBySWD(targetItem.GetChild(i), bDeepCheck))
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Used when purging: a target item survives if either check finds a change. The user check
        /// runs first and short-circuits.
        /// </summary>
        protected virtual bool IsItemModified(
            CatalogItem item,
            bool bDeepCheck)
        {
            if (IsSourceItemModifiedByUser(item, bDeepCheck))
            {
                return true;
            }
            if (IsTargetItemUpdatedBySWD(item, bDeepCheck))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns false only if saving some catalog threw. Skipped catalogs do not make it fail,
        /// and the loop continues after a failure.
        /// </summary>
        protected virtual bool MigrateCatalogSet(CatalogSet sourceCatalogSet, CatalogSet targetCatalogSet)
        {
            bool migSucceeded = true;
            foreach (CatalogItem sourceItem in sourceCatalogSet.Catalogs)
            {
                SourceHelper.CurrentCatalogItem = sourceItem;
                // A catalog whose ID is repeated within any indexed catalog is ambiguous and is
                // left alone.
                if (!SourceHelper.ValidateItem(sourceItem, true))
                {
                    LogHelper.LogMessage("Source item[{0}] was skipped because it is not valid.", sourceItem.ID);
                    continue;
                }

                Uri uri = sourceItem.Url;
                string sourcePath = string.Empty;
                string targetPath = string.Empty;
                if (!(null != uri && uri.IsFile))
                {
                    LogHelper.LogMessage("Source Catalog[{0}] was skipped because it is not stored in a local file: {1}", sourceItem.ID, uri);
                    continue;
                }
                sourcePath = uri.LocalPath;
                LogHelper.LogMessage("Source path: \"{0}\"", sourcePath);

                // The source folder must be a PathMap key. For example, C:\Src\Pal\A.atc gives
                // C:\Src\Pal, and a mapping to D:\Dst\Pal makes the target D:\Dst\Pal\A.atc.
                if (!MigUtil.Verify(PathMap.ContainsKey(Path.GetDirectoryName(sourcePath).PurgePath())))
                {
                    // not one of our migrate targets. 
                    continue;
                }

                targetPath = Path.Combine(PathMap[Path.GetDirectoryName(sourcePath).PurgePath()], Path.GetFileName(sourcePath));
                LogHelper.LogMessage("The target path: \"{0}\"", targetPath);

                // Target catalogs are matched by ID across all target catalogs, not by file name.
                CatalogItem targetItem = TargetHelper.GetItemByID(sourceItem.ID, true);
                if (null != targetItem)
                {
                    LogHelper.LogMessage("The corresponding target item was found by ID[{0}].", targetItem.ID);
                    TargetHelper.CurrentCatalogItem = targetItem;
                    // Only user changes are merged: properties and children come over, then target
                    // children with no source counterpart are purged. An unmodified source leaves
                    // the target as loaded, but it is still saved below if its folder's backup
                    // succeeded.
                    if (IsSourceItemModifiedByUser(sourceItem, true))
                    {
                        LogHelper.LogMessage("Source item[{0}] was modified by user.", sourceItem.ID);
                        MigrateCatalogItem(sourceItem, targetItem);
                        PurgeCatalogItem(sourceItem, targetItem);
                    }
                    // The merge above happened only in memory, so skipping here leaves the target
                    // file on disk untouched. The message is recorded once, ignoring case.
                    if (IsTargetBackupFailed(Path.GetDirectoryName(targetPath)))
                    {
                        LogHelper.LogMessage("Target folder [{0}] was not successfully backup, so we shouldn't resave the files.", targetPath);

                        string strError = string.Format("Target folder [{0}] was not successfully backup, so we shouldn't resave the files.", targetPath);
                        if(!ErrorMessages.Contains(strError, StringComparer.InvariantCultureIgnoreCase))
                        {
                            ErrorMessages.Add(strError);
                        }
                        continue;
                    }
                }
                else
                {
                    /*
                     * 1, The source item is new created by user so that we should add it to target schme.
                     * 2, The source item is delayed loaded.
                     */
                    if (!IsSourceItemModifiedByUser(sourceItem, true))
                    {
                        LogHelper.LogMessage("Source item[{0}] was skipped because it is not modified by user.", sourceItem.ID);
                        continue;
                    }
                    else
                    {
                        LogHelper.LogMessage("The corresponding target item was not found by ID[{0}].", sourceItem.ID);
                        // A new catalog is copied only into a folder whose backup succeeded, the
                        // same rule as for an existing one.
                        if (IsTargetBackupFailed(Path.GetDirectoryName(targetPath)))
                        {
                            LogHelper.LogError("Target folder is not successfully backup.");
                            continue;
                        }
                        else
                        {
                            // The whole source catalog is cloned because no part of it exists in
                            // the target yet.
                            targetItem = sourceItem.Clone(true, true);
                            LogHelper.LogMessage("Source item [{0}] was deep cloned.", sourceItem.ID);
                        }
                    }
                }
                
                if (null != targetItem)
                {
                    try
                    {
                        string dir = Path.GetDirectoryName(targetPath);
                        // The target folder is created when missing so the save below can write
                        // into it.
                        if (!System.IO.Directory.Exists(dir))
                        {
                            System.IO.Directory.CreateDirectory(dir);
                        }
                        // The save takes a file URI, built here from the plain target path.
                        Uri uriNew = new Uri("file:///" + targetPath);

                        // Palettes and tools are saved as they are; other items first have their
                        // content converted to links through Util.ConvertToLinks.
                        if (!((targetItem is Palette) || (targetItem is Tool)))
                        {
                            Util.ConvertToLinks(targetItem, CatalogItemType.CatalogCategory, "Palettes");
                        }

                        //this is used to save the links as URLs. It is done only if links are right and valid.
                        targetItem.Save(uriNew, SaveFlags.Links | SaveFlags.Resources);

                        LogHelper.LogMessage("Target Catalog[{0}] was successfully saved to \"{1}\".", targetItem.ID, targetPath);
                        // Recorded only after a successful save, so MigratedCatalogs lists only
                        // catalogs that were actually written.
                        AddToMigratedCatalogs(sourcePath, targetPath);
                    }
                    catch (System.Exception)
                    {
                        // A save error is logged twice, as an error and as an exception, and marks
                        // the whole set as failed.
                        LogHelper.LogError(LocalResources.GetString("ERROR_SAVE_CATALOG"), targetPath);
                        LogHelper.LogException(LocalResources.GetString("ERROR_SAVE_CATALOG"), targetPath);
                        migSucceeded = false;
                    }
                }
            }
            return migSucceeded;
        }

        /// <summary>
        /// Keeps the first target recorded for a source path; keys are compared ignoring case under
        /// the current culture, so paths that differ only in case are not added twice.
        /// </summary>
        private void AddToMigratedCatalogs(string sourcePath, string targetPath)
        {
            foreach (string key in MigratedCatalogs.Keys)
            {
                if (key.Equals(sourcePath, StringComparison.CurrentCultureIgnoreCase))
                    return;
            }
            MigratedCatalogs.Add(sourcePath, targetPath);
        }

        /// <summary>
        /// Removes target children that have no source counterpart anywhere and no changes of their
        /// own, and recurses into children that do have a counterpart.
        /// </summary>
        protected virtual void PurgeCatalogItem(CatalogItem sourceItem, CatalogItem targetItem)
        {
            if (!targetItem.HasChildren)
                return;

            // Walking backwards keeps the indices of unvisited children stable when DeleteChild
            // removes one.
            for (int i = targetItem.ChildCount - 1; i >= 0; i--)
            {
                CatalogItem targetChild = targetItem.GetChild(i);
                CatalogItem sourceChild = SourceHelper.GetItemByID(targetChild.ID, true);

                // Each child is validated itself before it is purged or entered.
                if (TargetHelper.ValidateItem(targetChild, true))
                {
                    // Children that fail validation above are neither purged nor descended into.
                    if (null == sourceChild)
                    {
                        // A target child changed by the user or updated by SWD, either itself or
                        // below, is kept even without a source counterpart.
                        if (!IsItemModified(targetChild, true))
                        {
                            LogHelper.LogMessage("The target item [{0}] was purged.", targetChild.ID);
                            targetItem.DeleteChild(targetChild);
                            targetChild = null;
                        }
                    }
                    else
                    {
                        PurgeCatalogItem(sourceChild, targetChild);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every local file of the source catalog tree and deletes them in order. It
        /// returns false at the first file that exists but cannot be deleted; files deleted before
        /// that stay deleted, and missing files are skipped.
        /// </summary>
        private bool DeleteSourceCatalog(CatalogItem sourceItem)
        {
            List<string> sourceFileList = new List<string>();
            GetSourceFileList(sourceItem, sourceFileList);

            foreach (string file in sourceFileList)
            {
                if (File.Exists(file))
                {
                    bool bDelete = false;
                    try
                    {
                        File.Delete(file);
                        bDelete = true;
                        LogHelper.LogMessage("File \"{0}\" was deleted.", file);
                    }
                    catch (System.Exception)
                    {
                    }

                    if(!bDelete)
                    {
                        LogHelper.LogMessage(LocalResources.GetString("ERROR_FILE_ACCESS_DENIED"), file);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects local file paths depth-first, adding each path once, ignoring case.
        /// </summary>
        private void GetSourceFileList(CatalogItem sourceItem, IList<string> fileList)
        {
            Uri uri = sourceItem.Url;
            if (null != uri && uri.IsFile)
            {
                string file = uri.LocalPath;
                if (!fileList.Contains(file, StringComparer.InvariantCultureIgnoreCase))
                {
                    fileList.Add(sourceItem.Url.LocalPath);
                }
            }

            if (sourceItem.HasChildren)
            {
                for(int i = 0; i < sourceItem.ChildCount; i++)
                {
                    GetSourceFileList(sourceItem.GetChild(i), fileList);
                }
            }
        }

        /// <summary>
        /// Copies the item's own properties and runs the dependency hook. It then walks the source
        /// children that are valid within the current source catalog and changed by the user, moves
        /// or inserts the matching target child, and recurses into it.
        /// </summary>
        protected virtual void MigrateCatalogItem(CatalogItem sourceItem, CatalogItem targetItem)
        {
            CopyProperties(sourceItem, targetItem);

            MigrateDependencies(sourceItem, targetItem);

            if (sourceItem.HasChildren)
            {
                for (int i = 0; i < sourceItem.ChildCount; i++)
                {
                    CatalogItem sourceChildItem = sourceItem.GetChild(i);
                    // Validity is checked only within SourceHelper.CurrentCatalogItem, the source
                    // catalog that MigrateCatalogSet set.
                    if (!SourceHelper.ValidateItem(sourceChildItem, false))
                    {
                        LogHelper.LogMessage("Source item[{0}] was skipped because it is not valid.", sourceChildItem.ID);
                        continue;
                    }

                    if (IsSourceItemModifiedByUser(sourceChildItem, true))
                    {
                        // The local lookup searches only the target catalog in
                        // TargetHelper.CurrentCatalogItem, which must be a key of that helper's
                        // index.
                        CatalogItem correspondingTargetItem = TargetHelper.GetItemByID(sourceChildItem.ID, false);
                        if (null != correspondingTargetItem)
                        {
                            LogHelper.LogMessage("The correspondig target {0}[{1}] was found.",
                                correspondingTargetItem.GetType().Name, correspondingTargetItem.ID);

                            /// here we check if the parents are in the right place.
                            /// the source user custimization is more than Palettes or personal pallete sets.
                            /// e.g. : the user custom workspace also get user modified which create the new palette inside.
                            if (IsSourceItemModifiedByUser(sourceChildItem, false))
                            {
                                // A child changed itself, not just below, is moved under
                                // targetItem at the source child's index i when it currently sits
                                // under another parent.
                                if (correspondingTargetItem.Parent != targetItem)
                                {
                                    correspondingTargetItem.Parent.DetachChild(correspondingTargetItem);
                                    targetItem.InsertChild(i, correspondingTargetItem);
                                }
                            }
                            else
                            {
                                LogHelper.LogMessage("Source item [{0}] wasn't modified by user, so skip it.", sourceItem.ID);
                            }
                        }
                        else
                        {
                            LogHelper.LogMessage("{0}[{1}] was not found in target.",
                                sourceItem.GetType().Name, sourceItem.ID);

                            // shallow clone child item. OK. 
                            correspondingTargetItem = sourceChildItem.Clone(false, true);

                            // SWD might have added more child items?!
                            // we have to insert the new cloned child item into right index location.
                            int nTargetInsertIndex = -1;
                            // The clone goes before the first target child whose ID matches a
                            // later source sibling. For example, source [A,B,C] with a new B and
                            // target [A,X,C] finds C at index 2, giving [A,X,B,C]; with no such
                            // sibling, the clone is appended.
                            for (int j = i + 1; j < sourceItem.ChildCount; j++)
                            {
                                for (int k = 0; k < targetItem.ChildCount; k++)
                                {
                                    if (targetItem.GetChild(k).ID == sourceItem.GetChild(j).ID)
                                    {
                                        nTargetInsertIndex = k;
                                        break;
                                    }
                                }
                                if (-1 != nTargetInsertIndex)
                                    break;
                            }
                            if (-1 != nTargetInsertIndex)
                            {
                                targetItem.InsertChild(nTargetInsertIndex, correspondingTargetItem);
                            }
                            else
                            {
                                targetItem.AddChild(correspondingTargetItem);
                            }
                            LogHelper.LogMessage("Target item [{0}] was added to the catalog set.", targetItem.ID);
                        }
                        // Recursion runs for moved, kept and newly cloned children alike. A
                        // shallow clone gains only those source grandchildren that are changed by
                        // the user.
                        MigrateCatalogItem(sourceChildItem, correspondingTargetItem);
                    }
                }
            }
        }

        protected virtual void CopyProperties(CatalogItem sourceItem, CatalogItem targetItem)
        {
            // Properties are copied only when the source item or one of its descendants was
            // changed by the user.
            if (IsSourceItemModifiedByUser(sourceItem, true))
            {
                // Do not copy ID from cloned target item.
                targetItem.CopyFrom(sourceItem, sourceItem.ID == targetItem.ID);
                
                LogHelper.LogMessage("Properties are copied from source item[{0}] to target item[{1}]", sourceItem.ID, targetItem.ID);
            }
        }

        /// <summary>
        /// Empty in this class. It runs once per migrated item, after CopyProperties and before the
        /// children are handled, so overrides see the copied properties.
        /// </summary>
        protected virtual void MigrateDependencies(CatalogItem sourceItem, CatalogItem targetItem)
        {
        }

        protected virtual string TranslateSourcePathToTargetPath(string schemeName, string sourcePath)
        {
            // the encoded file paths are decoded for both Personal and Support folders, using target product info.
            // since target paths are not encoded, best way to copy is to decode all paths using source info and encode using target info.
            return TargetProductInfo.EnvVars.Expand(SourceProductInfo.EnvVars.Encode(sourcePath));
        }

        /// <summary>
        /// Joins the directory MigUtil.GetAppInstallDir gives for the target's registry key with
        /// UserDataCache\Support and the scheme name. For example, C:\Prod and S give
        /// C:\Prod\UserDataCache\Support\S; the result is empty when no directory is found.
        /// </summary>
        protected virtual string GetUserDataCacheTPFolder(string schemeName)
        {
            string user_data_dir;

            user_data_dir = MigUtil.GetAppInstallDir(TargetProductInfo.m_regRootKey);
            if (!string.IsNullOrEmpty(user_data_dir))
            {
                return Path.Combine(user_data_dir, "UserDataCache\\Support\\" + schemeName);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// The helper class used to monitor whether UI scheme has been modified or not.
    /// If there is a modification, we should automatically save the modfications.
    /// Note : This help us to know if UI has been modified or not. 
    /// But not sure if destination paths are modified.
    /// </summary>
    public class CatalogModificationsMonitor
    {
        /// <summary>
        /// Stays true from NotifyChange until Reset; reading it does not clear it.
        /// </summary>
        public bool HasChanges { get; set; }

        public CatalogModificationsMonitor()
        {
            Reset();
        }

        /// <summary>
        /// Reset the flag when a new migration step starts.
        /// </summary>
        public void Reset()
        {
            HasChanges = false;
        }

        /// <summary>
        /// This function will be called when it is detected that feature file or configure file has been created or modified.
        /// </summary>
        public void NotifyChange()
        {
            HasChanges = true;
        }
    }
}
