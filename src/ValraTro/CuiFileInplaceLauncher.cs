/*
 * Launches an in-place CUIX merge as a feature. The constructor builds and validates a
 * MigrationStartupEnvironment, loads the installed application list when the product's registry
 * root key exists, and stores the environment in the base class. Before launching,
 * CheckPrerequisite shows a notice and stops when that key is missing. LaunchImp then creates a
 * CUIFileInplaceMigrator with or without a target override and runs Merge.
 */
using System.Text;
using System.Windows.Forms;
using System.Windows;

namespace Autodesk.AutoCAD.ValraTro
{
    public class CuiFileInplaceLauncher : FeatureLauncher
    {
        CUIFileInplaceMigrator m_migrator;

        /// <summary>
        /// A null target makes LaunchImp use the migrator that discovers its targets.
        /// </summary>
        public CuiFileInplaceLauncher(string sourceCuix) : this(sourceCuix, null) { }

        private string m_sourceCuix = "";
        private string m_targetCuix = "";

        public CuiFileInplaceLauncher(string sourceCuix, string targetCuix)
        {
            // LoadAndValidate and BuildEnvironment run before ProductRegRootKeyExists is read.
            MigrationStartupEnvironment startupEnv = new MigrationStartupEnvironment();
            startupEnv.LoadAndValidate();
            startupEnv.BuildEnvironment();

            if (startupEnv.ProductRegRootKeyExists)
            {
                startupEnv.Migrator.GetInstalledAppList(startupEnv.ProductRegRootKey);
            }

            // LaunchImp reads this back through an "as" cast to MigrationStartupEnvironment.
            StartupEnv = startupEnv;

            m_sourceCuix = sourceCuix;
            m_targetCuix = targetCuix;
        }

        override protected LaunchResult LaunchImp()
        {
            if (string.IsNullOrEmpty(m_targetCuix))
            {
                m_migrator = new CUIFileInplaceMigrator(m_sourceCuix, StartupEnv as MigrationStartupEnvironment);
            }
            else
            {
                m_migrator = new CUIFileInplaceMigrator(m_sourceCuix, m_targetCuix, StartupEnv as MigrationStartupEnvironment);
            }

            // Merge's boolean result is not checked; LaunchImp returns Succeeded whatever it is.
            m_migrator.Merge();

            return LaunchResult.Succeeded;
        }

        override protected bool CheckPrerequisite()
        {
            if (!EnsureProductRegistryRootKeyExists()) { return false; }

            return true;
        }

        /// <summary>
        /// When the key is missing, the user sees the localized notice formatted with the product
        /// name, and the launch stops.
        /// </summary>
        bool EnsureProductRegistryRootKeyExists()
        {
            if (!StartupEnv.ProductRegRootKeyExists)
            {
                System.Windows.Forms.MessageBox.Show(
                    string.Format(LocalResources.GetString("NOTICE_PRODUCT_MUST_BE_RUN"), StartupEnv.ProductName), 
                    LocalResources.GetString("UI_TITLE"));

                return false;
            }

            return true;
        }
    }
}
