using System;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Reads the default paths of the migration mapping file (its TransRule entries).
    /// </summary>
    public class MigrationProfileUtil
    {
        private readonly XDocument m_mapping;

        /// <summary>
        /// Loads the mapping file; a missing file throws FileNotFoundException.
        /// </summary>
        public MigrationProfileUtil(string mappingFile)
        {
            m_mapping = XDocument.Load(mappingFile);
        }

        /// <summary>
        /// The default path of a profile value such as "General\PrinterDescDir" (the
        /// DefaultLocation of the TransRule whose SrcRegKey names it), or null when the mapping
        /// has none.
        /// </summary>
        public string GetDefaultPath(string regKey)
        {
            XElement rule = m_mapping.Descendants()
                .Where(e => e.Name.LocalName == "TransRule")
                .FirstOrDefault(e => string.Equals(ReadField(e, "SrcRegKey"), regKey, StringComparison.OrdinalIgnoreCase));
            return rule == null ? null : ReadField(rule, "DefaultLocation");
        }

        // A field is written either as an attribute or as a child element.
        private static string ReadField(XElement element, string name)
        {
            XAttribute attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
            if (attribute != null)
            {
                return attribute.Value;
            }
            XElement child = element.Elements().FirstOrDefault(c => c.Name.LocalName == name);
            return child == null ? null : child.Value;
        }
    }
}
