using System;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Merges a support file of the source release into the same file of the target release.
    /// </summary>
    public abstract class FileMigrator
    {
        /// <summary>
        /// The last error met, or null.
        /// </summary>
        public string LastErrorMessage { get; protected set; }

        /// <summary>
        /// Merges the source file into the target file; returns what was migrated.
        /// </summary>
        public abstract StringCollection MigrateFile(string sourceFile, string targetFile);

        /// <summary>
        /// Copies the files of the pattern from one folder to another; returns the files copied.
        /// </summary>
        public static StringCollection CopyFilesToNewDir(string sourceDir, string targetDir, string pattern, bool overwrite)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Migrates line type (.lin) files.
    /// </summary>
    public class LINFileMigrator : FileMigrator
    {
        public override StringCollection MigrateFile(string sourceFile, string targetFile)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Migrates hatch pattern (.pat) files.
    /// </summary>
    public class PATFileMigrator : FileMigrator
    {
        public override StringCollection MigrateFile(string sourceFile, string targetFile)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Migrates command alias (.pgp) files.
    /// </summary>
    public class PGPFileMigrator : FileMigrator
    {
        public override StringCollection MigrateFile(string sourceFile, string targetFile)
        {
            throw new NotImplementedException();
        }
    }
}
