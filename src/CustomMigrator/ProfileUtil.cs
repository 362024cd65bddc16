using Microsoft.Win32;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Reads the profiles of a product.
    /// </summary>
    public class ProfileUtil
    {
        /// <summary>
        /// The profile names of the product (the sub-keys of its Profiles key under the current
        /// user), or null when the product has no Profiles key. A registry that gives sub-key
        /// names in another case keeps the spelling of the current profile's name.
        /// </summary>
        public static string[] GetProfiles(string productRegKey)
        {
            if (string.IsNullOrEmpty(productRegKey))
            {
                return null;
            }
            using (RegistryKey profiles = Registry.CurrentUser.OpenSubKey(productRegKey.StripWOWFromCURegKey() + "\\Profiles"))
            {
                if (profiles == null)
                {
                    return null;
                }
                string current = profiles.GetValue("") as string;
                string[] names = profiles.GetSubKeyNames();
                for (int i = 0; i < names.Length; i++)
                {
                    if (!string.IsNullOrEmpty(current) && string.Equals(names[i], current, System.StringComparison.OrdinalIgnoreCase))
                    {
                        names[i] = current;
                    }
                }
                return names;
            }
        }
    }
}
