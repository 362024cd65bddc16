using System.ComponentModel;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Sections of the migration, reset and backup logs. The description is written as the
    /// Name attribute of the section element.
    /// </summary>
    public enum LogSection
    {
        [Description("General")]
        General,
        [Description("Product")]
        Product,
        [Description("Profile storage")]
        ProfileStorge,
        [Description("Customization files")]
        CuiFileMigration,
        [Description("Menu files")]
        MnuMnsFile,
        [Description("Ribbon")]
        Ribbon,
        [Description("Tool palette files")]
        ToolPaletteFiles,
        [Description("Default line type file")]
        DefaultAcadLinFile,
        [Description("User line type files")]
        UserLinFile,
        [Description("Default hatch pattern file")]
        DefaultAcadPatFile,
        [Description("User hatch pattern files")]
        UserPatFile,
        [Description("Command alias file")]
        DefaultAcadPGPFile,
        [Description("Favorite materials library")]
        MyFavmatLibFile,
        [Description("Finish migration")]
        FinishMigration,
        [Description("Import")]
        SectionImport,
        [Description("Back up user settings")]
        BackupUserSettings,
        [Description("Wipe out user settings")]
        WipeOutUserSettings,
    }

    /// <summary>
    /// Kinds of log entries. The description is the element name of the entry in the XML log,
    /// so it must be a valid XML name.
    /// </summary>
    public enum LogOperation
    {
        [Description("INF")]
        INF,
        [Description("Info")]
        Info,
        [Description("Information")]
        Information,
        [Description("Summary")]
        Summary,
        [Description("Migrate")]
        Migrate,
        [Description("Warning")]
        Warning,
        [Description("Error")]
        Error,
        [Description("Failed")]
        Failed,
        [Description("TaskInfo")]
        log_Task_Info,
        [Description("TaskSucceeded")]
        log_Task_Succeeded,
        [Description("TaskFailed")]
        log_Task_Failed,
    }

    /// <summary>
    /// Categories of log entries. The description is written as the Category attribute.
    /// </summary>
    public enum LogCategory
    {
        [Description("Information")]
        Information,
        [Description("Summary")]
        Summary,
        [Description("Warning")]
        Warning,
        [Description("Error")]
        Error,
        [Description("File")]
        File,
        [Description("Other file")]
        OtherFile,
        [Description("Copy")]
        Copy,
        [Description("Change")]
        Change,
        [Description("Restore item")]
        RestoreItem,
        [Description("Restore other")]
        RestoreOther,
        [Description("Reset settings failed")]
        ResetSettingsFailed,
    }

    /// <summary>
    /// Sections of the migration summary report. The name is written as the Name attribute of
    /// the section and the description as its first entry.
    /// </summary>
    public enum SummaryReportLogSection
    {
        [Description("Migration summary")]
        ADMigrationIntro,
        [Description("Profiles")]
        Profiles,
        [Description("Customization files of the profile")]
        CuiProfileFiles,
        [Description("Customization files")]
        CustomizationFiles,
        [Description("Tool palette catalogs")]
        ProfileCatalogFiles,
        [Description("Common data files")]
        CommonDataFiles,
        [Description("Line type files")]
        LineTypeFiles,
        [Description("Default line type file")]
        DefaultAcadLinFile,
        [Description("Default ISO line type file")]
        DefaultAcadLinIsoFile,
        [Description("User line type files")]
        DefaultAcadUserLinFile,
        [Description("Hatch pattern files")]
        HatchPatternFiles,
        [Description("Default hatch pattern file")]
        DefaultAcadPatFile,
        [Description("Default ISO hatch pattern file")]
        DefaultAcadPatIsoFile,
        [Description("User hatch pattern files")]
        DefaultAcadUserPatFile,
        [Description("Command alias file")]
        DefaultAcadPGPFile,
        [Description("Favorite materials library")]
        AcadMyFavmatLibFile,
        [Description("Drawing template files")]
        DrawingTmeplateFiles,
        [Description("Shape files")]
        ShapeFiles,
        [Description("Plot files")]
        PlotFiles,
        [Description("Plotter model parameter files")]
        PMPFiles,
        [Description("Plot style files")]
        PlotStyleFiles,
        [Description("Plotter configuration files")]
        PlotterConfigFiles,
    }

    /// <summary>
    /// Categories of summary report entries; the name is written as the Category attribute.
    /// </summary>
    public enum SummaryReportLogCategory
    {
        None,
        srcProduct,
        destProduct,
        time,
        thanks,
        ProfileName,
        NewConvertedFile,
        SourceFile,
        TargetFile,
        CuiFileForMenu,
        CuiFileForEnterprise,
        CuiPartialFileMerged,
        CatalogMigration,
        CatalogCountMigrated,
        Error,
    }
}
