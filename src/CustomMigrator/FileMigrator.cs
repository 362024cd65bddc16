using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Merges a support file of the source release into the same file of the target release:
    /// the definitions of the source file that the target file lacks are appended to the target
    /// file, and the target file's own definitions stay as they are.
    /// </summary>
    public abstract class FileMigrator
    {
        /// <summary>
        /// The last error met, or null.
        /// </summary>
        public string LastErrorMessage { get; protected set; }

        /// <summary>
        /// Merges the source file into the target file; returns the names of the definitions
        /// appended to the target file.
        /// </summary>
        public virtual StringCollection MigrateFile(string sourceFile, string targetFile)
        {
            var migrated = new StringCollection();
            LastErrorMessage = null;

            if (string.IsNullOrEmpty(sourceFile) || !File.Exists(sourceFile))
            {
                LastErrorMessage = string.Format(LocalResources.GetString("ERROR_SOURCE_FILE_NOT_FOUND"),
                    string.IsNullOrEmpty(sourceFile) ? Path.GetFileName(targetFile) : sourceFile);
                return migrated;
            }
            if (string.IsNullOrEmpty(targetFile))
            {
                LastErrorMessage = string.Format(LocalResources.GetString("ERROR_NO_TARGET_FILE"), sourceFile);
                return migrated;
            }

            try
            {
                string targetText = File.Exists(targetFile) ? File.ReadAllText(targetFile) : string.Empty;
                var targetNames = new HashSet<string>(
                    ReadDefinitions(SplitLines(targetText)).Select(d => d.Key), StringComparer.OrdinalIgnoreCase);

                string newLine = targetText.Contains("\r\n") || targetText.Length == 0 ? "\r\n" : "\n";
                var appended = new StringBuilder();
                foreach (KeyValuePair<string, List<string>> definition in ReadDefinitions(File.ReadAllLines(sourceFile)))
                {
                    if (!targetNames.Add(definition.Key))
                    {
                        continue;
                    }
                    foreach (string line in definition.Value)
                    {
                        appended.Append(line).Append(newLine);
                    }
                    migrated.Add(definition.Key);
                }

                if (appended.Length > 0)
                {
                    string targetDir = Path.GetDirectoryName(targetFile);
                    if (!string.IsNullOrEmpty(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }
                    if (targetText.Length > 0 && !targetText.EndsWith("\n", StringComparison.Ordinal))
                    {
                        appended.Insert(0, newLine);
                    }
                    File.AppendAllText(targetFile, appended.ToString());
                }
            }
            catch (Exception e)
            {
                LastErrorMessage = string.Format(LocalResources.GetString("ERROR_FILE_MERGE"), sourceFile, targetFile, e.Message);
                migrated.Clear();
            }

            return migrated;
        }

        /// <summary>
        /// The definitions of a file in file order: the name of each and its lines.
        /// </summary>
        protected abstract IEnumerable<KeyValuePair<string, List<string>>> ReadDefinitions(IEnumerable<string> lines);

        /// <summary>
        /// Definitions that start with a "*NAME,description" line and go on until the next such
        /// line; comment (";") and blank lines between definitions belong to none.
        /// </summary>
        protected static IEnumerable<KeyValuePair<string, List<string>>> ReadStarDefinitions(IEnumerable<string> lines)
        {
            string name = null;
            List<string> body = null;
            foreach (string line in lines)
            {
                string trimmed = line.Trim();
                if (trimmed.StartsWith("*", StringComparison.Ordinal))
                {
                    if (name != null)
                    {
                        yield return new KeyValuePair<string, List<string>>(name, body);
                    }
                    int comma = trimmed.IndexOf(',');
                    name = (comma < 0 ? trimmed.Substring(1) : trimmed.Substring(1, comma - 1)).Trim();
                    body = new List<string> { line };
                }
                else if (name != null && trimmed.Length > 0 && !trimmed.StartsWith(";", StringComparison.Ordinal))
                {
                    body.Add(line);
                }
            }
            if (name != null)
            {
                yield return new KeyValuePair<string, List<string>>(name, body);
            }
        }

        private static string[] SplitLines(string text)
        {
            return text.Replace("\r\n", "\n").Split('\n');
        }

        /// <summary>
        /// Copies the files of the pattern from one folder to another; an existing target file
        /// is replaced only with <paramref name="overwrite"/>. Returns the files copied.
        /// </summary>
        public static StringCollection CopyFilesToNewDir(string sourceDir, string targetDir, string pattern, bool overwrite)
        {
            var copied = new StringCollection();
            if (string.IsNullOrEmpty(sourceDir) || string.IsNullOrEmpty(targetDir) || !Directory.Exists(sourceDir))
            {
                return copied;
            }
            if (MigUtil.SamePath(sourceDir, targetDir))
            {
                return copied;
            }

            Directory.CreateDirectory(targetDir);
            foreach (string sourceFile in Directory.GetFiles(sourceDir, pattern))
            {
                string targetFile = Path.Combine(targetDir, Path.GetFileName(sourceFile));
                if (File.Exists(targetFile) && !overwrite)
                {
                    continue;
                }
                File.Copy(sourceFile, targetFile, true);
                copied.Add(targetFile);
            }
            return copied;
        }
    }

    /// <summary>
    /// Migrates line type (.lin) files; a line type is a "*NAME,description" line and its
    /// pattern lines.
    /// </summary>
    public class LINFileMigrator : FileMigrator
    {
        protected override IEnumerable<KeyValuePair<string, List<string>>> ReadDefinitions(IEnumerable<string> lines)
        {
            return ReadStarDefinitions(lines);
        }
    }

    /// <summary>
    /// Migrates hatch pattern (.pat) files; a pattern is a "*NAME,description" line and its
    /// line family lines.
    /// </summary>
    public class PATFileMigrator : FileMigrator
    {
        protected override IEnumerable<KeyValuePair<string, List<string>>> ReadDefinitions(IEnumerable<string> lines)
        {
            return ReadStarDefinitions(lines);
        }
    }

    /// <summary>
    /// Migrates command alias (.pgp) files; each "alias,*command" or external command line is a
    /// definition named by the text before its first comma.
    /// </summary>
    public class PGPFileMigrator : FileMigrator
    {
        protected override IEnumerable<KeyValuePair<string, List<string>>> ReadDefinitions(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                string trimmed = line.Trim();
                int comma = trimmed.IndexOf(',');
                if (trimmed.Length == 0 || trimmed.StartsWith(";", StringComparison.Ordinal) || comma <= 0)
                {
                    continue;
                }
                yield return new KeyValuePair<string, List<string>>(trimmed.Substring(0, comma).Trim(), new List<string> { line });
            }
        }
    }
}
