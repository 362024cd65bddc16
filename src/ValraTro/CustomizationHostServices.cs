using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// The services this program provides to the customization library while it migrates.
    /// </summary>
    public class CustomizationHostServices : CustomizationHostServicesBase
    {
        public CustomizationHostServices(MigrationStartupEnvironment startupEnv)
        {
            StartupEnv = startupEnv;
        }

        /// <summary>
        /// The environment of the migration the services belong to.
        /// </summary>
        public MigrationStartupEnvironment StartupEnv { get; private set; }
    }
}
