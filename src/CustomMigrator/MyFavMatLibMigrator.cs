using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Carries the user's favorite materials library to the target release.
    /// </summary>
    public class MyFavMatLibMigrator
    {
        public MyFavMatLibMigrator(string srcRegRootKey, string destRegRootKey, IFileLog logger)
        {
            throw new NotImplementedException();
        }

        public MatLibMigrationResult Migrate()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The library files a materials library migration read and wrote.
    /// </summary>
    public class MatLibMigrationResult
    {
        public MatLibMigrationResult(string sourceLib, string targetLib)
        {
            SourceLib = sourceLib;
            TargetLib = targetLib;
        }

        public string SourceLib { get; private set; }

        public string TargetLib { get; private set; }
    }
}
