// The export and import's part of the host installation stand-in: what an export of the newer
// release reads and an import writes back: a user file in the roaming Support folder, the
// favorite materials library, a template in the user's documents and profile values, some of them
// paths into the release's folders.
using System;
using System.IO;

namespace HostInstall
{
    public partial class HostLayout
    {
        /// <summary>A user file in the roaming Support folder.</summary>
        public const string ExportUserFile = "MyStartup.scr";
        /// <summary>The favorite materials library below the roaming root folder.</summary>
        public const string ExportMaterialLibrary = @"Support\Materials\MyFavMatLib.adsklib";
        /// <summary>A DWORD value of the profile's General key.</summary>
        public const string ExportCursorSizeValue = "CursorSize";

        /// <summary>The user's own template, outside the release's folders (profile value QnewTemplate).</summary>
        public static string ExportTemplateFile(string home)
        {
            return Path.Combine(home, "Documents", "My Templates", "My Drawing.dwt");
        }

        partial void AddExportImportFiles()
        {
            Release r = Newer;
            string general = r.ProfileKey + @"\General";
            WriteFile(Path.Combine(r.RoamingDir, "Support", ExportUserFile), "_ZOOM _EXTENTS\n");
            WriteFile(Path.Combine(r.RoamingDir, ExportMaterialLibrary.Replace('\\', Path.DirectorySeparatorChar)), "<MaterialLibrary Name=\"My Favorites\" />\n");
            string template = ExportTemplateFile(Environment.GetEnvironmentVariable("HOME"));
            WriteFile(template, "template\n");
            SetUserValue(r, general, "QnewTemplate", template);
            SetUserValue(r, general, "TemplatePath", Path.Combine(r.LocalDir, "Template"));
            SetUserValue(r, general, "PrinterConfigDir", Path.Combine(r.RoamingDir, "Plotters"));
            SetUserValue(r, general, ExportCursorSizeValue, 25);
        }
    }
}
