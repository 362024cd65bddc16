using System;
using System.Diagnostics;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Shows the help pages of the program in the user's browser.
    /// </summary>
    public class WebBasedHelp
    {
        private static bool m_initialized;

        /// <summary>
        /// Makes help available for this run.
        /// </summary>
        public static void InitializeHelp()
        {
            m_initialized = true;
        }

        /// <summary>
        /// Opens the help page with the topic query (e.g. "?contextId=..."), as a file URL when
        /// the page is a local file.
        /// </summary>
        public static void ShowHelp(string helpFilePath, string topicQuery)
        {
            if (!m_initialized || string.IsNullOrEmpty(helpFilePath))
            {
                return;
            }
            Uri page;
            if (!Uri.TryCreate(helpFilePath, UriKind.Absolute, out page))
            {
                return;
            }
            Process.Start(page.AbsoluteUri + (topicQuery ?? string.Empty));
        }

        /// <summary>
        /// Ends help for this run; later requests open nothing.
        /// </summary>
        public static void ShutDownHelp()
        {
            m_initialized = false;
        }
    }
}
