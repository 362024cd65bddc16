using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Migrates the user's own settings files between two releases.
    /// </summary>
    public class MySettingsMigrator
    {
        public bool IncludeNetworkedFiles { get; set; }

        public void Migrate(ProductInfo source, ProductInfo destination, string productRegKey, IFileLog logger)
        {
            throw new NotImplementedException();
        }
    }
}
