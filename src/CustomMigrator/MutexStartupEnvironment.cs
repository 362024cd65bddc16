using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// The product environment a feature runs in: the product's registry key, folders and
    /// identity, and whether the product runs.
    /// </summary>
    public class MutexStartupEnvironment
    {
        /// <summary>
        /// Name of the folder under the roaming root the logs and migration data go to.
        /// </summary>
        public const string MigrationFolderName = "Migration";

        /// <summary>
        /// Name of the folder under the roaming root that holds the synchronized customization.
        /// </summary>
        public const string CustomizationSyncFolderName = "Customization Sync";

        private bool m_loaded;
        private string m_productRegRootKey;
        private string m_productName = string.Empty;
        private ProductInfo m_thisProduct;
        private string m_roamingRootFolder;
        private string m_migrationFolder;
        private string m_customizationSyncFolder;

        /// <summary>
        /// Reads the product identity: the product's registry root key when the product is
        /// installed. A missing product is no error here; the features check for it.
        /// </summary>
        public void LoadAndValidate()
        {
            m_productRegRootKey = MigUtil.GetVerifiedRootKeyFromIni();
            m_productName = MigUtil.GetProductName(m_productRegRootKey);
            m_loaded = true;
        }

        /// <summary>
        /// Fills the product facts and folders and creates the migration folder. It may run again;
        /// the product facts are then kept and the folders read anew.
        /// </summary>
        public virtual void BuildEnvironment()
        {
            if (!m_loaded)
            {
                LoadAndValidate();
            }

            if (m_thisProduct == null)
            {
                m_thisProduct = Migrator.CreateProductInfo(m_productRegRootKey);
                m_thisProduct.AddFolderVariables(m_productRegRootKey, Environment.GetEnvironmentVariable("USERPROFILE"), true);
            }

            m_roamingRootFolder = MigUtil.GetRoamableRootFolder(m_productRegRootKey);
            if (m_roamingRootFolder != null)
            {
                m_migrationFolder = Path.Combine(m_roamingRootFolder, MigrationFolderName);
                Directory.CreateDirectory(m_migrationFolder);
                m_customizationSyncFolder = Path.Combine(m_roamingRootFolder, CustomizationSyncFolderName);
            }
            else
            {
                // Without the product nothing runs; the logs are only named, in the temp folder.
                m_migrationFolder = Path.Combine(MigUtil.GetTempFolder(), MigrationFolderName);
                m_customizationSyncFolder = null;
            }
        }

        /// <summary>
        /// Starts the product when its install folder holds the host program; else does nothing.
        /// </summary>
        public void LaunchProduct()
        {
            string program = HostProgramPath;
            if (program != null && File.Exists(program))
            {
                Process.Start(program);
            }
        }

        /// <summary>
        /// The product's registry root key (the identity's key, verified on the machine); null
        /// when the product is not installed.
        /// </summary>
        public string ProductRegRootKey
        {
            get { return m_productRegRootKey; }
        }

        /// <summary>
        /// Whether the product's key exists under the current user, i.e. the product has been run.
        /// </summary>
        public bool ProductRegRootKeyExists
        {
            get
            {
                if (string.IsNullOrEmpty(m_productRegRootKey))
                {
                    return false;
                }
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_productRegRootKey.StripWOWFromCURegKey()))
                {
                    return key != null;
                }
            }
        }

        /// <summary>
        /// The display name of the product; empty when it is not installed.
        /// </summary>
        public string ProductName
        {
            get { return m_productName; }
        }

        /// <summary>
        /// Whether a process of the host program of the product's install folder runs.
        /// </summary>
        public bool ProductIsRunning
        {
            get
            {
                string program = HostProgramPath;
                if (program == null)
                {
                    return false;
                }
                foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(program)))
                {
                    using (process)
                    {
                        try
                        {
                            if (string.Equals(Path.GetFullPath(process.MainModule.FileName), Path.GetFullPath(program), StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                        catch (Exception)
                        {
                            // A process whose program cannot be read is not ours to judge.
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// This release, filled as an installed release is, with the variables of its folders.
        /// </summary>
        public ProductInfo ThisProduct
        {
            get { return m_thisProduct; }
        }

        /// <summary>
        /// The folder the logs and migration data are written to (under the roaming root).
        /// </summary>
        public string MigrationFolder
        {
            get { return m_migrationFolder; }
        }

        /// <summary>
        /// The product's roaming user folder, with a trailing separator; null when unknown.
        /// </summary>
        public string RoamingRootFolder
        {
            get { return m_roamingRootFolder; }
        }

        /// <summary>
        /// The folder of the synchronized customization under the roaming root; null when unknown.
        /// </summary>
        public string CustomizationSyncFolder
        {
            get { return m_customizationSyncFolder; }
        }

        /// <summary>
        /// The host program of the product's install folder, or null when that is unknown.
        /// </summary>
        private string HostProgramPath
        {
            get
            {
                string installDir = MigUtil.GetAppInstallDir(m_productRegRootKey);
                if (installDir == null)
                {
                    return null;
                }
                bool isLT = m_thisProduct != null && m_thisProduct.isLT;
                return installDir + (isLT ? "acadlt.exe" : "acad.exe");
            }
        }
    }
}
