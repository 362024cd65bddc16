using System.IO;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Copies single files for the migration steps, creating the target folder when missing.
    /// </summary>
    public static class CachedFileCopier
    {
        /// <summary>
        /// Copies a file; errors are thrown to the caller.
        /// </summary>
        public static void Copy(string source, string target, bool overwrite)
        {
            string targetDir = Path.GetDirectoryName(target);
            if (!string.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }
            File.Copy(source, target, overwrite);
        }

        /// <summary>
        /// Copies a file; with ignoreErrors a failed copy only returns false. Returns whether
        /// the file was copied.
        /// </summary>
        public static bool Copy(string source, string target, bool overwrite, bool ignoreErrors)
        {
            try
            {
                Copy(source, target, overwrite);
                return true;
            }
            catch (System.Exception)
            {
                if (!ignoreErrors)
                {
                    throw;
                }
                return false;
            }
        }
    }
}
