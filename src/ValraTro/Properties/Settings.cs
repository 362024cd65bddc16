using System.Configuration;

namespace Autodesk.AutoCAD.ValraTro.Properties
{
    /// <summary>
    /// The user settings of the program, kept between runs.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The folder the export dialog opened last.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ExportInitialDirectory
        {
            get { return (string)this["ExportInitialDirectory"]; }
            set { this["ExportInitialDirectory"] = value; }
        }

        /// <summary>
        /// The folder the import dialog opened last.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ImportInitialDirectory
        {
            get { return (string)this["ImportInitialDirectory"]; }
            set { this["ImportInitialDirectory"] = value; }
        }
    }
}
