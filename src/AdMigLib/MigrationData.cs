using System.Collections.Generic;

namespace AdMigLib
{
    /// <summary>
    /// The migration data of the window, one item per source release.
    /// </summary>
    public class MigrationDataCollection : List<MigrationData>
    {
        /// <summary>
        /// The data of the release the user chose.
        /// </summary>
        public MigrationData CurruentMigrationData { get; set; }
    }

    /// <summary>
    /// The migration categories of one source release and whether each is checked.
    /// </summary>
    public class MigrationData
    {
        /// <summary>
        /// Check state per category name (see MigrationCategoryNameGlobalStrings).
        /// </summary>
        public Dictionary<string, bool> Categories { get; } = new Dictionary<string, bool>();

        /// <summary>
        /// Whether the category is present and checked.
        /// </summary>
        public bool IsCategoryChecked(string categoryName)
        {
            bool isChecked;
            return Categories.TryGetValue(categoryName, out isChecked) && isChecked;
        }
    }

    /// <summary>
    /// The names of the migration categories.
    /// </summary>
    public static class MigrationCategoryNameGlobalStrings
    {
        public const string CategoryName_UserProfiles = "UserProfiles";
        public const string CategoryName_CUI = "CUI";
        public const string CategoryName_ToolPalettes = "ToolPalettes";
        public const string CategoryName_ContentCatalog = "ContentCatalog";
        public const string CategoryName_LineTypes = "LineTypes";
        public const string CategoryName_HatchPatterns = "HatchPatterns";
        public const string CategoryName_CommandAlias = "CommandAlias";
        public const string CategoryName_Materials = "Materials";
        public const string CategoryName_Templates = "Templates";
        public const string CategoryName_PlotFiles = "PlotFiles";
        public const string CategoryName_Shapes = "Shapes";
    }
}
