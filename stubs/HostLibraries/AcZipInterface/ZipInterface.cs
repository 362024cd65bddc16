// Stands in for the host's zip library that packs exported settings into one file and unpacks
// them on import. Files are kept under their full path (separators as '/', without the drive
// colon or leading separators); the migration data file sits at the top of the package.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Autodesk.AutoCAD.AcZipInterface
{
    /// <summary>
    /// Writes one package or reads one package at a time.
    /// </summary>
    public class ZipInterface
    {
        /// <summary>
        /// The file describing a package; a zip without it is not a settings package.
        /// </summary>
        private const string DataFileName = "MigrationDataFile.xml";

        /// <summary>
        /// Sub-folder of the extraction folder that the listed files are extracted under.
        /// </summary>
        private const string FilesFolderName = "ZipExtract";

        private ZipArchive m_writeArchive;
        private HashSet<string> m_writtenEntries;
        private ZipArchive m_readArchive;

        /// <summary>
        /// Creates (or overwrites) the package file and keeps it open for addFileToZip.
        /// </summary>
        public void createZipFile(string zipFile)
        {
            closeZipFile();
            m_writeArchive = new ZipArchive(new FileStream(zipFile, FileMode.Create), ZipArchiveMode.Create);
            m_writtenEntries = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds the file to the open package. Returns 0 when the file is in the package (also when
        /// it was added before), -1 when no package is open or the file cannot be read.
        /// </summary>
        public int addFileToZip(string file)
        {
            if (m_writeArchive == null)
            {
                return -1;
            }
            string entryName = EntryName(file);
            if (m_writtenEntries.Contains(entryName))
            {
                return 0;
            }
            try
            {
                m_writeArchive.CreateEntryFromFile(file, entryName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return -1;
            }
            m_writtenEntries.Add(entryName);
            return 0;
        }

        /// <summary>
        /// Finishes and closes the package being written.
        /// </summary>
        public void closeZipFile()
        {
            if (m_writeArchive != null)
            {
                m_writeArchive.Dispose();
                m_writeArchive = null;
                m_writtenEntries = null;
            }
        }

        /// <summary>
        /// Opens the package for extraction, extracts its migration data file into extractDir and
        /// sets ZipExtractUtil.ExtractDir. Returns 0 on success, -2 when the zip holds no migration
        /// data file, -1 when it cannot be read.
        /// </summary>
        public int initZipExtraction(string zipFile, string extractDir)
        {
            closeUnzip();
            try
            {
                m_readArchive = ZipFile.OpenRead(zipFile);
                ZipArchiveEntry dataEntry = m_readArchive.GetEntry(DataFileName);
                if (dataEntry == null)
                {
                    closeUnzip();
                    return -2;
                }
                Directory.CreateDirectory(extractDir);
                dataEntry.ExtractToFile(Path.Combine(extractDir, DataFileName), true);
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                closeUnzip();
                return -1;
            }
            ZipExtractUtil.ExtractDir = Path.Combine(extractDir, FilesFolderName);
            return 0;
        }

        /// <summary>
        /// Closes the package opened by initZipExtraction.
        /// </summary>
        public void closeUnzip()
        {
            if (m_readArchive != null)
            {
                m_readArchive.Dispose();
                m_readArchive = null;
            }
        }

        /// <summary>
        /// The entry the file was added under, or null when no package is open for extraction or
        /// the package does not hold it.
        /// </summary>
        internal ZipArchiveEntry FindEntry(string file)
        {
            return m_readArchive?.GetEntry(EntryName(file));
        }

        /// <summary>
        /// The name a file is kept under in a package.
        /// </summary>
        internal static string EntryName(string file)
        {
            string name = file.Replace('\\', '/');
            if (string.Equals(Path.GetFileName(name), DataFileName, StringComparison.OrdinalIgnoreCase))
            {
                return DataFileName;
            }
            return name.Replace(":", string.Empty).TrimStart('/');
        }
    }
}
