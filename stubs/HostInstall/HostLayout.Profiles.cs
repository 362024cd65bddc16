// The release migration's part of the host installation stand-in: a second profile and the menu
// settings of the older release's profiles, the profile storage files, and a pre-customization-
// file release whose profile loads legacy menus (.mnu).
using System.IO;

namespace HostInstall
{
    public partial class HostLayout
    {
        /// <summary>The older release's second profile.</summary>
        public const string SecondProfile = "Drafting";
        /// <summary>Menu group of the pre-customization-file release's main legacy menu.</summary>
        private const string LegacyMenuGroup = "LEGACY";
        /// <summary>Menu group of its partial legacy menu.</summary>
        public const string LegacyPartialGroup = "MYTOOLS";

        private Release m_preCui;

        /// <summary>
        /// A release older than the customization (.cuix) files, with legacy menus (.mnu).
        /// </summary>
        public Release PreCui
        {
            get { return m_preCui ?? (m_preCui = new Release(Root, "R16.0", ProductKey + @"\R16.0\ACAD-1001:409", "Host 2004")); }
        }

        /// <summary>The main customization file of a release's roaming support folder.</summary>
        public static string MainCuiFile(Release r)
        {
            return Path.Combine(r.RoamingDir, "Support", "acad.cuix");
        }

        /// <summary>The enterprise customization file the older release's profiles load.</summary>
        public string EnterpriseCuiFile
        {
            get { return Path.Combine(Root, "Enterprise", "enterprise.cuix"); }
        }

        /// <summary>
        /// The profile storage file of a profile ('_' for the characters a folder name cannot hold).
        /// </summary>
        public static string ProfileStorageFile(Release r, string profile)
        {
            foreach (char c in "<>:\"|?*")
                profile = profile.Replace(c, '_');
            return Path.Combine(r.RoamingDir, "Support", "Profiles", profile, "Profile.aws");
        }

        partial void AddProfileAndMenuFiles()
        {
            foreach (string profile in new[] { Older.Profile, SecondProfile })
            {
                string key = @"Profiles\" + profile;
                SetUserValue(Older, key + @"\General", "ACAD", Path.Combine(Older.RoamingDir, "Support"));
                SetUserValue(Older, key + @"\General", "CursorSize", profile == SecondProfile ? 100 : 5);
                SetUserValue(Older, key + @"\General Configuration", "MenuFile", MainCuiFile(Older));
                SetUserValue(Older, key + @"\General Configuration", "EnterpriseMenuFile", EnterpriseCuiFile);
                SetUserValue(Older, key + @"\Menus", "Group1", "ACAD " + MainCuiFile(Older));
                SetUserValue(Older, key + @"\Menus", "Group2", "CUSTOM " + Path.Combine(Older.RoamingDir, "Support", "custom.cuix"));
                WriteFile(ProfileStorageFile(Older, profile),
                    "<ProfileStorage>\n  <Properties>\n    <Property Name=\"GripColor\" Value=\"" + (profile == SecondProfile ? "red" : "blue") + "\" />\n  </Properties>\n"
                    + "  <ToolPaletteGroups>\n    <Group Name=\"My Group\" />\n  </ToolPaletteGroups>\n</ProfileStorage>\n");
            }
            // The shipped profile storage file the newer release gives a new profile.
            WriteFile(Path.Combine(Newer.InstallDir, "Support", "Profile.aws"),
                "<ProfileStorage>\n  <Properties>\n    <Property Name=\"GripColor\" Value=\"green\" />\n    <Property Name=\"Theme\" Value=\"dark\" />\n  </Properties>\n</ProfileStorage>\n");
            // The partial customization file the older profiles list in Menus.
            WriteFile(Path.Combine(Older.RoamingDir, "Support", "custom.cuix"),
                "<CustomizationSection>\n  <MenuGroup Name=\"CUSTOM\">\n    <PartialCuiFiles />\n  </MenuGroup>\n</CustomizationSection>\n");
            if (!File.Exists(EnterpriseCuiFile))
            {
                WriteFile(EnterpriseCuiFile, "<CustomizationSection>\n  <MenuGroup Name=\"ENTERPRISE\">\n    <PartialCuiFiles />\n  </MenuGroup>\n</CustomizationSection>\n");
            }

            AddRelease(PreCui);
            string legacySupport = Path.Combine(PreCui.RoamingDir, "Support");
            // A legacy main menu is named without extension; the partial menu is listed in Menus.
            SetUserValue(PreCui, PreCui.ProfileKey + @"\General Configuration", "MenuFile", Path.Combine(legacySupport, "legacy"));
            SetUserValue(PreCui, PreCui.ProfileKey + @"\Menus", "Group1", LegacyPartialGroup + " " + Path.Combine(legacySupport, "mytools.mnu"));
            WriteFile(Path.Combine(legacySupport, "legacy.mnu"),
                "//\n//   Legacy main menu\n//\n***MENUGROUP=" + LegacyMenuGroup + "\n\n"
                + "***POP1\n**FILE\nID_MnFile     [&File]\nID_New        [&New...]^C^C_new\n              [--]\nID_Exit       [E&xit]^C^C_quit\n\n"
                + "***POP2\n**DRAW\nID_MnDraw     [&Draw]\nID_Line       [&Line]^C^C_line\nID_Circle     [&Circle]^C^C_circle\n\n"
                + "***TOOLBARS\n**TB_DRAW\nID_TbDraw     [_Toolbar(\"Draw\", _Left, _Show, 0, 0, 1)]\n"
                + "ID_Line       [_Button(\"Line\", \"ICON_16_LINE\", \"ICON_32_LINE\")]^C^C_line\n\n"
                + "***HELPSTRINGS\nID_Line       [Creates straight line segments]\n");
            WriteFile(Path.Combine(legacySupport, "mytools.mnu"),
                "***MENUGROUP=" + LegacyPartialGroup + "\n\n***POP1\n**MYTOOLS\nID_MyTools    [My &Tools]\nID_MyBlock    [Insert my &block]^C^C_insert;myblock\n");
        }
    }
}
