using System;
using System.IO;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Reads the product identity file: an ini file whose [Identity] section names the product's
    /// registry root key (RegistryRootKey=...).
    /// </summary>
    public class IdentityIniParser
    {
        private const string IdentitySection = "Identity";
        private const string RootKeyName = "RegistryRootKey";

        /// <summary>
        /// The identity file to read; by default ProductIdentity.ini beside the program.
        /// </summary>
        public static string IdentityFileName { get; set; } =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProductIdentity.ini");

        /// <summary>
        /// The product's registry root key named by the identity file, or null when the file or
        /// the entry is missing.
        /// </summary>
        public static string RegistryRootKey
        {
            get { return GetValue(IdentitySection, RootKeyName); }
        }

        /// <summary>
        /// The value of an entry of the identity file (section and name ignore case), or null.
        /// </summary>
        public static string GetValue(string section, string name)
        {
            if (string.IsNullOrEmpty(IdentityFileName) || !File.Exists(IdentityFileName))
            {
                return null;
            }

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(IdentityFileName))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int equals = line.IndexOf('=');
                if (inSection && equals > 0 &&
                    string.Equals(line.Substring(0, equals).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    string value = line.Substring(equals + 1).Trim();
                    return value.Length == 0 ? null : value;
                }
            }
            return null;
        }
    }
}
