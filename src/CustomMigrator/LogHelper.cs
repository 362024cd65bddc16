using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Writes formatted entries and sections to an XML log.
    /// </summary>
    public class LogHelper
    {
        public LogHelper(IXmlLog logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// The log the entries go to.
        /// </summary>
        public IXmlLog Logger { get; private set; }

        public void LogStartSection(LogSection section)
        {
            Logger.LogXMLStartSection(section);
        }

        public void LogEndSection()
        {
            Logger.LogXMLEndSection();
        }

        /// <summary>
        /// Logs a detail of the work done.
        /// </summary>
        public void LogMessage(string format, params object[] args)
        {
            Logger.LogXMLElement(LogOperation.Info, LogCategory.Information, string.Format(format, args));
        }

        /// <summary>
        /// Logs a line of the summary the user reads.
        /// </summary>
        public void LogGeneralInfo(string format, params object[] args)
        {
            Logger.LogXMLElement(LogOperation.Summary, LogCategory.Information, string.Format(format, args));
        }

        public void LogError(string format, params object[] args)
        {
            Logger.LogXMLElement(LogOperation.Error, LogCategory.Error, string.Format(format, args));
        }

        /// <summary>
        /// Logs which feature of the tool was run.
        /// </summary>
        public void LogUsage(string featureName)
        {
            Logger.LogXMLElement(LogOperation.Info, LogCategory.Information, "Feature: " + featureName);
        }
    }

    /// <summary>
    /// Log helper of the customization (CUI) migrators.
    /// </summary>
    public class CUIMigrationLogHelper : LogHelper
    {
        public CUIMigrationLogHelper(IFileLog logger) : base(logger)
        {
        }
    }

    /// <summary>
    /// Log helper of the tool palette catalog migrators. Exceptions go to the text log.
    /// </summary>
    public class CatalogMigrationLogHelper : LogHelper
    {
        private IFileLog m_fileLog;

        public CatalogMigrationLogHelper(IFileLog logger) : base(logger)
        {
            m_fileLog = logger;
        }

        /// <summary>
        /// Writes the formatted text to the text log.
        /// </summary>
        public void LogException(string format, params object[] args)
        {
            m_fileLog.Log2File(string.Format(format, args));
        }
    }
}
