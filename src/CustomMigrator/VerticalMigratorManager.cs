using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Loads the migrator of a vertical product and calls its entry points by name.
    /// </summary>
    public class VerticalMigratorManager
    {
        /// <summary>
        /// The manager of this program's product.
        /// </summary>
        public static VerticalMigratorManager GetManager()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True when the product has a vertical migrator.
        /// </summary>
        public bool IsVerticalMigration
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Calls the named entry point; the callee may write back into args.
        /// </summary>
        public void CallVerticalMigration(string methodName, object[] args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Calls the named entry point and returns whether the call succeeded.
        /// </summary>
        public bool CallVerticalMigration(string methodName, object[] args, out object result)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The vertical's own profile storage migrator, or null.
        /// </summary>
        public ProfileStorageMigrator GetProfileStorageMigrator(IFileLog logger, string srcRegRootKey, string destRegRootKey, string profileName)
        {
            throw new NotImplementedException();
        }
    }
}
