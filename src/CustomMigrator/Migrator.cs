using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Finds the installed releases and the support files, profiles and markers the migration
    /// works on.
    /// </summary>
    public class Migrator
    {
        /// <summary>
        /// Set by any step that fails; the run then finishes "with errors".
        /// </summary>
        public static bool m_bErrors;

        private ProductInfo m_destProductInfo;

        /// <summary>
        /// The oldest product version a migration accepts as source.
        /// </summary>
        public double MinProductVersion { get; set; } = 16.0;

        /// <summary>
        /// The oldest product version that stores its menus as customization files.
        /// </summary>
        public double MinCUIVersion { get; set; } = 18.0;

        /// <summary>
        /// The major release number of the destination (25 for R25.0).
        /// </summary>
        public int ProductReleaseMajorVersion
        {
            get { return (int)Math.Floor(destProductInfo().m_dVersion); }
        }

        /// <summary>
        /// The minor release number of the destination (1 for R25.1).
        /// </summary>
        public int ProductReleaseMinorVersion
        {
            get
            {
                double version = destProductInfo().m_dVersion;
                return (int)Math.Round((version - Math.Floor(version)) * 10);
            }
        }

        /// <summary>
        /// The release the settings are migrated from; set by the migration when it starts.
        /// </summary>
        public ProductInfo SourceProdInfo { get; set; }

        /// <summary>
        /// The release the settings are migrated to: the one GetInstalledAppList was asked for,
        /// else the product named by the identity file.
        /// </summary>
        public ProductInfo destProductInfo()
        {
            if (m_destProductInfo == null)
            {
                m_destProductInfo = CreateProductInfo(MigUtil.GetVerifiedRootKeyFromIni());
            }
            return m_destProductInfo;
        }

        /// <summary>
        /// Makes that product the destination and returns the installed releases older than it
        /// and not older than MinProductVersion, as ProductInfo items, newest first.
        /// </summary>
        public ArrayList GetInstalledAppList(string productRegKey)
        {
            m_destProductInfo = CreateProductInfo(productRegKey);
            double destVersion = m_destProductInfo.m_dVersion;

            MigratorEx.EnumProducts();
            var older = new List<ProductInfo>();
            foreach (ProductInfo product in MigratorEx.InstalledProducts)
            {
                if (product.m_dVersion < destVersion && product.m_dVersion >= MinProductVersion)
                {
                    older.Add(product);
                }
            }
            // A stable sort: releases of the same version keep the order they were found in.
            return new ArrayList(older.OrderByDescending(p => p.m_dVersion).ToList());
        }

        /// <summary>
        /// The product of that registry root key, filled as the installed-release list fills its
        /// items; only the key and what is known are set when the key names no installed product.
        /// </summary>
        internal static ProductInfo CreateProductInfo(string productRegKey)
        {
            var product = new ProductInfo();
            if (string.IsNullOrEmpty(productRegKey))
            {
                return product;
            }
            MigratorEx.GetProductInfoFromRegistryString(productRegKey, product);
            product.m_regRootKey = productRegKey;
            if (string.IsNullOrEmpty(product.m_productName))
            {
                product.m_productName = MigUtil.GetProductName(productRegKey);
            }
            if (product.m_installDir == null)
            {
                product.m_installDir = MigUtil.GetAppInstallDir(productRegKey);
            }

            string language;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(productRegKey))
            {
                language = MigUtil.GetSafeRegString(key, "Language") ?? MigUtil.GetSafeRegString(key, "LangAbbrev");
            }
            product.m_displayName = product.m_productName;
            if (language != null && !product.m_productName.EndsWith(language, StringComparison.OrdinalIgnoreCase))
            {
                product.m_displayName = product.m_productName + " - " + language;
            }
            return product;
        }

        /// <summary>
        /// The full path of the first file of that name in the release's roaming Support folder,
        /// then in its install Support folder; null when neither holds it.
        /// </summary>
        public static string FindFirstDefaultSupportFile(bool isAcad, string fileName, string productRegKey)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            foreach (string root in new[] { MigUtil.GetRoamableRootFolder(productRegKey), MigUtil.GetAppInstallDir(productRegKey) })
            {
                if (root == null)
                {
                    continue;
                }
                string path = Path.Combine(Path.Combine(root, "Support"), fileName);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// The support folder holding the file of that name (see FindFirstDefaultSupportFile);
        /// null when none does.
        /// </summary>
        public string FindDefaultSupportFileDir(bool isAcad, string fileName, string productRegKey)
        {
            string path = FindFirstDefaultSupportFile(isAcad, fileName, productRegKey);
            return path == null ? null : Path.GetDirectoryName(path);
        }

        /// <summary>
        /// The name of the current profile of the product; empty when unknown.
        /// </summary>
        public string GetDefaultProfile(string productRegKey)
        {
            if (string.IsNullOrEmpty(productRegKey))
            {
                return string.Empty;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(productRegKey.StripWOWFromCURegKey() + @"\Profiles"))
            {
                return MigUtil.GetSafeRegString(key, string.Empty) ?? string.Empty;
            }
        }

        /// <summary>
        /// The General key of a profile under the current user, or null when missing.
        /// </summary>
        public static RegistryKey GetProfileGeneralRegKey(string productRegKey, string profileName, bool writable)
        {
            if (string.IsNullOrEmpty(productRegKey) || string.IsNullOrEmpty(profileName))
            {
                return null;
            }
            return Registry.CurrentUser.OpenSubKey(
                productRegKey.StripWOWFromCURegKey() + @"\Profiles\" + profileName + @"\General", writable);
        }

        /// <summary>
        /// Whether a migration into the product has been recorded (HasMigrated under the current
        /// user's product key).
        /// </summary>
        public static bool HasMigrated(string productRegKey)
        {
            if (string.IsNullOrEmpty(productRegKey))
            {
                return false;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(productRegKey.StripWOWFromCURegKey()))
            {
                return key != null && key.GetValue(HasMigratedValue) != null;
            }
        }

        /// <summary>
        /// Records a migration into the migrator's destination: HasMigrated (the state) under the
        /// current user's product key and, for state 0 (migrated), the time in the destination's
        /// roaming folder.
        /// </summary>
        public static void SetHasMigrated(Migrator migrator, int state)
        {
            string productRegKey = migrator.destProductInfo().m_regRootKey;
            SetUserValue(productRegKey, HasMigratedValue, state);
            string roamingRoot = MigUtil.GetRoamableRootFolder(productRegKey);
            if (state == 0 && roamingRoot != null)
            {
                MigrationDataIni.SetLastMigrationTime(roamingRoot, DateTime.Now);
            }
        }

        /// <summary>
        /// Records under the current user's product key that the migration was suppressed.
        /// </summary>
        public static void SetMigrationSuppressed(string productRegKey)
        {
            SetUserValue(productRegKey, "MigrationSuppressed", 1);
        }

        private const string HasMigratedValue = "HasMigrated";

        private static void SetUserValue(string productRegKey, string name, int value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(productRegKey.StripWOWFromCURegKey()))
            {
                key.SetValue(name, value, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// The Description attribute of the enum value, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(Type enumType, object value)
        {
            string name = Enum.GetName(enumType, value);
            if (name == null)
            {
                return value.ToString();
            }
            FieldInfo field = enumType.GetField(name);
            DescriptionAttribute attribute =
                (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute != null ? attribute.Description : name;
        }
    }
}
