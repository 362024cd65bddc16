using System;
using System.Collections.Generic;
using System.Collections.Specialized;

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
            /// <summary>The source was copied to the target; there is nothing to merge.</summary>
            Copied,
        }

        /// <summary>
        /// The log every file migrator writes to.
        /// </summary>
        public static IFileLog _logger;

        /// <param name="profileName">The profile the file belongs to; empty for an in-place merge.</param>
        public CUIFileMigrator(string sourceFile, IFileLog logger, ProductInfo sourceProduct, ProductInfo targetProduct, string profileName)
        {
            throw new NotImplementedException();
        }

        public bool ShouldDoMergeWorkspaces { get; set; }

        public bool ShouldDoRibbonMigration { get; set; }

        /// <summary>
        /// The migrator run over the menu-group collections.
        /// </summary>
        public Type UIMigratorType { get; set; }

        /// <summary>
        /// The resolved source file, or null when it could not be found.
        /// </summary>
        public string SourceFile { get; private set; }

        public string TargetFile { get; private set; }

        /// <summary>
        /// Finds the customization files of the target product.
        /// </summary>
        public static void FindTargetCUIFiles(string productRegKey, ProductInfo targetProduct)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Makes the given files the target files.
        /// </summary>
        public static void SetTargetFiles(StringCollection targetFiles)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes from the main file the references to partial files that were not migrated.
        /// </summary>
        public static void RemoveUnresolvedReferences(CUIFileMigrator mainFile, IList<CUIFileMigrator> partials)
        {
            throw new NotImplementedException();
        }

        public bool FindInitialTarget()
        {
            throw new NotImplementedException();
        }

        public SetFinalTargetResult SetFinalTarget(ProfileMigrator profileMigrator, string productRegKey)
        {
            throw new NotImplementedException();
        }

        public SetFinalTargetResult SetFinalTarget(string source, string defaultTarget, string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets the main file that references this partial file.
        /// </summary>
        public void setParentCUIFile(CUIFileMigrator parent)
        {
            throw new NotImplementedException();
        }

        public bool MergeFiles()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The partial files the source file references.
        /// </summary>
        public StringCollection GetPartialsFromSource()
        {
            throw new NotImplementedException();
        }

        public void CopyImagesDll()
        {
            throw new NotImplementedException();
        }

        public void CopySldAndSlbFiles()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
