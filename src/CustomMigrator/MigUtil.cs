using System;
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
        /// The install folder of the product, with a trailing separator.
        /// </summary>
        public static string GetAppInstallDir(string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The local user folder of the product, with a trailing separator.
        /// </summary>
        public static string GetLocalRootFolder(this string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The roaming user folder of the product, with a trailing separator; null when unknown.
        /// </summary>
        public static string GetRoamableRootFolder(this string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The all-users folder of the product, with a trailing separator.
        /// </summary>
        public static string GetAllUsersFolder(string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The language folder of this program's product.
        /// </summary>
        public static string GetProductLanguageFolder()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The language folder of the product, or null when it has none.
        /// </summary>
        public static string GetProductLanguageFolder(string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The display name of the product.
        /// </summary>
        public static string GetProductName(string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The registry root key of the product named by the identity file.
        /// </summary>
        public static string GetVerifiedRootKeyFromIni()
        {
            throw new NotImplementedException();
        }
    }
}
