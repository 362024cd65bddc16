using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Migrates the profile storage file of one profile: an XML file kept per profile below the
    /// roaming root (Support\Profiles\&lt;profile&gt;\Profile.aws, with '_' for the characters a
    /// folder name cannot hold) holding a Properties element
    /// (Property elements with Name and Value) and a ToolPaletteGroups element.
    /// </summary>
    public class ProfileStorageMigrator
    {
        /// <summary>
        /// The file name of a profile storage file.
        /// </summary>
        public const string FileName = "Profile.aws";

        protected IFileLog m_logger;
        protected string m_srcRegRootKey;
        protected string m_destRegRootKey;
        protected string m_profileName;

        public ProfileStorageMigrator(IFileLog logger, string srcRegRootKey, string destRegRootKey, string profileName)
        {
            m_logger = logger;
            m_srcRegRootKey = srcRegRootKey;
            m_destRegRootKey = destRegRootKey;
            m_profileName = profileName;
        }

        /// <summary>
        /// Whether the profile's properties are carried.
        /// </summary>
        public bool ShouldMigrateProperties { get; set; }

        /// <summary>
        /// Whether the profile's tool palette groups are carried.
        /// </summary>
        public bool ShouldMigrateToolPaletteGroups { get; set; }

        /// <summary>
        /// The profile storage file of the source release.
        /// </summary>
        public string SourceFile
        {
            get { return StorageFile(m_srcRegRootKey); }
        }

        /// <summary>
        /// The profile storage file of the target release.
        /// </summary>
        public string TargetFile
        {
            get { return StorageFile(m_destRegRootKey); }
        }

        /// <summary>
        /// Puts the target release's shipped profile storage file (Support\Profile.aws of its
        /// install folder) in place for the target profile when the profile has none yet.
        /// Returns whether there is anything to migrate: a source file.
        /// </summary>
        public virtual bool CopyShippedProfileStorageFile()
        {
            string shipped = MigUtil.GetAppInstallDir(m_destRegRootKey) + "Support\\" + FileName;
            if (!File.Exists(TargetFile) && File.Exists(shipped))
            {
                CachedFileCopier.Copy(shipped, TargetFile, false);
                m_logger.Log2File("Copied the shipped profile storage file " + shipped + " to " + TargetFile);
            }
            return File.Exists(SourceFile);
        }

        /// <summary>
        /// Carries the chosen parts of the source file into the target file; a target profile
        /// without a file gets a copy of the source file.
        /// </summary>
        public virtual void Migrate()
        {
            if (!File.Exists(TargetFile))
            {
                CachedFileCopier.Copy(SourceFile, TargetFile, false);
                m_logger.LogXMLElement(LogOperation.Information, LogCategory.Copy, SourceFile + " -> " + TargetFile);
                return;
            }

            XDocument source = XDocument.Load(SourceFile);
            XDocument target = XDocument.Load(TargetFile);
            if (ShouldMigrateProperties)
            {
                XElement sourceProperties = source.Root.Element("Properties");
                if (sourceProperties != null)
                {
                    XElement targetProperties = target.Root.Element("Properties");
                    if (targetProperties == null)
                    {
                        targetProperties = new XElement("Properties");
                        target.Root.Add(targetProperties);
                    }
                    foreach (XElement property in sourceProperties.Elements("Property"))
                    {
                        string name = (string)property.Attribute("Name");
                        XElement existing = targetProperties.Elements("Property")
                            .FirstOrDefault(p => string.Equals((string)p.Attribute("Name"), name, System.StringComparison.OrdinalIgnoreCase));
                        if (existing != null)
                        {
                            existing.ReplaceWith(new XElement(property));
                        }
                        else
                        {
                            targetProperties.Add(new XElement(property));
                        }
                    }
                }
            }
            if (ShouldMigrateToolPaletteGroups)
            {
                XElement sourceGroups = source.Root.Element("ToolPaletteGroups");
                if (sourceGroups != null)
                {
                    XElement targetGroups = target.Root.Element("ToolPaletteGroups");
                    if (targetGroups != null)
                    {
                        targetGroups.ReplaceWith(new XElement(sourceGroups));
                    }
                    else
                    {
                        target.Root.Add(new XElement(sourceGroups));
                    }
                }
            }
            target.Save(TargetFile);
            m_logger.LogXMLElement(LogOperation.Information, LogCategory.Change, SourceFile + " -> " + TargetFile);
        }

        private string StorageFile(string regRootKey)
        {
            // Characters a folder name cannot hold on Windows (as in "<<Unnamed Profile>>") become '_'.
            // An existing folder of the name in another case is used (a registry may give the
            // profile name in another case than the folder has).
            string folder = new string(m_profileName.Select(c => "<>:\"|?*".IndexOf(c) >= 0 ? '_' : c).ToArray());
            string profilesDir = regRootKey.GetRoamableRootFolder() + "Support\\Profiles\\";
            if (Directory.Exists(profilesDir))
            {
                folder = Directory.GetDirectories(profilesDir).Select(d => d.Substring(d.LastIndexOfAny(new[] { '\\', '/' }) + 1))
                    .FirstOrDefault(d => string.Equals(d, folder, System.StringComparison.OrdinalIgnoreCase)) ?? folder;
            }
            return profilesDir + folder + "\\" + FileName;
        }
    }
}
