using System;
using System.Windows;

namespace AdMigLib
{
    /// <summary>
    /// The migration window: the source release, the categories to migrate, help, OK and Cancel.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Called when the user asks for help.
        /// </summary>
        public Action HelpAction { get; set; }

        /// <summary>
        /// The data the window shows; set after the window has loaded.
        /// </summary>
        public MigrationDataCollection MigrationData { get; set; }

        /// <summary>
        /// The index of the chosen source release in the release list.
        /// </summary>
        public int SourceVersionIndex { get; private set; }
    }
}
