using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Migrates the profiles of one release to another, led by the migration mapping file.
    /// </summary>
    public class ProfileMigrator
    {
        public ProfileMigrator(string mappingFile)
        {
            throw new NotImplementedException();
        }

        public ProductInfo SrcProdInfo { get; private set; }

        public ProductInfo DestProdInfo { get; private set; }

        /// <summary>
        /// The destination profile of the mapping file.
        /// </summary>
        public DestProfile DestProfile { get; private set; }

        public bool IncludeNetworkedFiles { get; set; }

        public bool WillMigrateTemplateFiles { get; set; }

        public bool WillMigratePlotFiles { get; set; }

        public bool WillMigrateShapeFiles { get; set; }

        public bool Migrate(ProductInfo source, ProductInfo destination, string productRegKey, IFileLog logger)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The destination path of a source file path.
        /// </summary>
        public string TranslateFilePath(string sourcePath)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The destination profile of the migration mapping file.
    /// </summary>
    public class DestProfile
    {
        public ToolPaletteIDs ToolPaletteIDs;
        public TransRule[] TransRule;
    }

    /// <summary>
    /// The ids of the shipped tool palettes.
    /// </summary>
    public class ToolPaletteIDs
    {
        public ToolPaletteID[] Item;
    }

    public class ToolPaletteID
    {
        /// <summary>The palette id in upper case.</summary>
        public string ID;
    }

    /// <summary>
    /// How a profile value is carried; DefaultLocation is its default path.
    /// </summary>
    public class TransRule
    {
        public string SrcRegKey;
        public string DefaultLocation;
    }
}
