using System;
using System.Collections;
using System.ComponentModel;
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

        /// <summary>
        /// The oldest product version a migration accepts as source.
        /// </summary>
        public double MinProductVersion
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The oldest product version that stores its menus as customization files.
        /// </summary>
        public double MinCUIVersion
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public int ProductReleaseMajorVersion
        {
            get { throw new NotImplementedException(); }
        }

        public int ProductReleaseMinorVersion
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The release the settings are migrated from.
        /// </summary>
        public ProductInfo SourceProdInfo
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The release the settings are migrated to.
        /// </summary>
        public ProductInfo destProductInfo()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The installed releases older than the destination, as ProductInfo items.
        /// </summary>
        public ArrayList GetInstalledAppList(string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The full path of the first support folder file of that name.
        /// </summary>
        public static string FindFirstDefaultSupportFile(bool isAcad, string fileName, string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The support folder holding the file of that name.
        /// </summary>
        public string FindDefaultSupportFileDir(bool isAcad, string fileName, string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The name of the current profile of the product.
        /// </summary>
        public string GetDefaultProfile(string productRegKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The General key of a profile under the current user, or null when missing.
        /// </summary>
        public static RegistryKey GetProfileGeneralRegKey(string productRegKey, string profileName, bool writable)
        {
            throw new NotImplementedException();
        }

        public static bool HasMigrated(string productRegKey)
        {
            throw new NotImplementedException();
        }

        public static void SetHasMigrated(Migrator migrator, int state)
        {
            throw new NotImplementedException();
        }

        public static void SetMigrationSuppressed(string productRegKey)
        {
            throw new NotImplementedException();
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
