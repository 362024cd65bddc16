using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Loads the migrator of a vertical product and calls its entry points by name. A product is
    /// vertical when its machine key names the migrator's assembly (VerticalMigratorAssembly, a
    /// full path) and type (VerticalMigratorType); the type is made with its parameterless
    /// constructor.
    /// </summary>
    public class VerticalMigratorManager
    {
        private static VerticalMigratorManager m_manager;

        private readonly object m_migrator;

        private VerticalMigratorManager(object migrator)
        {
            m_migrator = migrator;
        }

        /// <summary>
        /// The manager of this program's product (the product named by the identity file).
        /// </summary>
        public static VerticalMigratorManager GetManager()
        {
            if (m_manager == null)
            {
                m_manager = new VerticalMigratorManager(LoadMigrator(MigUtil.GetVerifiedRootKeyFromIni()));
            }
            return m_manager;
        }

        /// <summary>
        /// True when the product has a vertical migrator.
        /// </summary>
        public bool IsVerticalMigration
        {
            get { return m_migrator != null; }
        }

        /// <summary>
        /// Calls the named entry point; the callee may write back into args. An exception the
        /// entry point throws reaches the caller; nothing happens when the product is not
        /// vertical or has no such method.
        /// </summary>
        public void CallVerticalMigration(string methodName, object[] args)
        {
            MethodInfo method = FindMethod(methodName, args);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(m_migrator, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        /// <summary>
        /// Calls the public instance method of that name taking as many arguments as given (args
        /// the callee changes, e.g. by ref, are written back). False, with a null result, when the
        /// product is not vertical, has no such method or the call throws.
        /// </summary>
        public bool CallVerticalMigration(string methodName, object[] args, out object result)
        {
            result = null;
            MethodInfo method = FindMethod(methodName, args);
            if (method == null)
            {
                return false;
            }
            try
            {
                result = method.Invoke(m_migrator, args);
                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// The public instance method of that name taking as many arguments as given, or null
        /// (also when the product is not vertical).
        /// </summary>
        private MethodInfo FindMethod(string methodName, object[] args)
        {
            if (m_migrator == null)
            {
                return null;
            }
            int count = args == null ? 0 : args.Length;
            foreach (MethodInfo method in m_migrator.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name == methodName && method.GetParameters().Length == count)
                {
                    return method;
                }
            }
            return null;
        }

        /// <summary>
        /// The vertical's own profile storage migrator, or null.
        /// </summary>
        public ProfileStorageMigrator GetProfileStorageMigrator(IFileLog logger, string srcRegRootKey, string destRegRootKey, string profileName)
        {
            object migrator;
            object[] args = { logger, srcRegRootKey, destRegRootKey, profileName };
            CallVerticalMigration("GetProfileStorageMigrator", args, out migrator);
            return migrator as ProfileStorageMigrator;
        }

        /// <summary>
        /// The vertical migrator the product's machine key names, or null.
        /// </summary>
        private static object LoadMigrator(string productRegKey)
        {
            if (string.IsNullOrEmpty(productRegKey))
            {
                return null;
            }
            string assemblyPath;
            string typeName;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(productRegKey))
            {
                assemblyPath = MigUtil.GetSafeRegString(key, "VerticalMigratorAssembly");
                typeName = MigUtil.GetSafeRegString(key, "VerticalMigratorType");
            }
            if (string.IsNullOrEmpty(assemblyPath) || string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            try
            {
                Type type = Assembly.LoadFrom(assemblyPath).GetType(typeName, true);
                return Activator.CreateInstance(type);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
