using Autodesk.AutoCAD.ValraTro;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// A structured XML log made of sections and entries.
    /// </summary>
    public interface IXmlLog : ILogger
    {
        void LogXMLStartSection(LogSection section);

        void LogXMLEndSection();

        void LogXMLElement(LogOperation operation, LogCategory category, string message);
    }

    /// <summary>
    /// A plain-text log.
    /// </summary>
    public interface ITxtLog : ILogger
    {
        void Log2File(string sLine);
    }

    /// <summary>
    /// A log that writes both an XML log and a text log.
    /// </summary>
    public interface IFileLog : IXmlLog, ITxtLog
    {
    }
}
