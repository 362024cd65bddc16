// The usage data's part of the host installation stand-in: the copies of the user files each
// release ships, in its install folder's UserDataCache\Support, which the usage data compares the
// user's files with. They are made from the user files the other parts wrote (HostLayout.
// SupportFiles.cs, HostLayout.Customization.cs), without the user's additions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace HostInstall
{
    public partial class HostLayout
    {
        partial void AddUsageDataFiles()
        {
            foreach (Release r in new[] { Older, Newer })
            {
                string userDir = Path.Combine(r.RoamingDir, "Support");
                string shippedDir = Path.Combine(r.InstallDir, "UserDataCache", "Support");
                Directory.CreateDirectory(shippedDir);
                foreach (string name in new[] { "acad.lin", "acadiso.lin" })
                    WriteShipped(userDir, shippedDir, name, text => WithoutEntry(text, "*" + UserLineType + ",", true));
                foreach (string name in new[] { "acad.pat", "acadiso.pat" })
                    WriteShipped(userDir, shippedDir, name, text => WithoutEntry(text, "*" + UserHatchPattern + ",", true));
                WriteShipped(userDir, shippedDir, "acad.pgp", text => WithoutEntry(text, UserAlias + ",", false));
                string cuix = Path.Combine(userDir, "acad.cuix");
                if (File.Exists(cuix))
                {
                    ShippedCustomizationFile(cuix).Save(Path.Combine(shippedDir, "acad.cuix"));
                }
            }
        }

        /// <summary>Writes the shipped copy of a user file there is, made by <paramref name="shipped"/>.</summary>
        static void WriteShipped(string userDir, string shippedDir, string name, Func<string, string> shipped)
        {
            string userFile = Path.Combine(userDir, name);
            if (File.Exists(userFile))
            {
                File.WriteAllText(Path.Combine(shippedDir, name), shipped(File.ReadAllText(userFile)));
            }
        }

        /// <summary>
        /// The text without the line starting with <paramref name="header"/> (ignoring case) and,
        /// for a line type or hatch pattern, its definition lines below it.
        /// </summary>
        static string WithoutEntry(string text, string header, bool withDefinition)
        {
            List<string> lines = text.Split('\n').ToList();
            int start = lines.FindIndex(line => line.StartsWith(header, StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                return text;
            }
            int end = start + 1;
            while (withDefinition && end < lines.Count && lines[end].Length > 0 && lines[end][0] != '*' && lines[end][0] != ';')
            {
                end++;
            }
            lines.RemoveRange(start, end - start);
            return string.Join("\n", lines);
        }

        /// <summary>
        /// The main customization file as shipped: an element the user modified is dropped when
        /// nothing shipped is left below it (the user added it), else kept without the mark.
        /// </summary>
        static XDocument ShippedCustomizationFile(string userFile)
        {
            XDocument doc = XDocument.Load(userFile);
            // Document order reversed: an element comes after everything below it.
            foreach (XElement x in doc.Descendants().Where(IsUserModified).Reverse().ToList())
            {
                if (x.Descendants().Any(d => !IsUserModified(d)))
                {
                    x.Attribute("UserModified").Remove();
                }
                else
                {
                    x.Remove();
                }
            }
            return doc;
        }

        static bool IsUserModified(XElement x)
        {
            return (string)x.Attribute("UserModified") == "true";
        }
    }
}
