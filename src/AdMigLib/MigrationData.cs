using System.Collections.Generic;

namespace AdMigLib
{
    /// <summary>
    /// The migration data of the window, one item per source release, in the order of the
    /// release list.
    /// </summary>
    public class MigrationDataCollection : List<MigrationData>
    {
        /// <summary>
        /// The data of the release the user chose.
        /// </summary>
        public MigrationData CurrentMigrationData { get; set; }
    }

    /// <summary>
    /// One source release: its name and the migration categories with their check state.
    /// </summary>
    public class MigrationData
    {
        /// <summary>
        /// The name of the release shown in the release list.
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// The category names (see MigrationCategoryNameGlobalStrings) in the order they are shown.
        /// </summary>
        public List<string> CategoryNames { get; } = new List<string>();

        private readonly Dictionary<string, bool> m_checked = new Dictionary<string, bool>();

        /// <summary>
        /// Adds the category, or sets its check state when it is already there.
        /// </summary>
        public void SetCategoryChecked(string categoryName, bool isChecked)
        {
            if (!m_checked.ContainsKey(categoryName))
            {
                CategoryNames.Add(categoryName);
            }
            m_checked[categoryName] = isChecked;
        }

        /// <summary>
        /// Whether the category is present and checked.
        /// </summary>
        public bool IsCategoryChecked(string categoryName)
        {
            bool isChecked;
            return m_checked.TryGetValue(categoryName, out isChecked) && isChecked;
        }
    }

    /// <summary>
    /// The names of the migration categories, as the window shows them.
    /// </summary>
    public static class MigrationCategoryNameGlobalStrings
    {
        public const string CategoryName_UserProfiles = "User profiles";
        public const string CategoryName_CUI = "Customization files";
        public const string CategoryName_ToolPalettes = "Tool palettes";
        public const string CategoryName_ContentCatalog = "Content catalogs";
        public const string CategoryName_LineTypes = "Line types";
        public const string CategoryName_HatchPatterns = "Hatch patterns";
        public const string CategoryName_CommandAlias = "Command aliases";
        public const string CategoryName_Materials = "Materials";
        public const string CategoryName_Templates = "Drawing templates";
        public const string CategoryName_PlotFiles = "Plot files";
        public const string CategoryName_Shapes = "Shapes";
    }
}
