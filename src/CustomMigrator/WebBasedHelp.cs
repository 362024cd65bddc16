using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Shows the help pages of the program.
    /// </summary>
    public class WebBasedHelp
    {
        public static void InitializeHelp()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Opens the help page with the topic query.
        /// </summary>
        public static void ShowHelp(string helpFilePath, string topicQuery)
        {
            throw new NotImplementedException();
        }

        public static void ShutDownHelp()
        {
            throw new NotImplementedException();
        }
    }
}
