using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Migrates one customization (.cuix) file of the source release into its target file.
    /// </summary>
    public class CUIFileMigrator : IDisposable
    {
        /// <summary>
        /// What SetFinalTarget decided for the file.
        /// </summary>
        public enum SetFinalTargetResult
        {
            /// <summary>No target could be set.</summary>
            Error,
            /// <summary>The target is the file to merge into (in-place merge).</summary>
            MigrateTarget,
            /// <summary>The source must be merged into the existing target.</summary>
            NeedtoMerge,
            /// <summary>
            /// The target holds the source as it is (copied there, or the source itself is the
            /// target); there is nothing to merge.
            /// </summary>
            Copied,
        }

        /// <summary>
        /// The log every file migrator writes to when it is given none.
        /// </summary>
        public static IFileLog _logger;

        // The customization files of the target product, or the files given as targets.
        static StringCollection m_targetFiles = new StringCollection();
        static bool m_targetsGiven;

        IFileLog m_logger;
        CUIMigrationLogHelper m_logHelper;
        ProductInfo m_sourceProduct;
        ProductInfo m_targetProduct;
        string m_profileName;
        string m_givenSource;
        CUIFileMigrator m_parent;
        CustomizationSection m_sourceSection;

        /// <summary>
        /// Resolves the source file: an absolute path, a path relative to the working folder, or
        /// a name found in the source product's support folders; SourceFile stays null when none exists.
        /// </summary>
        /// <param name="profileName">The profile the file belongs to; empty for an in-place merge.</param>
        public CUIFileMigrator(string sourceFile, IFileLog logger, ProductInfo sourceProduct, ProductInfo targetProduct, string profileName)
        {
            m_logger = logger ?? _logger;
            if (m_logger != null)
            {
                m_logHelper = new CUIMigrationLogHelper(m_logger);
            }
            m_sourceProduct = sourceProduct;
            m_targetProduct = targetProduct;
            m_profileName = profileName;
            m_givenSource = sourceFile;
            ShouldDoMergeWorkspaces = true;
            ShouldDoRibbonMigration = true;
            UIMigratorType = typeof(GenericUIElementMigrator);
            SourceFile = ResolveSource(sourceFile);
        }

        /// <summary>Whether MergeFiles merges the workspaces; on by default.</summary>
        public bool ShouldDoMergeWorkspaces { get; set; }

        /// <summary>Whether MergeFiles migrates the ribbon; on by default.</summary>
        public bool ShouldDoRibbonMigration { get; set; }

        /// <summary>
        /// The migrator run over the menu-group collections: GenericUIElementMigrator or a type
        /// derived from it.
        /// </summary>
        public Type UIMigratorType { get; set; }

        /// <summary>
        /// The resolved source file, or null when it could not be found.
        /// </summary>
        public string SourceFile { get; private set; }

        /// <summary>
        /// The file the source goes to, once FindInitialTarget or SetFinalTarget has set it.
        /// </summary>
        public string TargetFile { get; private set; }

        /// <summary>
        /// Finds the customization files of the target product: those of the folder of its main
        /// file and of its roaming support folder.
        /// </summary>
        public static void FindTargetCUIFiles(string productRegKey, ProductInfo targetProduct)
        {
            StringCollection files = new StringCollection();
            List<string> folders = new List<string>();
            string mainFile = MainFile(productRegKey, targetProduct);
            if (mainFile != null)
            {
                folders.Add(Path.GetDirectoryName(mainFile));
            }
            string roaming = productRegKey.GetRoamableRootFolder();
            if (roaming != null)
            {
                folders.Add(Path.Combine(roaming, "Support"));
            }
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(folder, "*" + CustomizationSection.EXTENSION_OPC))
                {
                    if (!files.Contains(Path.GetFullPath(file), true))
                    {
                        files.Add(Path.GetFullPath(file));
                    }
                }
            }
            m_targetFiles = files;
            m_targetsGiven = false;
        }

        /// <summary>
        /// Makes the given files the target files; a source without a same-named one among them
        /// goes to the first.
        /// </summary>
        public static void SetTargetFiles(StringCollection targetFiles)
        {
            m_targetFiles = new StringCollection();
            foreach (string file in targetFiles)
            {
                m_targetFiles.Add(Path.GetFullPath(file));
            }
            m_targetsGiven = true;
        }

        /// <summary>
        /// Points the partial-file references of the main file's target at the migrated partials
        /// and removes those that resolve to no file; a main file kept in place is left as it is.
        /// </summary>
        public static void RemoveUnresolvedReferences(CUIFileMigrator mainFile, IList<CUIFileMigrator> partials)
        {
            if (mainFile == null || mainFile.TargetFile == null || !File.Exists(mainFile.TargetFile)
                || MigUtil.SamePath(mainFile.TargetFile, mainFile.SourceFile))
            {
                return;
            }
            try
            {
                CustomizationSection section = new CustomizationSection(mainFile.TargetFile);
                string folder = Path.GetDirectoryName(mainFile.TargetFile);
                bool changed = false;
                for (int i = section.PartialCuiFiles.Count - 1; i >= 0; i--)
                {
                    string entry = section.PartialCuiFiles[i];
                    CUIFileMigrator partial = null;
                    foreach (CUIFileMigrator candidate in partials ?? new CUIFileMigrator[0])
                    {
                        if (candidate.m_parent == mainFile && candidate.TargetFile != null && candidate.SourceFile != null
                            && string.Equals(Path.GetFileName(candidate.SourceFile), Path.GetFileName(entry), StringComparison.OrdinalIgnoreCase))
                        {
                            partial = candidate;
                        }
                    }
                    if (partial != null)
                    {
                        string reference = MigUtil.SamePath(Path.GetDirectoryName(partial.TargetFile), folder)
                            ? Path.GetFileName(partial.TargetFile) : partial.TargetFile;
                        if (reference != entry)
                        {
                            section.PartialCuiFiles[i] = reference;
                            changed = true;
                        }
                    }
                    else if (!File.Exists(Path.Combine(folder, entry)))
                    {
                        mainFile.LogMessage("The partial customization file {0} of {1} was not found and its reference is removed.", entry, mainFile.TargetFile);
                        section.PartialCuiFiles.RemoveAt(i);
                        changed = true;
                    }
                }
                if (changed)
                {
                    section.Save();
                }
            }
            catch (Exception e)
            {
                mainFile.LogError("The partial customization files of {0} could not be updated: {1}", mainFile.TargetFile, e.Message);
            }
        }

        /// <summary>
        /// Sets the initial target: the target file of the source's name or, when the targets
        /// were given, the first of them (null when neither). Returns false when the source file
        /// was not found.
        /// </summary>
        public bool FindInitialTarget()
        {
            if (SourceFile == null)
            {
                LogError("The customization file {0} was not found.", m_givenSource);
                Migrator.m_bErrors = true;
                return false;
            }
            TargetFile = null;
            foreach (string file in m_targetFiles)
            {
                if (string.Equals(Path.GetFileName(file), Path.GetFileName(SourceFile), StringComparison.OrdinalIgnoreCase))
                {
                    TargetFile = file;
                    break;
                }
            }
            if (TargetFile == null && m_targetsGiven && m_targetFiles.Count > 0)
            {
                TargetFile = m_targetFiles[0];
            }
            return true;
        }

        /// <summary>
        /// Release migration: the target is the initial target, else the source path moved to the
        /// destination release by the profile migrator. An existing target is to be merged
        /// (NeedtoMerge); a missing one receives a copy of the source (Copied).
        /// </summary>
        public SetFinalTargetResult SetFinalTarget(ProfileMigrator profileMigrator, string productRegKey)
        {
            string target = TargetFile;
            if (target == null && SourceFile != null)
            {
                target = profileMigrator.TranslateFilePath(SourceFile);
            }
            if (string.IsNullOrEmpty(target))
            {
                LogError("No target was found for the customization file {0} of profile {1}.", m_givenSource, m_profileName);
                return SetFinalTargetResult.Error;
            }
            TargetFile = Path.GetFullPath(target);
            if (MigUtil.SamePath(TargetFile, SourceFile))
            {
                LogMessage("The customization file {0} is used where it is.", SourceFile);
                return SetFinalTargetResult.Copied;
            }
            if (File.Exists(TargetFile))
            {
                LogMessage("The customization file {0} is merged into {1}.", SourceFile, TargetFile);
                return SetFinalTargetResult.NeedtoMerge;
            }
            try
            {
                CachedFileCopier.Copy(SourceFile, TargetFile, false);
                LogMessage("The customization file {0} is copied to {1}.", SourceFile, TargetFile);
                return SetFinalTargetResult.Copied;
            }
            catch (Exception e)
            {
                LogError("The customization file {0} could not be copied to {1}: {2}", SourceFile, TargetFile, e.Message);
                return SetFinalTargetResult.Error;
            }
        }

        /// <summary>
        /// In-place merge: the target is defaultTarget (the product's main file when null). The
        /// result is MigrateTarget, or Error when the target is missing or is the source itself.
        /// </summary>
        /// <param name="source">The source path as the log shows it (variable-encoded).</param>
        public SetFinalTargetResult SetFinalTarget(string source, string defaultTarget, string productRegKey)
        {
            string target = defaultTarget ?? MainFile(productRegKey, m_targetProduct);
            if (string.IsNullOrEmpty(target) || !File.Exists(target))
            {
                LogError("The target customization file {0} was not found.", target);
                Migrator.m_bErrors = true;
                return SetFinalTargetResult.Error;
            }
            if (MigUtil.SamePath(target, SourceFile))
            {
                LogError("The customization file {0} cannot be merged into itself.", target);
                return SetFinalTargetResult.Error;
            }
            TargetFile = Path.GetFullPath(target);
            LogMessage("The customization file {0} is merged into {1}.", source, TargetFile);
            return SetFinalTargetResult.MigrateTarget;
        }

        /// <summary>
        /// Sets the main file that references this partial file.
        /// </summary>
        public void setParentCUIFile(CUIFileMigrator parent)
        {
            m_parent = parent;
        }

        /// <summary>
        /// Merges the source into the target file and saves the target: the menu macros with
        /// the UIMigratorType migrator, then pop menus, toolbars, the ribbon and the workspaces,
        /// then the partial-file references the target lacks. Returns false when it failed.
        /// </summary>
        public bool MergeFiles()
        {
            if (SourceFile == null || TargetFile == null || !File.Exists(TargetFile) || MigUtil.SamePath(SourceFile, TargetFile))
            {
                LogError("The customization file {0} has no other existing file to merge into ({1}).", m_givenSource, TargetFile);
                Migrator.m_bErrors = true;
                return false;
            }
            try
            {
                CustomizationSection source = SourceSection;
                CustomizationSection target = new CustomizationSection(TargetFile);

                GenericUIElementMigrator uiMigrator = (GenericUIElementMigrator)Activator.CreateInstance(
                    UIMigratorType ?? typeof(GenericUIElementMigrator), source, target, m_logger);
                uiMigrator.Migrate(source.MenuGroup.MenuMacros, target.MenuGroup.MenuMacros);

                // Pop menus and toolbars follow the mode of the UI migrator (update or migration).
                PopMenuMigrator popMenuMigrator = new PopMenuMigrator(source, target, m_logger)
                    { ForUpdate = uiMigrator.ForUpdate, RetainRevision = uiMigrator.RetainRevision };
                popMenuMigrator.Migrate(source.MenuGroup.PopMenus, target.MenuGroup.PopMenus);
                ToolbarMigrator toolbarMigrator = new ToolbarMigrator(source, target, m_logger)
                    { ForUpdate = uiMigrator.ForUpdate, RetainRevision = uiMigrator.RetainRevision };
                toolbarMigrator.Migrate(source.MenuGroup.Toolbars, target.MenuGroup.Toolbars);

                RibbonMigrator ribbonMigrator = null;
                if (ShouldDoRibbonMigration)
                {
                    VerticalMigratorManager manager = VerticalMigratorManager.GetManager();
                    if (manager != null && manager.IsVerticalMigration)
                    {
                        ribbonMigrator = manager.GetRibbonMigrator(source, target, m_logger);
                    }
                    if (ribbonMigrator == null)
                    {
                        ribbonMigrator = new RibbonMigrator(source, target, m_logger);
                    }
                    ribbonMigrator.Migrate();
                }

                if (ShouldDoMergeWorkspaces)
                {
                    uiMigrator.Migrate(source.MenuGroup.Workspaces, target.MenuGroup.Workspaces);
                    if (ribbonMigrator != null)
                    {
                        foreach (Workspace workspace in target.MenuGroup.Workspaces)
                        {
                            ribbonMigrator.UpdateWorkspaceRibbonRefIDs(workspace.WSRibbonRoot);
                        }
                    }
                }

                AddPartialReferences(source, target);
                target.Save();
                LogMessage("The customization file {0} was merged into {1}.", SourceFile, TargetFile);
                return true;
            }
            catch (Exception e)
            {
                LogError("The customization file {0} could not be merged into {1}: {2}", SourceFile, TargetFile, e.Message);
                Migrator.m_bErrors = true;
                return false;
            }
        }

        /// <summary>
        /// The partial files the source file references, as written in it.
        /// </summary>
        public StringCollection GetPartialsFromSource()
        {
            StringCollection partials = new StringCollection();
            if (SourceFile == null)
            {
                return partials;
            }
            try
            {
                foreach (string partial in SourceSection.PartialCuiFiles)
                {
                    partials.Add(partial);
                }
            }
            catch (Exception e)
            {
                LogError("The partial customization files of {0} could not be read: {1}", SourceFile, e.Message);
            }
            return partials;
        }

        /// <summary>
        /// Copies the image library beside the source (same name, .dll) beside the target,
        /// unless the target already has one.
        /// </summary>
        public void CopyImagesDll()
        {
            if (SourceFile == null || TargetFile == null)
            {
                return;
            }
            CopyMissing(Path.ChangeExtension(SourceFile, ".dll"), Path.ChangeExtension(TargetFile, ".dll"));
        }

        /// <summary>
        /// Copies the slide (.sld) and slide library (.slb) files of the source's folder to the
        /// target's folder, keeping those the target's folder already has.
        /// </summary>
        public void CopySldAndSlbFiles()
        {
            if (SourceFile == null || TargetFile == null)
            {
                return;
            }
            string sourceFolder = Path.GetDirectoryName(SourceFile);
            string targetFolder = Path.GetDirectoryName(TargetFile);
            if (MigUtil.SamePath(sourceFolder, targetFolder))
            {
                return;
            }
            foreach (string pattern in new[] { "*.sld", "*.slb" })
            {
                foreach (string file in Directory.GetFiles(sourceFolder, pattern))
                {
                    CopyMissing(file, Path.Combine(targetFolder, Path.GetFileName(file)));
                }
            }
        }

        /// <summary>
        /// Releases the loaded source section and the link to the parent file.
        /// </summary>
        public void Dispose()
        {
            m_sourceSection = null;
            m_parent = null;
        }

        // The source file, loaded once.
        CustomizationSection SourceSection
        {
            get
            {
                if (m_sourceSection == null)
                {
                    m_sourceSection = new CustomizationSection(SourceFile);
                }
                return m_sourceSection;
            }
        }

        // Adds the source's partial-file references the target lacks (by file name); a relative
        // one becomes the absolute path beside the source.
        void AddPartialReferences(CustomizationSection source, CustomizationSection target)
        {
            foreach (string partial in source.PartialCuiFiles)
            {
                bool present = false;
                foreach (string existing in target.PartialCuiFiles)
                {
                    present |= string.Equals(Path.GetFileName(existing), Path.GetFileName(partial), StringComparison.OrdinalIgnoreCase);
                }
                if (!present)
                {
                    target.PartialCuiFiles.Add(Path.IsPathRooted(partial) ? partial : Path.Combine(Path.GetDirectoryName(SourceFile), partial));
                }
            }
        }

        string ResolveSource(string sourceFile)
        {
            if (string.IsNullOrEmpty(sourceFile))
            {
                return null;
            }
            string path = sourceFile.Contains("%") && m_sourceProduct != null ? m_sourceProduct.EnvVars.Expand(sourceFile) : sourceFile;
            if (File.Exists(path))
            {
                return Path.GetFullPath(path);
            }
            if (!Path.IsPathRooted(path) && m_sourceProduct != null)
            {
                string found = Migrator.FindFirstDefaultSupportFile(m_sourceProduct.isAcad, path, m_sourceProduct.m_regRootKey);
                if (found != null && File.Exists(found))
                {
                    return Path.GetFullPath(found);
                }
            }
            return null;
        }

        // The product's main customization file ("acad.cuix" for the product id "ACAD"), or null.
        static string MainFile(string productRegKey, ProductInfo product)
        {
            if (product == null || string.IsNullOrEmpty(product.m_productId))
            {
                return null;
            }
            return Migrator.FindFirstDefaultSupportFile(product.isAcad, product.m_productId.ToLower() + CustomizationSection.EXTENSION_OPC, productRegKey);
        }

        void CopyMissing(string source, string target)
        {
            if (File.Exists(source) && !File.Exists(target) && CachedFileCopier.Copy(source, target, false, true))
            {
                LogMessage("The file {0} was copied to {1}.", source, target);
            }
        }

        void LogMessage(string format, params object[] args)
        {
            if (m_logHelper != null)
            {
                m_logHelper.LogMessage(format, args);
            }
        }

        void LogError(string format, params object[] args)
        {
            if (m_logHelper != null)
            {
                m_logHelper.LogError(format, args);
            }
        }
    }
}
