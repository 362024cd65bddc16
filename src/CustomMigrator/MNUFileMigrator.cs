using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Converts a legacy menu (.mnu/.mns) file of the source release into a customization file.
    /// </summary>
    public class MNUFileMigrator
    {
        /// <summary>
        /// The log every menu file migrator writes to.
        /// </summary>
        public static IFileLog _logger;

        public MNUFileMigrator(string menuFile, IFileLog logger)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The menu file found for the given name, or null.
        /// </summary>
        public string OriginalSource { get; private set; }

        /// <summary>
        /// The customization file written by ConvertToCUIx.
        /// </summary>
        public string TargetCUIPath { get; private set; }

        /// <summary>
        /// True when the converted file is loaded by the main customization file.
        /// </summary>
        public bool LoadTarget { get; private set; }

        /// <param name="isMainMenu">True for the main menu, false for a partial one.</param>
        public void ConvertToCUIx(ProfileMigrator profileMigrator, string productRegKey, bool isMainMenu)
        {
            throw new NotImplementedException();
        }
    }
}
