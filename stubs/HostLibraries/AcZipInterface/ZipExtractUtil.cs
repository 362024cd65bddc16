// Stands in for the host's zip library: extraction of the files listed in a settings package.
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;

namespace Autodesk.AutoCAD.AcZipInterface
{
    /// <summary>
    /// Extracts files from a package opened with ZipInterface.initZipExtraction.
    /// </summary>
    public static class ZipExtractUtil
    {
        /// <summary>
        /// What ExtractFiles extracted and what it could not.
        /// </summary>
        public class ExtractResult
        {
            /// <summary>Where each extracted file now is, in the order asked for.</summary>
            public StringCollection ExtractedFiles { get; } = new StringCollection();

            /// <summary>The files asked for that could not be extracted.</summary>
            public StringCollection FailedExtractFiles { get; } = new StringCollection();

            /// <summary>True when a file could not be extracted.</summary>
            public bool ContainsErrors
            {
                get { return FailedExtractFiles.Count > 0; }
            }
        }

        /// <summary>
        /// The folder the last package opened for extraction extracts its files under.
        /// </summary>
        public static string ExtractDir { get; internal set; }

        /// <summary>
        /// Extracts each file (given by the path it was added from) under ExtractDir, keeping its
        /// path below that folder.
        /// </summary>
        public static ExtractResult ExtractFiles(ZipInterface zip, StringCollection files)
        {
            ExtractResult result = new ExtractResult();
            foreach (string file in files)
            {
                ZipArchiveEntry entry = zip.FindEntry(file);
                if (entry == null)
                {
                    result.FailedExtractFiles.Add(file);
                    continue;
                }
                string root = Path.GetFullPath(ExtractDir) + Path.DirectorySeparatorChar;
                string target = Path.GetFullPath(Path.Combine(root, entry.FullName.Replace('/', Path.DirectorySeparatorChar)));
                // A name climbing out of the folder with ".." is refused.
                if (!target.StartsWith(root, StringComparison.Ordinal))
                {
                    result.FailedExtractFiles.Add(file);
                    continue;
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                    result.ExtractedFiles.Add(target);
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException)
                {
                    result.FailedExtractFiles.Add(file);
                }
            }
            return result;
        }
    }
}
