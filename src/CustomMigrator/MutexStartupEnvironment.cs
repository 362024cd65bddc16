using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// The product environment a feature runs in: the product's registry key, folders and
    /// identity, and whether the product runs.
    /// </summary>
    public class MutexStartupEnvironment
    {
        /// <summary>
        /// Reads the product identity and checks that the environment can be built.
        /// </summary>
        public void LoadAndValidate()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Fills the product facts and folders.
        /// </summary>
        public virtual void BuildEnvironment()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts the product.
        /// </summary>
        public void LaunchProduct()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The product's registry root key under the current user.
        /// </summary>
        public string ProductRegRootKey
        {
            get { throw new NotImplementedException(); }
        }

        public bool ProductRegRootKeyExists
        {
            get { throw new NotImplementedException(); }
        }

        public string ProductName
        {
            get { throw new NotImplementedException(); }
        }

        public bool ProductIsRunning
        {
            get { throw new NotImplementedException(); }
        }

        public ProductInfo ThisProduct
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The folder the logs and migration data are written to.
        /// </summary>
        public string MigrationFolder
        {
            get { throw new NotImplementedException(); }
        }

        public string RoamingRootFolder
        {
            get { throw new NotImplementedException(); }
        }

        public string CustomizationSyncFolder
        {
            get { throw new NotImplementedException(); }
        }
    }
}
