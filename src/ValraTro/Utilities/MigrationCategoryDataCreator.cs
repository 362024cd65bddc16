using System.Collections;
using AdMigLib;
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro.Utilities
{
    /// <summary>
    /// Builds the data the migration window shows: the source releases and the categories
    /// with their initial check state.
    /// </summary>
    public class MigrationCategoryDataCreator
    {
        private readonly ReleaseToReleaseMigrator m_migrator;
        private readonly MainWindow m_window;

        public MigrationCategoryDataCreator(ReleaseToReleaseMigrator migrator, MainWindow window)
        {
            m_migrator = migrator;
            m_window = window;
        }

        /// <summary>
        /// The window data, one item per older release in the order of getInstalledVersions(false)
        /// (the window's SourceVersionIndex points into that list), or null when there is no
        /// release to migrate from. Also gives the window its title.
        /// </summary>
        public MigrationDataCollection CreateMigrationData()
        {
            ArrayList versions = m_migrator.getInstalledVersions(false);
            if (versions == null || versions.Count == 0)
            {
                return null;
            }

            m_window.Title = LocalResources.GetString("UI_TITLE");
            MigrationDataCollection collection = new MigrationDataCollection();
            foreach (ProductInfo version in versions)
            {
                collection.Add(CreateData(version));
            }
            collection.CurrentMigrationData = collection[0];
            return collection;
        }

        /// <summary>
        /// The categories of one source release, checked as the migrator's flags are. A category
        /// the migration would drop for this source (see updateMigrationCheck) is not offered.
        /// </summary>
        private MigrationData CreateData(ProductInfo version)
        {
            ReleaseToReleaseMigrator m = m_migrator;
            bool vertical = m.VertManager.IsVerticalMigration;
            MigrationData data = new MigrationData { SourceName = version.ToString() };

            data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_UserProfiles, m.UserProfilesCheck);
            if (version.m_dVersion >= m.Migrator.MinCUIVersion)
            {
                data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_CUI, m.CUIFilesCheck);
            }
            if (!vertical || m.VertManager.SupportToolPaletteMigration())
            {
                data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_ToolPalettes, m.ToolPaletteFilesCheck);
            }
            if (vertical && m.VertManager.SupportContentCatalogMigration())
            {
                data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_ContentCatalog, m.ContentCatalogFilesCheck);
            }
            data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_LineTypes, m.AcadLineFilesCheck || m.UserLineFilesCheck);
            data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_HatchPatterns, m.AcadHatchFilesCheck || m.UserHatchFilesCheck);
            data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_CommandAlias, m.AcadPgpFilesCheck);
            if (!version.isLT && !version.IsBeforeHammer())
            {
                data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_Materials, m.AcadMyMatLibCheck);
            }
            data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_Templates, m.TemplatesCheck);
            data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_PlotFiles, m.PlotFilesCheck);
            data.SetCategoryChecked(MigrationCategoryNameGlobalStrings.CategoryName_Shapes, m.ShapeFilesCheck);
            return data;
        }
    }
}
