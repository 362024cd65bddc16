using System;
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
        /// The release on the scale the customization library compares revisions with.
        /// </summary>
        public ReleaseVersion Version
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// True for the full product, false for the light one.
        /// </summary>
        public bool isAcad
        {
            get { throw new NotImplementedException(); }
        }

        public bool isLT
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsBeforeRio()
        {
            throw new NotImplementedException();
        }

        public bool IsBeforeJaws()
        {
            throw new NotImplementedException();
        }

        public bool IsBeforeGator()
        {
            throw new NotImplementedException();
        }

        public bool IsBeforeRedDeer()
        {
            throw new NotImplementedException();
        }

        public bool IsBeforeHammer()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The display name of the release.
        /// </summary>
        public override string ToString()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Named folder variables of a release (install, roaming, local folders ...). Paths are
    /// encoded with one release's variables and expanded with another's.
    /// </summary>
    public class EnvVars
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
        /// Replaces the folders of this release in the path by their variables.
        /// </summary>
        public string Encode(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Replaces the variables in the path by the folders of this release.
        /// </summary>
        public string Expand(string path)
        {
            throw new NotImplementedException();
        }
    }
}
