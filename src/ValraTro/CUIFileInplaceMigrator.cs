/*
 * Merges a source CUIX file into one or more target CUI files in place for the current product.
 * The constructor sets up one CUIFileMigrator with workspace merging and ribbon migration switched
 * off. Merge then picks the targets, either discovered from the product registry root or the
 * single override. It resolves the initial and, without an override, the final target, then merges
 * when the result asks for it. The migrator is registered with a disposable container that is
 * always disposed when Merge ends.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro
{
    public class CUIFileInplaceMigrator
    {
        /// <summary>
        /// Created once per instance and handed to m_dc inside Merge, so it is disposed at the end
        /// of the first Merge call.
        /// </summary>
        CUIFileMigrator m_cuiFileMigrator;
        IFileLog m_logger;

        MigrationStartupEnvironment m_startupEnv;
        /// <summary>
        /// Disposed in Merge's finally block, so the migrator is released on success, early return
        /// and exception alike.
        /// </summary>
        DisposableContainer m_dc = new DisposableContainer();
        string m_source = "";
        /// <summary>
        /// Null or empty means targets are discovered and the final target is resolved against the
        /// product's main CUIX; otherwise only this file is targeted and SetFinalTarget is skipped.
        /// </summary>
        string m_targetOverride = "";

        /// <summary>
        /// Passes a null target, which Merge treats the same as an empty one.
        /// </summary>
        public CUIFileInplaceMigrator(string source, MigrationStartupEnvironment startupEnv) 
            : this(source, null, startupEnv) { }

        public CUIFileInplaceMigrator(string source, string target, MigrationStartupEnvironment startupEnv)
        {
            m_source = source;
            m_startupEnv = startupEnv;
            m_logger = startupEnv.Logger;

            m_targetOverride = target;

            // The same product is passed for both product arguments, and the last argument is an
            // empty string.
            m_cuiFileMigrator = new CUIFileMigrator(source, m_logger,
                m_startupEnv.ThisProduct, m_startupEnv.ThisProduct, "")
                { ShouldDoMergeWorkspaces = false, ShouldDoRibbonMigration = false };
        }

        /// <summary>
        /// Builds the support file name from the lower-cased product id, so an id of "XYZ" looks
        /// for "xyz.cuix" in the product's default support locations.
        /// </summary>
        private string mainCuixFileFullPath()
        {
            string supportName = m_startupEnv.ThisProduct.m_productId.ToLower() + ".cuix";
            return Migrator.FindFirstDefaultSupportFile(m_startupEnv.ThisProduct.isAcad, supportName, m_startupEnv.ThisProduct.m_regRootKey);
        }

        public bool Merge()
        {
            try
            {
                m_startupEnv.Logger.LogXMLInitialize();
                // Registered before any early return, so the finally block disposes it even when
                // FindInitialTarget fails.
                m_dc.AddDisposableObject(m_cuiFileMigrator);


                if (string.IsNullOrEmpty(m_targetOverride))
                {
                    CUIFileMigrator.FindTargetCUIFiles(m_startupEnv.ProductRegRootKey, m_startupEnv.ThisProduct);
                }
                else
                {
                    CUIFileMigrator.SetTargetFiles(new StringCollection { m_targetOverride });

                }
                // Replaces the shared static map list with a new empty one, so this run starts
                // without entries from an earlier run.
                ReleaseToReleaseMigrator.CUIFileMapArray = new ArrayList();

                if (!m_cuiFileMigrator.FindInitialTarget()) { return false; }

                // Defaults to MigrateTarget so that, with a target override, the merge runs
                // without consulting SetFinalTarget.
                CUIFileMigrator.SetFinalTargetResult result = CUIFileMigrator.SetFinalTargetResult.MigrateTarget;

                if (string.IsNullOrEmpty(m_targetOverride)) 
                { 
                    // The source path goes through the product's EnvVars.Encode before it is
                    // compared with the default main CUIX.
                    string source = m_startupEnv.ThisProduct.EnvVars.Encode(m_source);
                    string defaultTarget = mainCuixFileFullPath();
                    result = m_cuiFileMigrator.SetFinalTarget(source, defaultTarget, m_startupEnv.ProductRegRootKey); 
                }

                // Any result other than Error starts as success; only MigrateTarget then replaces
                // it with MergeFiles' outcome.
                bool bStatus = result != CUIFileMigrator.SetFinalTargetResult.Error;

                if (result != CUIFileMigrator.SetFinalTargetResult.Error)
                {
                    // Must be set before MergeFiles so the merge uses this UI element migrator
                    // type.
                    m_cuiFileMigrator.UIMigratorType = typeof(UpdateUIElementMigrator);
                    if (result == CUIFileMigrator.SetFinalTargetResult.MigrateTarget)
                    {
                        bStatus = m_cuiFileMigrator.MergeFiles();
                    }

                    // Runs for every non-Error result, including ones that skipped MergeFiles.
                    m_cuiFileMigrator.CopyImagesDll();
                    m_cuiFileMigrator.CopySldAndSlbFiles();
                }

                m_startupEnv.Logger.LogXMLFinalize();

                return bStatus;
            }
            catch (Exception)
            {
                // Any exception from logging, target lookup or merging is reported only as a false
                // return.
                return false;
            }
            finally
            {
                m_dc.Dispose();
            }
        }

    }
}
