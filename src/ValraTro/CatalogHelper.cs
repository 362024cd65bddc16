/*
 * Loads catalog schemes and indexes their items by ID so the migrator can look items up and reject
 * ambiguous ones. LoadScheme fills a Scheme's shape, stock and content catalog sets from the paths
 * in a SchemeInfo. IndexCatalogs then walks every content catalog and builds, for each top-level
 * catalog, one table of first-seen IDs and one of repeated IDs. GetItemByID reads the first table
 * and ValidateItem the second, either across all catalogs or only within CurrentCatalogItem, which
 * callers must set beforehand. Dispose unloads and releases the scheme.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.Windows.ToolPalette;

using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro
{
    #region Data Structures
    public class SchemeInfo
    {
        public string SchemeName { get; set; }
        public string CatalogPath { get; set; }
        public string StockToolCatalogPath { get; set; }
        public string ShapeCatalogFile { get; set; }

        public SchemeInfo(string schemeName, string catalogPath, string stockToolCatalogPath, string shapeCatalogFile)
        {
            SchemeName = schemeName;
            CatalogPath = catalogPath;
            StockToolCatalogPath = stockToolCatalogPath;
            ShapeCatalogFile = shapeCatalogFile;
        }
    }

    /// <summary>
    /// Describes the backup of one target folder. CatalogMigrator keys these by lowercase folder
    /// path and will not resave into a folder whose BackupSucceeded is false.
    /// </summary>
    public class TargetBackupInfo
    {
        public string TargetLocation { get; set; }
        public string BackupLocation { get; set; }
        public bool BackupSucceeded { get; set; }
        public bool BackupAlreadyExists { get; set; }

        public TargetBackupInfo()
        {
            TargetLocation          = string.Empty;
            BackupLocation          = string.Empty;
            BackupAlreadyExists     = false;
            BackupSucceeded         = false;
        }
    }
    #endregion

    #region Catalog Helper
    public class CatalogHelper : IDisposable
    {
        /// <summary>
        /// Sets the process-wide host version and AC24Config settings through Util, which affects
        /// every helper and scheme created afterwards.
        /// </summary>
        public static void SetMajorMinorVersion(int majorVer, int minorVer)
        {
            Util.SetHostInfo(majorVer, minorVer, false);
            Util.SetSettings(AcTcSettings.AC24Config);
        }

        public Scheme Scheme { get; set; }
        protected GuidHashTable GuidTable { get; set; }
        protected GuidHashTable ConflictedGuidTable { get;set;}
        protected CatalogMigrationLogHelper LogHelper { get; private set; }
        public CatalogItem CurrentCatalogItem { get; set; }

        public CatalogHelper(IFileLog logger)
        {
            GuidTable = new GuidHashTable();
            ConflictedGuidTable = new GuidHashTable();
            CurrentCatalogItem = null;            
            LogHelper = new CatalogMigrationLogHelper(logger);
        }

        /// <summary>
        /// Returns false for a null SchemeInfo or when creating or loading the scheme throws. If
        /// loading fails partway, Scheme can still hold the partly loaded scheme, which Dispose
        /// releases.
        /// </summary>
        public bool LoadScheme(SchemeInfo si)
        {
            if (si == null)
            {
                return false;
            }

            try
            {
                this.Scheme = new Scheme(si.SchemeName);
                LoadCatalogSets(this.Scheme, si);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            if (null != this.Scheme)
            {
                // Catalogs are unloaded before the scheme is disposed, and Scheme is set to null
                // so a repeated Dispose does nothing.
                this.Scheme.UnloadCatalogs();
                this.Scheme.Dispose();
                this.Scheme = null;
            }
        }

        /// <summary>
        /// Null or empty paths skip their set; the sets load in this order: shapes, stock tools,
        /// then content catalogs.
        /// </summary>
        void LoadCatalogSets(Scheme scheme, SchemeInfo si)
        {
            if (!string.IsNullOrEmpty(si.ShapeCatalogFile))
            {
                CatalogSet set = scheme.GetCatalogSet(CatalogTypeFlags.Shapes);
                LoadCatalogSet(set, si.ShapeCatalogFile);
            }

            if (!string.IsNullOrEmpty(si.StockToolCatalogPath))
            {
                CatalogSet set = scheme.GetCatalogSet(CatalogTypeFlags.Stock);
                LoadCatalogSet(set, si.StockToolCatalogPath);
            }
            if (!string.IsNullOrEmpty(si.CatalogPath))
            {
                CatalogSet set = scheme.GetCatalogSet(CatalogTypeFlags.Content);
                LoadCatalogSet(set, si.CatalogPath);
            }
        }

        void LoadCatalogSet(CatalogSet set, string strSetPath)
        {
            // A scheme with no set of the requested type yields null, which is skipped.
            if (null != set)
            {
                set.CatalogPath = strSetPath;
                set.LoadCatalogs();
            }
        }

        /// <summary>
        /// Maps each top-level catalog to a table from lowercase ID string to item.
        /// </summary>
        public class GuidHashTable : Dictionary<CatalogItem, Dictionary<String, CatalogItem>>
        {
            public GuidHashTable()
                : base()
            {
            }
        }

        /// <summary>
        /// Builds both tables for each content catalog, replacing any earlier entries for that
        /// catalog. IDs repeated across different catalogs are not treated as conflicts; only
        /// repeats within one catalog are.
        /// </summary>
        public void IndexCatalogs()
        {
            CatalogSet set = Scheme.GetCatalogSet(CatalogTypeFlags.Content);
            foreach (CatalogItem catg in set.Catalogs)
            {
                Dictionary<String, CatalogItem> guidTable = new Dictionary<String, CatalogItem>();
                Dictionary<String, CatalogItem> conflictedGuidTable = new Dictionary<String, CatalogItem>();

                IndexCatalogItems(catg, guidTable, conflictedGuidTable);
                GuidTable[catg] = guidTable;
                ConflictedGuidTable[catg] = conflictedGuidTable;
            }
        }

        void IndexCatalogItems(CatalogItem item, Dictionary<String, CatalogItem> guidTable, Dictionary<String, CatalogItem> conflictedGuidTable)
        {
            // The first item seen with an ID stays in guidTable, and each later duplicate
            // overwrites the conflicted entry. Because ValidateItem checks the conflicted table by
            // ID, the first item also becomes invalid once any duplicate exists.
            if (guidTable.ContainsKey(item.ID.ToLowerString()))
            {
                LogHelper.LogMessage("Another item with the same ID[{0}] already exists.", item.ID);
                conflictedGuidTable[item.ID.ToLowerString()] = item;
            }
            else
            {
                guidTable.Add(item.ID.ToLowerString(), item);
            }

            if (item.HasChildren)
            {
                // The walk is depth-first in child order, so the item kept in guidTable is the
                // first one in pre-order.
                for (int i = 0; i < item.ChildCount; i++)
                {
                    IndexCatalogItems(item.GetChild(i), guidTable, conflictedGuidTable);
                }
            }
        }

        public CatalogItem GetItemByID(Guid id, bool bGlobally)
        {
            CatalogItem result = null;

            // A global lookup returns the match from the first catalog table that contains the ID,
            // in the dictionary's enumeration order.
            if (bGlobally)
            {
                foreach (var guidTable in GuidTable.Values)
                {
                    if (guidTable.TryGetValue(id.ToLowerString(), out result))
                    {
                        return result;
                    }
                }
                
                return null;
            }

            // A local lookup requires CurrentCatalogItem to be a key of GuidTable; otherwise the
            // indexer throws.
            GuidTable[CurrentCatalogItem].TryGetValue(id.ToLowerString(), out result);
            return result;
        }
        
        /// <summary>
        /// Returns false when the item's ID is repeated within a catalog: within any catalog when
        /// bGlobally is true, otherwise only within CurrentCatalogItem.
        /// </summary>
        public bool ValidateItem(CatalogItem item, bool bGlobally)
        {
            if (bGlobally)
            {
                foreach (var conflictGuidTable in ConflictedGuidTable.Values)
                {
                    if (conflictGuidTable.ContainsKey(item.ID.ToLowerString()))
                    {
                        return false;
                    }
                }

                return true;
            }

            return !(ConflictedGuidTable[CurrentCatalogItem].ContainsKey(item.ID.ToLowerString()));
        }
    }

    public static class CatalogExtensionMethods
    {
        public static string ToLowerString(this Guid guid)
        {
            // This lowercase string form is the key in every ID table, so all lookups must use it
            // too.
            return guid.ToString().ToLower();
        }

        public static bool IsContainer(this CatalogItem item)
        {
            return (item is Catalog || item is Category || item is Package || item is Palette);
        }

        public static string PurgePath(this string strPath)
        {
            // Removes exactly one trailing backslash: C:\a\ becomes C:\a, while C:\a\\ loses only
            // the last one.
            if (strPath.EndsWith(@"\", StringComparison.Ordinal))
                return strPath.Substring(0, strPath.Length - 1);

            return strPath;
        }

        public static string Expand(this string strPath, ProductInfo pi)
        {
            return pi.EnvVars.Expand(strPath);
        }
    }
    #endregion
}
