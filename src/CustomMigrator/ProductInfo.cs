using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.AcZipInterface;
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// One installed release of the product: its registry key, folders, identity and, for
    /// export and import, its settings package.
    /// </summary>
    public partial class ProductInfo
    {
        /// <summary>
        /// How the settings are carried.
        /// </summary>
        public enum MigrationType
        {
            ReleaseToRelease,
            Export,
        }

        public string m_product;
        public string m_version;
        public double m_dVersion;
        public string m_productId;
        public string m_productTag;
        public string m_productTagId;
        public string m_productName;
        public string m_displayName;
        public string m_languageTag;
        public string m_languagefolder;
        public string m_regRootKey;
        public string m_installDir;
        public MigrationType m_migrationType;
        public string m_zipFileName;
        public string m_zipExtractDir;
        public ZipInterface zipInt;
        public DataFile dataFile;

        /// <summary>
        /// The folder variables of this release, used to move paths between releases.
        /// </summary>
        public EnvVars EnvVars { get; } = new EnvVars();

        /// <summary>
        /// The releases whose changes the migration depends on, oldest first, with their
        /// version numbers: each release check compares with one of them.
        /// </summary>
        private static readonly KeyValuePair<string, double>[] m_releases =
        {
            new KeyValuePair<string, double>("Rio", 17.2),
            new KeyValuePair<string, double>("Gator", 18.0),
            new KeyValuePair<string, double>("Jaws", 18.1),
            new KeyValuePair<string, double>("RedDeer", 18.2),
            new KeyValuePair<string, double>("Hammer", 19.0),
        };

        /// <summary>
        /// The release on the scale the customization library compares revisions with
        /// (major * 10 + minor, e.g. R25.0 is 250).
        /// </summary>
        public ReleaseVersion Version
        {
            get { return (ReleaseVersion)(int)Math.Round(m_dVersion * 10); }
        }

        /// <summary>
        /// True for the full product, false for the light one.
        /// </summary>
        public bool isAcad
        {
            get { return !isLT; }
        }

        /// <summary>
        /// True for the light product (its registry keys lie under "... LT").
        /// </summary>
        public bool isLT
        {
            get { return m_product != null && m_product.EndsWith(" LT", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Whether this release is older than Rio (see the release list).
        /// </summary>
        public bool IsBeforeRio()
        {
            return IsBefore("Rio");
        }

        /// <summary>
        /// Whether this release is older than Jaws (see the release list).
        /// </summary>
        public bool IsBeforeJaws()
        {
            return IsBefore("Jaws");
        }

        /// <summary>
        /// Whether this release is older than Gator (see the release list).
        /// </summary>
        public bool IsBeforeGator()
        {
            return IsBefore("Gator");
        }

        /// <summary>
        /// Whether this release is older than RedDeer (see the release list).
        /// </summary>
        public bool IsBeforeRedDeer()
        {
            return IsBefore("RedDeer");
        }

        /// <summary>
        /// Whether this release is older than Hammer (see the release list).
        /// </summary>
        public bool IsBeforeHammer()
        {
            return IsBefore("Hammer");
        }

        /// <summary>
        /// Adds the variables of the product's folders (those it has) and the given user folder;
        /// an existing variable is replaced only when overwrite is set.
        /// </summary>
        internal void AddFolderVariables(string productRegKey, string userProfileFolder, bool overwrite)
        {
            EnvVars.Add("InstallFolder", MigUtil.GetAppInstallDir(productRegKey), overwrite);
            EnvVars.Add("LocalRootFolder", MigUtil.GetLocalRootFolder(productRegKey), overwrite);
            EnvVars.Add("RoamableRootFolder", MigUtil.GetRoamableRootFolder(productRegKey), overwrite);
            EnvVars.Add("AllUsersRootFolder", MigUtil.GetAllUsersFolder(productRegKey), overwrite);
            if (!string.IsNullOrEmpty(userProfileFolder))
            {
                EnvVars.Add("UserProfileFolder", userProfileFolder, overwrite);
            }
            EnvVars.Add("TempFolder", MigUtil.GetTempFolder(), overwrite);
        }

        /// <summary>
        /// The display name of the release (e.g. "Host 2025 - English"), else its product name.
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(m_displayName) ? (m_productName ?? string.Empty) : m_displayName;
        }

        /// <summary>
        /// Whether this release is older than the named one of the release list.
        /// </summary>
        private bool IsBefore(string release)
        {
            foreach (KeyValuePair<string, double> known in m_releases)
            {
                if (known.Key == release)
                {
                    return m_dVersion < known.Value;
                }
            }
            throw new ArgumentException(release);
        }
    }

    /// <summary>
    /// Named folder variables of a release (install, roaming, local folders ...). Paths are
    /// encoded with one release's variables as %Name% and expanded with another's. A folder value
    /// ends with a separator, so "%RoamableRootFolder%Support" names the roaming Support folder.
    /// </summary>
    public class EnvVars : IEnumerable<KeyValuePair<string, string>>
    {
        private Dictionary<string, string> m_vars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Adds a variable; an existing one is replaced only when overwrite is set.
        /// </summary>
        public void Add(string name, string value, bool overwrite)
        {
            if (overwrite || !m_vars.ContainsKey(name))
            {
                m_vars[name] = value;
            }
        }

        /// <summary>
        /// Replaces the longest folder of this release that starts the path by its variable;
        /// a path in none of them is returned as it is. Separators and case are not told apart.
        /// </summary>
        public string Encode(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string bestName = null;
            int bestLength = 0;
            string normalPath = Normalize(path);
            foreach (KeyValuePair<string, string> variable in m_vars)
            {
                if (string.IsNullOrEmpty(variable.Value))
                {
                    continue;
                }
                string folder = Normalize(variable.Value);
                int length = folder.Length;
                bool matches = normalPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase);
                if (!matches && folder.EndsWith("/", StringComparison.Ordinal) &&
                    string.Equals(normalPath, folder.Substring(0, folder.Length - 1), StringComparison.OrdinalIgnoreCase))
                {
                    // The folder itself, named without its trailing separator.
                    matches = true;
                    length = path.Length;
                }
                if (matches && length > bestLength)
                {
                    bestName = variable.Key;
                    bestLength = length;
                }
            }
            if (bestName == null)
            {
                return path;
            }
            return "%" + bestName + "%" + path.Substring(Math.Min(bestLength, path.Length));
        }

        /// <summary>
        /// Replaces the variables in the path by the folders of this release; unknown or empty
        /// ones stay.
        /// </summary>
        public string Expand(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            foreach (KeyValuePair<string, string> variable in m_vars)
            {
                if (string.IsNullOrEmpty(variable.Value))
                {
                    continue;
                }
                string token = "%" + variable.Key + "%";
                int index = path.IndexOf(token, StringComparison.OrdinalIgnoreCase);
                while (index >= 0)
                {
                    path = path.Substring(0, index) + variable.Value + path.Substring(index + token.Length);
                    index = path.IndexOf(token, index + variable.Value.Length, StringComparison.OrdinalIgnoreCase);
                }
            }
            return path;
        }

        /// <summary>
        /// The variables and their folders.
        /// </summary>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_vars.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/');
        }
    }
}
