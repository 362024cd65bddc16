using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Autodesk.AutoCAD.ValraTro;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Migrates the profiles of one release to another, led by the migration mapping file.
    /// Three ways: release to release (source registry to destination registry), export (the
    /// profiles of this product into its settings package) and import (the profiles of a settings
    /// package into this product). Path values are translated with the folder variables of both
    /// products: encoded with the source's, expanded with the destination's.
    /// </summary>
    public class ProfileMigrator
    {
        private const string ProfilesKey = "Profiles";

        /// <summary>
        /// On export, the folders of the exported product; files in them are not packed here.
        /// </summary>
        private string[] m_productFolders = new string[0];

        public ProfileMigrator(string mappingFile)
        {
            DestProfile = DestProfile.Load(mappingFile);
            WillMigrateTemplateFiles = true;
            WillMigratePlotFiles = true;
            WillMigrateShapeFiles = true;
        }

        /// <summary>
        /// The product the profiles come from; on export the product being exported.
        /// </summary>
        public ProductInfo SrcProdInfo { get; private set; }

        /// <summary>
        /// The product the profiles go to; on export the product given as source.
        /// </summary>
        public ProductInfo DestProdInfo { get; private set; }

        /// <summary>
        /// The destination profile of the mapping file.
        /// </summary>
        public DestProfile DestProfile { get; private set; }

        /// <summary>
        /// On export, also pack files the profiles name on network drives.
        /// </summary>
        public bool IncludeNetworkedFiles { get; set; }

        /// <summary>
        /// When false, profile values of template folders keep the destination's own.
        /// </summary>
        public bool WillMigrateTemplateFiles { get; set; }

        /// <summary>
        /// When false, profile values of plot folders keep the destination's own.
        /// </summary>
        public bool WillMigratePlotFiles { get; set; }

        /// <summary>
        /// When false, profile values of shape folders keep the destination's own.
        /// </summary>
        public bool WillMigrateShapeFiles { get; set; }

        private IFileLog Logger { get; set; }

        private bool Errors { get; set; }

        /// <summary>
        /// Migrates the profiles. productRegKey is this product's root key under the current user:
        /// on export the key read, otherwise the key written. On export the caller passes
        /// (destProductInfo(), ThisProduct): the second product carries the package being written.
        /// Returns false when a profile or value could not be migrated.
        /// </summary>
        public bool Migrate(ProductInfo source, ProductInfo destination, string productRegKey, IFileLog logger)
        {
            Logger = logger;
            Errors = false;
            if (IsPackageBeingWritten(destination))
            {
                SrcProdInfo = destination;
                DestProdInfo = source;
                AddFolderVariables(destination, productRegKey);
                m_productFolders = new[]
                {
                    MigUtil.GetAppInstallDir(productRegKey),
                    MigUtil.GetLocalRootFolder(productRegKey),
                    MigUtil.GetRoamableRootFolder(productRegKey),
                    MigUtil.GetAllUsersFolder(productRegKey),
                };
                XmlElement profiles = destination.dataFile.CreateProfiles();
                ReadProfilesFromRegistry(productRegKey, profiles);
                PackProfileFiles(profiles);
                return !Errors;
            }

            SrcProdInfo = source;
            DestProdInfo = destination;
            AddFolderVariables(destination, productRegKey);
            XmlElement sourceProfiles;
            if (source.m_migrationType == ProductInfo.MigrationType.Export && source.dataFile != null)
            {
                sourceProfiles = source.dataFile.Profiles;
                if (sourceProfiles == null)
                {
                    MigUtil.Log(Logger, LogOperation.Warning, LogCategory.Warning, "The settings package holds no profiles.");
                    return true;
                }
            }
            else
            {
                AddFolderVariables(source, source.m_regRootKey);
                sourceProfiles = new XmlDocument().CreateElement(ProfilesKey);
                ReadProfilesFromRegistry(source.m_regRootKey, sourceProfiles);
            }
            WriteProfilesToRegistry(sourceProfiles, productRegKey);
            return !Errors;
        }

        /// <summary>
        /// The destination path of a source file path.
        /// </summary>
        public string TranslateFilePath(string sourcePath)
        {
            if (string.IsNullOrEmpty(sourcePath))
            {
                return sourcePath;
            }
            return DestProdInfo.EnvVars.Expand(SrcProdInfo.EnvVars.Encode(sourcePath));
        }

        /// <summary>
        /// Adds the folder variables of a product that lives on this machine; variables already
        /// set (by the caller or a vertical product) are kept.
        /// </summary>
        internal static void AddFolderVariables(ProductInfo product, string productRegKey)
        {
            string userProfile = Environment.GetEnvironmentVariable("USERPROFILE");
            if (string.IsNullOrEmpty(userProfile))
            {
                userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
            product.AddFolderVariables(productRegKey, userProfile, false);
        }

        /// <summary>
        /// True when the product is the one whose settings package is being written (export).
        /// </summary>
        private static bool IsPackageBeingWritten(ProductInfo product)
        {
            return product.m_migrationType == ProductInfo.MigrationType.Export
                && product.dataFile != null
                && product.zipInt != null
                && !string.IsNullOrEmpty(product.m_zipFileName);
        }

        private void ReadProfilesFromRegistry(string productRegKey, XmlElement profiles)
        {
            string path = productRegKey.StripWOWFromCURegKey() + "\\" + ProfilesKey;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                if (key == null)
                {
                    MigUtil.Log(Logger, LogOperation.Warning, LogCategory.Warning, "No profiles under " + path);
                    return;
                }
                string current = key.GetValue(string.Empty) as string ?? string.Empty;
                profiles.SetAttribute("Current", current);
                foreach (string subKeyName in key.GetSubKeyNames())
                {
                    // A registry that gives sub-key names in another case keeps the current
                    // profile's spelling.
                    string name = string.Equals(subKeyName, current, StringComparison.OrdinalIgnoreCase) ? current : subKeyName;
                    using (RegistryKey profileKey = key.OpenSubKey(subKeyName))
                    {
                        profiles.AppendChild(RegistryTree.Read(profileKey, name, profiles.OwnerDocument));
                    }
                    MigUtil.Log(Logger, LogOperation.Info, LogCategory.Information, "Profile read: " + name);
                }
            }
        }

        private void WriteProfilesToRegistry(XmlElement profiles, string productRegKey)
        {
            string path = productRegKey.StripWOWFromCURegKey() + "\\" + ProfilesKey;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
            {
                foreach (XmlElement profile in profiles.SelectNodes(RegistryTree.KeyElement))
                {
                    string name = profile.GetAttribute(RegistryTree.NameAttribute);
                    try
                    {
                        using (RegistryKey profileKey = key.CreateSubKey(name))
                        {
                            RegistryTree.Write(profile, profileKey, string.Empty, TranslateValue);
                        }
                        MigUtil.Log(Logger, LogOperation.Migrate, LogCategory.Information, "Profile migrated: " + name);
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is FormatException)
                    {
                        Errors = true;
                        MigUtil.Log(Logger, LogOperation.Error, LogCategory.Error, string.Format(LocalResources.GetString("ERROR_PROFILE"), name + ": " + e.Message));
                    }
                }
                string current = profiles.GetAttribute("Current");
                if (!string.IsNullOrEmpty(current))
                {
                    key.SetValue(string.Empty, current);
                }
            }
        }

        /// <summary>
        /// The destination text of a string value of a profile, or null to keep the destination's
        /// own value. relativeKey is the key below the profile ("General").
        /// </summary>
        private string TranslateValue(string relativeKey, string valueName, string value)
        {
            TransRule rule = DestProfile.FindRule(relativeKey + "\\" + valueName);
            if (rule != null)
            {
                if (!WillMigrateFiles(rule.Files))
                {
                    return null;
                }
                if (!string.IsNullOrEmpty(rule.DefaultLocation)
                    && MigUtil.SamePath(value, SrcProdInfo.EnvVars.Expand(rule.DefaultLocation)))
                {
                    return DestProdInfo.EnvVars.Expand(rule.DefaultLocation);
                }
            }
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            string[] parts = value.Split(';');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = TranslateFilePath(parts[i]);
            }
            return string.Join(";", parts);
        }

        private bool WillMigrateFiles(string kind)
        {
            switch ((kind ?? string.Empty).ToLowerInvariant())
            {
                case "template": return WillMigrateTemplateFiles;
                case "plot": return WillMigratePlotFiles;
                case "shape": return WillMigrateShapeFiles;
                default: return true;
            }
        }

        /// <summary>
        /// On export, packs the files of the folders and files named by the profile values whose
        /// rule says Pack="Folder" or Pack="File", when they lie outside the product's own
        /// folders (those are the user's files the settings files step packs, or shipped files).
        /// </summary>
        private void PackProfileFiles(XmlElement profiles)
        {
            foreach (TransRule rule in DestProfile.TransRule)
            {
                if (string.IsNullOrEmpty(rule.Pack))
                {
                    continue;
                }
                foreach (string value in RegistryTree.FindValues(profiles, rule.SrcRegKey))
                {
                    foreach (string part in value.Split(';'))
                    {
                        string path = part.Trim();
                        if (path.Length == 0 || IsProductFolder(path) || (!IncludeNetworkedFiles && MigUtil.IsNetworkPath(path)))
                        {
                            continue;
                        }
                        IEnumerable<string> files = rule.Pack.Equals("Folder", StringComparison.OrdinalIgnoreCase)
                            ? (Directory.Exists(path) ? Directory.GetFiles(path) : new string[0])
                            : (File.Exists(path) ? new[] { path } : new string[0]);
                        foreach (string file in files)
                        {
                            if (!SrcProdInfo.PackFile(file, SrcProdInfo.dataFile.LooseFiles, Logger))
                            {
                                Errors = true;
                            }
                        }
                    }
                }
            }
        }

        private bool IsProductFolder(string path)
        {
            foreach (string folder in m_productFolders)
            {
                if (!string.IsNullOrEmpty(folder) && (path + "\\").Replace('/', '\\').StartsWith(folder.Replace('/', '\\'), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The destination profile of the migration mapping file: how profile values are carried
    /// and the ids of the shipped tool palettes.
    /// </summary>
    public class DestProfile
    {
        public ToolPaletteIDs ToolPaletteIDs;
        public TransRule[] TransRule;

        /// <summary>
        /// Reads the mapping file; throws FileNotFoundException when it is missing.
        /// </summary>
        public static DestProfile Load(string mappingFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(mappingFile);
            XmlElement root = doc.DocumentElement;
            var rules = new List<TransRule>();
            foreach (XmlElement e in root.SelectNodes("TransRule"))
            {
                rules.Add(new TransRule
                {
                    SrcRegKey = e.GetAttribute("SrcRegKey"),
                    DefaultLocation = e.HasAttribute("DefaultLocation") ? e.GetAttribute("DefaultLocation") : null,
                    Files = e.GetAttribute("Files"),
                    Pack = e.GetAttribute("Pack"),
                });
            }
            var ids = new List<ToolPaletteID>();
            foreach (XmlElement e in root.SelectNodes("ToolPaletteIDs/Item"))
            {
                ids.Add(new ToolPaletteID { ID = e.GetAttribute("ID").ToUpperInvariant() });
            }
            return new DestProfile
            {
                TransRule = rules.ToArray(),
                ToolPaletteIDs = new ToolPaletteIDs { Item = ids.ToArray() },
            };
        }

        /// <summary>
        /// The rule of a profile value ("General\TemplatePath"), or null.
        /// </summary>
        public TransRule FindRule(string srcRegKey)
        {
            foreach (TransRule rule in TransRule)
            {
                if (string.Equals(rule.SrcRegKey, srcRegKey, StringComparison.OrdinalIgnoreCase))
                {
                    return rule;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The ids of the shipped tool palettes.
    /// </summary>
    public class ToolPaletteIDs
    {
        public ToolPaletteID[] Item;
    }

    /// <summary>
    /// One shipped tool palette.
    /// </summary>
    public class ToolPaletteID
    {
        /// <summary>The palette id in upper case.</summary>
        public string ID;
    }

    /// <summary>
    /// How a profile value is carried: SrcRegKey names it below the profile key
    /// ("General\TemplatePath"); DefaultLocation is its default path, written with folder
    /// variables; a value at the source's default becomes the destination's default. Files names
    /// the kind of files the value points at (Template, Plot, Shape): when those files are not
    /// migrated the destination keeps its value. Pack (Folder or File) makes export pack what the
    /// value names.
    /// </summary>
    public class TransRule
    {
        public string SrcRegKey;
        public string DefaultLocation;
        public string Files;
        public string Pack;
    }

    /// <summary>
    /// A registry key with its values and sub-keys as XML: Key elements (attribute Name) holding
    /// Value elements (attributes Name and Kind; the data as text, a multi-string as String
    /// children, binary data in base64).
    /// </summary>
    internal static class RegistryTree
    {
        public const string KeyElement = "Key";
        public const string ValueElement = "Value";
        public const string NameAttribute = "Name";

        /// <summary>
        /// The key and everything below it as a Key element.
        /// </summary>
        public static XmlElement Read(RegistryKey key, string name, XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(KeyElement);
            element.SetAttribute(NameAttribute, name);
            foreach (string valueName in key.GetValueNames())
            {
                RegistryValueKind kind = key.GetValueKind(valueName);
                object data = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                XmlElement value = doc.CreateElement(ValueElement);
                value.SetAttribute(NameAttribute, valueName);
                value.SetAttribute("Kind", kind.ToString());
                if (data is string[] strings)
                {
                    foreach (string s in strings)
                    {
                        value.AppendChild(doc.CreateElement("String")).InnerText = s;
                    }
                }
                else if (data is byte[] bytes)
                {
                    value.InnerText = Convert.ToBase64String(bytes);
                }
                else if (data != null)
                {
                    value.InnerText = Convert.ToString(data, System.Globalization.CultureInfo.InvariantCulture);
                }
                element.AppendChild(value);
            }
            foreach (string subKeyName in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                {
                    if (subKey != null)
                    {
                        element.AppendChild(Read(subKey, subKeyName, doc));
                    }
                }
            }
            return element;
        }

        /// <summary>
        /// Writes the values and sub-keys of a Key element into the key. translate gets the key
        /// path below the top key, the value name and a string of the value, and returns the
        /// string to write, or null to leave the value as it is.
        /// </summary>
        public static void Write(XmlElement element, RegistryKey key, string relativeKey, Func<string, string, string, string> translate)
        {
            foreach (XmlElement value in element.SelectNodes(ValueElement))
            {
                string name = value.GetAttribute(NameAttribute);
                RegistryValueKind kind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), value.GetAttribute("Kind"));
                object data;
                switch (kind)
                {
                    case RegistryValueKind.DWord:
                        data = int.Parse(value.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case RegistryValueKind.QWord:
                        data = long.Parse(value.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case RegistryValueKind.Binary:
                        data = Convert.FromBase64String(value.InnerText);
                        break;
                    case RegistryValueKind.MultiString:
                        var strings = new List<string>();
                        foreach (XmlElement s in value.SelectNodes("String"))
                        {
                            string text = translate(relativeKey, name, s.InnerText);
                            if (text == null)
                            {
                                strings = null;
                                break;
                            }
                            strings.Add(text);
                        }
                        data = strings == null ? null : strings.ToArray();
                        break;
                    default:
                        data = translate(relativeKey, name, value.InnerText);
                        kind = kind == RegistryValueKind.ExpandString ? kind : RegistryValueKind.String;
                        break;
                }
                if (data != null)
                {
                    key.SetValue(name, data, kind);
                }
            }
            foreach (XmlElement subElement in element.SelectNodes(KeyElement))
            {
                string subName = subElement.GetAttribute(NameAttribute);
                using (RegistryKey subKey = key.CreateSubKey(subName))
                {
                    Write(subElement, subKey, relativeKey.Length == 0 ? subName : relativeKey + "\\" + subName, translate);
                }
            }
        }

        /// <summary>
        /// The texts of a value ("General\ACAD", below each profile) in every profile.
        /// </summary>
        public static IEnumerable<string> FindValues(XmlElement profiles, string path)
        {
            string[] parts = path.Split('\\');
            foreach (XmlElement profile in profiles.SelectNodes(KeyElement))
            {
                XmlElement element = profile;
                for (int i = 0; element != null && i < parts.Length - 1; i++)
                {
                    element = FindChild(element, KeyElement, parts[i]);
                }
                XmlElement value = element == null ? null : FindChild(element, ValueElement, parts[parts.Length - 1]);
                if (value != null)
                {
                    yield return value.InnerText;
                }
            }
        }

        private static XmlElement FindChild(XmlElement parent, string elementName, string name)
        {
            foreach (XmlElement child in parent.SelectNodes(elementName))
            {
                if (string.Equals(child.GetAttribute(NameAttribute), name, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
            return null;
        }
    }
}
