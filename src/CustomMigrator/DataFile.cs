using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// The migration data file of a settings package: product facts, source variables,
    /// culture, profiles, loose files and material libraries. Plain XML:
    /// MigrationData (attribute Culture) holding Product (one attribute per fact),
    /// SourceVariables/Variable (Name, Value), Profiles (see ProfileMigrator),
    /// LooseFiles/File and MaterialLibraries/File.
    /// </summary>
    public class DataFile
    {
        private const string RootElement = "MigrationData";
        private const string ProductElement = "Product";
        private const string VariablesElement = "SourceVariables";
        private const string ProfilesElement = "Profiles";
        private const string LooseFilesElement = "LooseFiles";
        private const string MaterialLibrariesElement = "MaterialLibraries";

        private readonly XmlDocument m_doc = new XmlDocument();

        /// <summary>
        /// Reads the data file when it exists, else starts an empty one under this culture.
        /// </summary>
        public DataFile(string fileName)
        {
            FileName = fileName;
            LooseFiles = new StringCollection();
            MaterialLibraryFiles = new StringCollection();
            SourceVariables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(fileName))
            {
                m_doc.Load(fileName);
                if (m_doc.DocumentElement == null || m_doc.DocumentElement.Name != RootElement)
                {
                    throw new InvalidDataException("Not a migration data file: " + fileName);
                }
                Culture = m_doc.DocumentElement.GetAttribute("Culture");
                ReadFiles(LooseFilesElement, LooseFiles);
                ReadFiles(MaterialLibrariesElement, MaterialLibraryFiles);
                foreach (XmlElement variable in m_doc.DocumentElement.SelectNodes(VariablesElement + "/Variable"))
                {
                    SourceVariables[variable.GetAttribute("Name")] = variable.GetAttribute("Value");
                }
            }
            else
            {
                m_doc.AppendChild(m_doc.CreateElement(RootElement));
                Culture = CultureInfo.CurrentCulture.Name;
            }
        }

        public string FileName { get; private set; }

        /// <summary>
        /// The culture name the package was exported under.
        /// </summary>
        public string Culture { get; private set; }

        /// <summary>
        /// The files packed under their own path, copied back to the translated path on import.
        /// </summary>
        public StringCollection LooseFiles { get; private set; }

        /// <summary>
        /// The material library files packed under their own path.
        /// </summary>
        public StringCollection MaterialLibraryFiles { get; private set; }

        /// <summary>
        /// The folder variables of the product the package was exported from.
        /// </summary>
        public Dictionary<string, string> SourceVariables { get; private set; }

        /// <summary>
        /// The profiles of the package (Key elements), or null when it holds none.
        /// </summary>
        public XmlElement Profiles
        {
            get { return m_doc.DocumentElement.SelectSingleNode(ProfilesElement) as XmlElement; }
        }

        /// <summary>
        /// Replaces the profiles of the package by an empty Profiles element and returns it.
        /// </summary>
        public XmlElement CreateProfiles()
        {
            return ReplaceElement(ProfilesElement);
        }

        /// <summary>
        /// Records the product facts.
        /// </summary>
        public void SetProductInfo(ProductInfo product)
        {
            XmlElement element = ReplaceElement(ProductElement);
            SetFact(element, "Product", product.m_product);
            SetFact(element, "Version", product.m_version);
            SetFact(element, "DVersion", product.m_dVersion.ToString("R", CultureInfo.InvariantCulture));
            SetFact(element, "ProductId", product.m_productId);
            SetFact(element, "ProductTag", product.m_productTag);
            SetFact(element, "ProductTagId", product.m_productTagId);
            SetFact(element, "ProductName", product.m_productName);
            SetFact(element, "DisplayName", product.m_displayName);
            SetFact(element, "LanguageTag", product.m_languageTag);
            SetFact(element, "LanguageFolder", product.m_languagefolder);
            SetFact(element, "RegRootKey", product.m_regRootKey);
        }

        /// <summary>
        /// A product fact recorded by SetProductInfo, or null.
        /// </summary>
        public string GetProductFact(string name)
        {
            XmlElement element = m_doc.DocumentElement.SelectSingleNode(ProductElement) as XmlElement;
            return element != null && element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        /// <summary>
        /// Records the folder variables of the exported product.
        /// </summary>
        public void SetSourceVariables(EnvVars envVars)
        {
            SourceVariables.Clear();
            foreach (KeyValuePair<string, string> variable in envVars)
            {
                SourceVariables[variable.Key] = variable.Value;
            }
        }

        /// <summary>
        /// Writes the data file.
        /// </summary>
        public void Save()
        {
            XmlElement root = m_doc.DocumentElement;
            root.SetAttribute("Culture", Culture ?? string.Empty);
            XmlElement variables = ReplaceElement(VariablesElement);
            foreach (KeyValuePair<string, string> pair in SourceVariables)
            {
                XmlElement variable = m_doc.CreateElement("Variable");
                variable.SetAttribute("Name", pair.Key);
                variable.SetAttribute("Value", pair.Value ?? string.Empty);
                variables.AppendChild(variable);
            }
            WriteFiles(LooseFilesElement, LooseFiles);
            WriteFiles(MaterialLibrariesElement, MaterialLibraryFiles);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
            m_doc.Save(FileName);
        }

        private static void SetFact(XmlElement element, string name, string value)
        {
            if (value != null)
            {
                element.SetAttribute(name, value);
            }
        }

        private XmlElement ReplaceElement(string name)
        {
            XmlElement old = m_doc.DocumentElement.SelectSingleNode(name) as XmlElement;
            XmlElement element = m_doc.CreateElement(name);
            if (old != null)
            {
                m_doc.DocumentElement.ReplaceChild(element, old);
            }
            else
            {
                m_doc.DocumentElement.AppendChild(element);
            }
            return element;
        }

        private void ReadFiles(string name, StringCollection files)
        {
            foreach (XmlElement file in m_doc.DocumentElement.SelectNodes(name + "/File"))
            {
                files.Add(file.InnerText);
            }
        }

        private void WriteFiles(string name, StringCollection files)
        {
            XmlElement element = ReplaceElement(name);
            var written = new StringCollection();
            foreach (string file in files)
            {
                if (!written.Contains(file, true))
                {
                    written.Add(file);
                    element.AppendChild(m_doc.CreateElement("File")).InnerText = file;
                }
            }
        }
    }
}
