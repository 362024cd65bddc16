using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Helpers for product folders, registry keys and files.
    /// </summary>
    public static class MigUtil
    {
        /// <summary>
        /// Asserts the condition in debug builds and returns it.
        /// </summary>
        public static bool Verify(bool condition)
        {
            Debug.Assert(condition);
            return condition;
        }

        /// <summary>
        /// Asserts the condition with a message in debug builds and returns it.
        /// </summary>
        public static bool Verify(bool condition, string message)
        {
            Debug.Assert(condition, message);
            return condition;
        }

        /// <summary>
        /// Deletes a file, clearing its read-only flag. Returns whether the file is gone; with
        /// throwOnError a failed delete throws instead.
        /// </summary>
        public static bool DeleteFile(string fileName, bool throwOnError)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.SetAttributes(fileName, FileAttributes.Normal);
                    File.Delete(fileName);
                }
                return true;
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// The temporary folder, with a trailing separator.
        /// </summary>
        public static string GetTempFolder()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// The file version of this program.
        /// </summary>
        public static string GetExecutingAssemblyFileVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        /// <summary>
        /// Whether the path is a UNC path or lies on a network drive.
        /// </summary>
        public static bool IsNetworkPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (path.StartsWith(@"\\") || path.StartsWith("//"))
            {
                return true;
            }
            try
            {
                string root = Path.GetPathRoot(path);
                if (string.IsNullOrEmpty(root))
                {
                    return false;
                }
                return new DriveInfo(root).DriveType == DriveType.Network;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// The value as text, or null when the key or the value is missing.
        /// </summary>
        public static string GetSafeRegString(RegistryKey key, string valueName)
        {
            if (key == null)
            {
                return null;
            }
            object value = key.GetValue(valueName);
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// The registry key path without its Wow6432Node part, as it stands under the current user.
        /// </summary>
        public static string StripWOWFromCURegKey(this string regKey)
        {
            var parts = regKey.Split('\\').Where(p => !p.Equals("Wow6432Node", StringComparison.OrdinalIgnoreCase));
            return string.Join("\\", parts);
        }

        /// <summary>
        /// Whether the collection holds the value, optionally ignoring case.
        /// </summary>
        public static bool Contains(this StringCollection collection, string value, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (string item in collection)
            {
                if (string.Equals(item, value, comparison))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether both paths name the same file or folder, whichever separators they use.
        /// </summary>
        public static bool SamePath(string left, string right)
        {
            char[] separators = { '\\', '/' };
            return !string.IsNullOrEmpty(left) && !string.IsNullOrEmpty(right)
                && string.Equals(Path.GetFullPath(left).Replace('/', '\\').TrimEnd(separators), Path.GetFullPath(right).Replace('/', '\\').TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes the message to the XML and the text log, when there is a log.
        /// </summary>
        public static void Log(IFileLog logger, LogOperation operation, LogCategory category, string message)
        {
            if (logger != null)
            {
                logger.LogXMLElement(operation, category, message);
                logger.Log2File(message);
            }
        }

        /// <summary>
        /// Adds the entry unless the key is already there.
        /// </summary>
        public static void SafeAdd(this StringDictionary dictionary, string key, string value)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// The install folder of the product, with a trailing separator; null when unknown.
        /// </summary>
        public static string GetAppInstallDir(string productRegKey)
        {
            return AsFolder(GetMachineString(productRegKey, "AcadLocation"));
        }

        /// <summary>
        /// The local user folder of the product, with a trailing separator; null when unknown.
        /// </summary>
        public static string GetLocalRootFolder(this string productRegKey)
        {
            return AsFolder(GetUserString(productRegKey, "LocalRootFolder"));
        }

        /// <summary>
        /// The roaming user folder of the product, with a trailing separator; null when unknown.
        /// </summary>
        public static string GetRoamableRootFolder(this string productRegKey)
        {
            return AsFolder(GetUserString(productRegKey, "RoamableRootFolder"));
        }

        /// <summary>
        /// The all-users folder of the product, with a trailing separator; null when unknown.
        /// </summary>
        public static string GetAllUsersFolder(string productRegKey)
        {
            return AsFolder(GetMachineString(productRegKey, "AllUsersFolder"));
        }

        /// <summary>
        /// The language sub-folder beside this program that holds its language files (the
        /// stylesheet of the logs): the product's language folder when this program ships one,
        /// else en-US.
        /// </summary>
        public static string GetProductLanguageFolder()
        {
            string language = GetProductLanguageFolder(GetVerifiedRootKeyFromIni());
            string programFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (!string.IsNullOrEmpty(language) && Directory.Exists(Path.Combine(programFolder, language)))
            {
                return language;
            }
            return DefaultLanguageFolder;
        }

        /// <summary>
        /// The language folder of the product, or null when it has none.
        /// </summary>
        public static string GetProductLanguageFolder(string productRegKey)
        {
            return GetMachineString(productRegKey, "LanguageFolder");
        }

        /// <summary>
        /// The display name of the product; empty when unknown.
        /// </summary>
        public static string GetProductName(string productRegKey)
        {
            return GetMachineString(productRegKey, "ProductName") ?? string.Empty;
        }

        /// <summary>
        /// The registry root key of the product named by the identity file, or null when the
        /// identity names none or the product is not installed (no such key on the machine).
        /// When the key is one of the installed releases it is spelled as their list spells it
        /// (the registry may list names in another case), so it compares equal to its entry there.
        /// </summary>
        public static string GetVerifiedRootKeyFromIni()
        {
            string rootKey = IdentityIniParser.RegistryRootKey;
            if (string.IsNullOrEmpty(rootKey))
            {
                return null;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(rootKey))
            {
                if (key == null)
                {
                    return null;
                }
            }

            // A release key is <product key>\<version>\<product id>.
            string[] parts = rootKey.Split('\\');
            if (parts.Length > 2)
            {
                var installed = new List<ProductInfo>();
                MigratorEx.EnumAllProducts(installed, string.Join("\\", parts, 0, parts.Length - 2));
                ProductInfo same = installed.FirstOrDefault(
                    p => string.Equals(p.m_regRootKey, rootKey, StringComparison.OrdinalIgnoreCase));
                if (same != null)
                {
                    return same.m_regRootKey;
                }
            }
            return rootKey;
        }

        /// <summary>
        /// The language folder used when the product's is unknown.
        /// </summary>
        private const string DefaultLanguageFolder = "en-US";

        /// <summary>
        /// A value of the product's key on the machine, or null.
        /// </summary>
        private static string GetMachineString(string productRegKey, string valueName)
        {
            if (string.IsNullOrEmpty(productRegKey))
            {
                return null;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(productRegKey))
            {
                return GetSafeRegString(key, valueName);
            }
        }

        /// <summary>
        /// A value of the product's key under the current user, or null.
        /// </summary>
        private static string GetUserString(string productRegKey, string valueName)
        {
            if (string.IsNullOrEmpty(productRegKey))
            {
                return null;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(productRegKey.StripWOWFromCURegKey()))
            {
                return GetSafeRegString(key, valueName);
            }
        }

        /// <summary>
        /// The folder with a trailing separator; null for an empty one.
        /// </summary>
        private static string AsFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return null;
            }
            if (folder.EndsWith("\\", StringComparison.Ordinal) || folder.EndsWith("/", StringComparison.Ordinal))
            {
                return folder;
            }
            return folder + Path.DirectorySeparatorChar;
        }
    }
}
