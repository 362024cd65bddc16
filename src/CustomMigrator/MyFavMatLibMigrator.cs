using System.IO;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Carries the user's favorite materials library to the target release.
    /// </summary>
    public class MyFavMatLibMigrator
    {
        /// <summary>
        /// Where a release keeps the favorite materials library, below its roaming root folder.
        /// </summary>
        public const string LibraryPath = "Support\\Materials\\MyFavMatLib.adsklib";

        private readonly string m_srcRegRootKey;
        private readonly string m_destRegRootKey;
        private readonly IFileLog m_logger;

        public MyFavMatLibMigrator(string srcRegRootKey, string destRegRootKey, IFileLog logger)
        {
            m_srcRegRootKey = srcRegRootKey;
            m_destRegRootKey = destRegRootKey;
            m_logger = logger;
        }

        /// <summary>
        /// Copies the source release's library over the target release's one; throws when the
        /// source release has no library.
        /// </summary>
        public MatLibMigrationResult Migrate()
        {
            string sourceLib = m_srcRegRootKey.GetRoamableRootFolder() + LibraryPath;
            string targetLib = m_destRegRootKey.GetRoamableRootFolder() + LibraryPath;
            if (!File.Exists(sourceLib))
            {
                throw new FileNotFoundException(sourceLib, sourceLib);
            }

            CachedFileCopier.Copy(sourceLib, targetLib, true);
            if (m_logger != null)
            {
                m_logger.Log2File(string.Format(LocalResources.GetString("COPY_SUMMARY"), sourceLib, targetLib));
            }
            return new MatLibMigrationResult(sourceLib, targetLib);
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
