// The tool palettes' part of the host installation stand-in: each release's palette catalogs
// (.atc files in the plain XML of the catalog library stand-in) and the profile values naming
// their folders, the newer release's shipped palettes in its install UserDataCache, and in the
// older release a palette the user made and a user change to a shipped palette.
using System.IO;

namespace HostInstall
{
    public partial class HostLayout
    {
        /// <summary>The shipped tool palette catalog.</summary>
        public const string PaletteCatalogId = "74C0789D-1888-40C8-B04D-7D9A54708115";
        /// <summary>The shipped "Draw" palette; the user changed it in the older release.</summary>
        public const string DrawPaletteId = "B1F8C731-CF4A-45C1-808C-5EA32A035AE4";
        /// <summary>The shipped "Line" tool; the user changed its color in the older release.</summary>
        public const string LineToolId = "D2AAF5AC-D996-4D4F-8ACA-D5D8908E0170";
        /// <summary>The shipped "Circle" tool; the newer release updated it.</summary>
        public const string CircleToolId = "B66CF269-07FE-4A26-8269-CE4E5E99269D";
        /// <summary>The shipped "Arc" tool; the user removed it in the older release.</summary>
        public const string ArcToolId = "6C97C2AB-FA75-4389-A063-5D4F62D07459";
        /// <summary>The "Polygon" tool, new in the newer release.</summary>
        public const string PolygonToolId = "1B8CF9B2-AD65-4062-96EF-813AD15587A7";
        /// <summary>The shipped "Annotate" palette.</summary>
        public const string AnnotatePaletteId = "05DDEEE9-AEF9-44E1-A8F2-7D7F67E486B7";
        /// <summary>The shipped "Text" tool.</summary>
        public const string TextToolId = "72E7F64C-8309-4B59-98F7-64E85610F86F";
        /// <summary>The shipped author palette catalog.</summary>
        public const string AuthorCatalogId = "BF2034D3-A911-4BAF-A113-88D3ADAEFDA5";
        /// <summary>The shipped "Blocks" author palette.</summary>
        public const string BlocksPaletteId = "812904E6-8F15-4192-80E2-153F96D73509";
        /// <summary>The shipped "Door" author tool.</summary>
        public const string DoorToolId = "6F6CA151-32D8-4038-9E5A-0BD856C51E2F";
        /// <summary>The catalog the user made in the older release.</summary>
        public const string UserCatalogId = "C4086F94-B5E5-4A69-8F40-E967C17F3166";
        /// <summary>The palette the user made in the older release.</summary>
        public const string UserPaletteId = "159E239F-DEDB-4DF7-84EA-0EEE1A777CCD";
        /// <summary>The tool on the user's palette.</summary>
        public const string UserToolId = "65C20A96-91AE-499C-82E1-F0ECCF4D35EA";

        /// <summary>File of the shipped tool palette catalog in a palette folder.</summary>
        public const string PaletteCatalogFile = "SamplePalettes.atc";
        /// <summary>File of the user's catalog in <see cref="UserPaletteFolder"/>.</summary>
        public const string UserCatalogFile = "MyPalettes.atc";

        /// <summary>The folder outside the releases where the user keeps the palettes made in the older release.</summary>
        public string UserPaletteFolder => Path.Combine(Root, "Documents", "My Palettes");

        partial void AddPaletteFiles()
        {
            foreach (Release r in new[] { Older, Newer })
            {
                string support = Path.Combine(r.RoamingDir, "Support");
                string toolPalettes = Path.Combine(support, "ToolPalette");
                string authorPalettes = Path.Combine(support, "AuthorPalette");
                string general = r.ProfileKey + @"\General";
                SetUserValue(r, general, "ToolPalettePath", r == Older ? toolPalettes + ";" + UserPaletteFolder : toolPalettes);
                SetUserValue(r, general, "AuthorPalettePath", authorPalettes);
                SetUserValue(r, general, "RegisteredToolsPath", Path.Combine(support, "RegisteredTools"));
                Directory.CreateDirectory(Path.Combine(support, "RegisteredTools"));
                WriteShippedPalettes(r, toolPalettes, authorPalettes);
            }
            // The older release's second profile uses the shipped palettes only.
            string second = @"Profiles\" + SecondProfile + @"\General";
            string olderSupport = Path.Combine(Older.RoamingDir, "Support");
            SetUserValue(Older, second, "ToolPalettePath", Path.Combine(olderSupport, "ToolPalette"));
            SetUserValue(Older, second, "AuthorPalettePath", Path.Combine(olderSupport, "AuthorPalette"));
            SetUserValue(Older, second, "RegisteredToolsPath", Path.Combine(olderSupport, "RegisteredTools"));
            // The newer release copies these to the user's roaming folder on its first start.
            string cache = Path.Combine(Newer.InstallDir, "UserDataCache", "Support");
            WriteShippedPalettes(Newer, Path.Combine(cache, "ToolPalette"), Path.Combine(cache, "AuthorPalette"));

            // The older release as the user left it: the Line tool recolored and the Arc tool
            // removed from the shipped Draw palette, and a palette of the user's own.
            string older = Path.Combine(Older.RoamingDir, "Support", "ToolPalette");
            WriteFile(Path.Combine(older, "Palettes", "Draw.atc"),
                Item("Palette", DrawPaletteId, "24.0.0", true, "name=\"Draw\"",
                    Item("Tool", LineToolId, "24.0.0", true, "name=\"Line\" command=\"_line\" color=\"Red\""),
                    Item("Tool", CircleToolId, "24.0.0", false, "name=\"Circle\" command=\"_circle\"")));
            WriteFile(Path.Combine(UserPaletteFolder, UserCatalogFile),
                Item("Catalog", UserCatalogId, "24.0.0", true, "name=\"My Palettes\"", Link("Palettes/MyTools.atc")));
            WriteFile(Path.Combine(UserPaletteFolder, "Palettes", "MyTools.atc"),
                Item("Palette", UserPaletteId, "24.0.0", true, "name=\"My Tools\"",
                    Item("Tool", UserToolId, "24.0.0", true, "name=\"Wall Line\" command=\"_line\" layer=\"Walls\"")));
        }

        /// <summary>The palettes a release ships, as laid out in its tool and author palette folders.</summary>
        static void WriteShippedPalettes(Release r, string toolPalettes, string authorPalettes)
        {
            bool newer = r.Name == "R25.0";
            string release = newer ? "25.0.0" : "24.0.0";
            WriteFile(Path.Combine(toolPalettes, PaletteCatalogFile),
                Item("Catalog", PaletteCatalogId, release, false, "name=\"Sample Palettes\"",
                    Link("Palettes/Draw.atc"), Link("Palettes/Annotate.atc")));
            WriteFile(Path.Combine(toolPalettes, "Palettes", "Draw.atc"),
                Item("Palette", DrawPaletteId, release, false, "name=\"Draw\"",
                    Item("Tool", LineToolId, "24.0.0", false, "name=\"Line\" command=\"_line\" color=\"ByLayer\""),
                    newer
                        ? Item("Tool", CircleToolId, "25.0.0", false, "name=\"Circle\" command=\"_circle\" description=\"Circle by center and radius\"")
                        : Item("Tool", CircleToolId, "24.0.0", false, "name=\"Circle\" command=\"_circle\""),
                    Item("Tool", ArcToolId, "24.0.0", false, "name=\"Arc\" command=\"_arc\""),
                    newer ? Item("Tool", PolygonToolId, "25.0.0", false, "name=\"Polygon\" command=\"_polygon\"") : ""));
            WriteFile(Path.Combine(toolPalettes, "Palettes", "Annotate.atc"),
                Item("Palette", AnnotatePaletteId, "24.0.0", false, "name=\"Annotate\"",
                    Item("Tool", TextToolId, "24.0.0", false, "name=\"Text\" command=\"_mtext\"")));
            WriteFile(Path.Combine(authorPalettes, "AuthorPalettes.atc"),
                Item("Catalog", AuthorCatalogId, release, false, "name=\"Author Palettes\"", Link("Palettes/Blocks.atc")));
            WriteFile(Path.Combine(authorPalettes, "Palettes", "Blocks.atc"),
                Item("Palette", BlocksPaletteId, "24.0.0", false, "name=\"Blocks\"",
                    Item("Tool", DoorToolId, "24.0.0", false, "name=\"Door\" command=\"_insert\"")));
        }

        /// <summary>A catalog item element with its children.</summary>
        static string Item(string kind, string id, string revision, bool userModified, string properties, params string[] children)
        {
            string head = string.Format("<{0} id=\"{1}\" revision=\"{2}\" userModified=\"{3}\" {4}", kind, id, revision, userModified ? "true" : "false", properties);
            return children.Length == 0 ? head + " />\n" : head + ">\n" + string.Concat(children) + "</" + kind + ">\n";
        }

        /// <summary>A link to a child stored in its own file.</summary>
        static string Link(string url)
        {
            return "<Link url=\"" + url + "\" />\n";
        }
    }
}
