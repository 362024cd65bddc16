namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Logging contract.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Returns whether XML logging could be started.
        /// </summary>
        bool LogXMLInitialize();

        void LogXMLFinalize();
    }
}
