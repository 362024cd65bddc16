using System;
using System.Collections.Specialized;
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// The part of the release-to-release migrator that runs the selected steps.
    /// </summary>
    public partial class ReleaseToReleaseMigrator
    {
        /// <summary>
        /// Migrates the selected settings from the source release: opens the log and the summary
        /// report, prepares both releases' folder variables, narrows the choices to what the
        /// source supports and runs every selected step. Returns whether the migration ran.
        /// </summary>
        internal bool doMigrate(ProductInfo source, bool anyChecked)
        {
            bRun = false;
            if (source == null || !anyChecked)
            {
                return false;
            }

            FromProduct = source;
            Migrator.SourceProdInfo = source;
            ProductInfo dest = Migrator.destProductInfo();

            if (!Logger.LogXMLInitialize())
            {
                return false;
            }
            SummaryReportXMLLogger.LogXMLInitialize();
            LogSummaryReport_GeneralInformation(SummaryReportLogUtil.LogData, source, dest);

            InitProfileEnvs(source);
            InitProfileEnvs(dest);
            updateMigrationCheck(source);

            DAPModule.AcadSourceVersion = source.m_productName.Split('-')[0].Trim();
            DAPModule.CheckAcadTargetVersion(dest);
            DAPModule.ExecutedMigration = true;

            // MigrateProfiles also runs the menu, tool palette and profile storage steps of
            // each profile, as their own flags say.
            if (UserProfilesCheck) MigrateProfiles();
            if (AcadLineFilesCheck) MigrateLineFiles();
            if (UserLineFilesCheck) MigrateUserLineFiles();
            if (AcadHatchFilesCheck) MigrateHatchFiles();
            if (UserHatchFilesCheck) MigrateUserHatchFiles();
            if (AcadPgpFilesCheck) MigratePGPFiles();
            if (AcadMyMatLibCheck) MigrateMyFavMaterialLibrary();
            if (TemplatesCheck) MigrateTemplateFiles();
            if (ShapeFilesCheck) MigrateShapeFiles();
            if (PlotFilesCheck) MigratePlotFiles();
            bRun = true;
            return true;
        }

        /// <summary>
        /// Migrates the plotter configuration (PC3) files of the plotters folder.
        /// </summary>
        internal void MigratePrinterConfigFiles(MigrationProfileUtil profileUtil)
        {
            var srcProdInfo = Migrator.SourceProdInfo;
            var destProdInfo = Migrator.destProductInfo();

            // As for the PMP files: the mapping file's default path expanded with each
            // release's variables, else the Plotters folder of the roamable root.
            string key = profileUtil.GetDefaultPath("General\\PrinterConfigDir");
            string src = srcProdInfo.EnvVars.Expand(key);
            string dest = destProdInfo.EnvVars.Expand(key);
            if (String.IsNullOrEmpty(src))
            {
                src = srcProdInfo.m_regRootKey.GetRoamableRootFolder() + "Plotters";
            }
            if (String.IsNullOrEmpty(dest))
            {
                dest = destProdInfo.m_regRootKey.GetRoamableRootFolder() + "Plotters";
            }

            var printerConfigFiles = new StringCollection();
            string[] files = CreateFileList(srcProdInfo, src, "pc3");
            if (files != null)
            {
                printerConfigFiles.AddRange(files);
            }

            string logMessage;
            int count = 0;
            foreach (var sourceFile in printerConfigFiles)
            {
                try
                {
                    string targetFile = destProdInfo.EnvVars.Expand(srcProdInfo.EnvVars.Encode(sourceFile));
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

            logMessage = String.Format(LocalResources.GetString("PC3_SUMMARY_WITHOUT_PATH"), count);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotterConfigFiles, LogOperation.Migrate, SummaryReportLogCategory.NewConvertedFile, logMessage);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotterConfigFiles, LogOperation.Migrate, SummaryReportLogCategory.SourceFile, src);
            SummaryReportLogUtil.LogData.AddPlotFilesXMLElement(SummaryReportLogSection.PlotterConfigFiles, LogOperation.Migrate, SummaryReportLogCategory.TargetFile, dest);
        }
    }
}
