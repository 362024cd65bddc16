// Stands in for the host program's installation (the host itself is not rebuilt): lays out,
// under a given folder and in the registry, an older and a newer installed release of the host
// as the program reads them. Other parts (HostLayout.<Part>.cs) add the files their jobs need.
using System;
using System.IO;
using Microsoft.Win32;

namespace HostInstall
{
    /// <summary>One installed release of the host: its registry root and folders.</summary>
    public class Release
    {
        /// <summary>Release number, e.g. "R25.0".</summary>
        public string Name;
        /// <summary>Product root key under HKLM and HKCU.</summary>
        public string RegRoot;
        /// <summary>Product display name, e.g. "Host 2025".</summary>
        public string ProductName;
        /// <summary>Install folder.</summary>
        public string InstallDir;
        /// <summary>Roaming user folder.</summary>
        public string RoamingDir;
        /// <summary>Local user folder.</summary>
        public string LocalDir;
        /// <summary>All-users folder.</summary>
        public string AllUsersDir;
        /// <summary>Name of the current (only) user profile.</summary>
        public string Profile = "<<Unnamed Profile>>";

        /// <summary>Profile key relative to <see cref="RegRoot"/>.</summary>
        public string ProfileKey => @"Profiles\" + Profile;

        /// <summary>Makes a release laid out under <paramref name="root"/>.</summary>
        public Release(string root, string name, string regRoot, string productName)
        {
            Name = name;
            RegRoot = regRoot;
            ProductName = productName;
            InstallDir = Path.Combine(root, "Program Files", productName);
            RoamingDir = Path.Combine(root, "AppData", "Roaming", productName, name, "enu");
            LocalDir = Path.Combine(root, "AppData", "Local", productName, name, "enu");
            AllUsersDir = Path.Combine(root, "ProgramData", productName, name, "enu");
        }
    }

    /// <summary>Lays out the releases; each job's part adds its files through the partial methods.</summary>
    public partial class HostLayout
    {
        /// <summary>Registry path of the host's releases.</summary>
        public const string ProductKey = @"Software\Autodesk\AutoCAD";

        /// <summary>The older installed release.</summary>
        public Release Older;
        /// <summary>The newer installed release.</summary>
        public Release Newer;
        /// <summary>The folder everything is laid out under.</summary>
        public string Root;

        /// <summary>Lays out the host installation under the folder given as the only argument.</summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: HostInstall <root folder>");
                return 2;
            }
            new HostLayout(Path.GetFullPath(args[0])).Run();
            return 0;
        }

        /// <summary>Makes the layout for <paramref name="root"/>.</summary>
        public HostLayout(string root)
        {
            Root = root;
            Older = new Release(root, "R24.0", ProductKey + @"\R24.0\ACAD-7101:409", "Host 2024");
            Newer = new Release(root, "R25.0", ProductKey + @"\R25.0\ACAD-8101:409", "Host 2025");
        }

        void Run()
        {
            AddRelease(Older);
            AddRelease(Newer);
            string identity = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "ProductIdentity");
            WriteIdentity(Path.Combine(identity, "default-default.ini"), Newer);
            WriteIdentity(Path.Combine(identity, "R25.0-en-US.ini"), Newer);
            WriteIdentity(Path.Combine(identity, "R24.0-en-US.ini"), Older);
            AddCustomizationFiles();
            AddExportImportFiles();
            AddResetFiles();
            AddProfileAndMenuFiles();
            AddSupportFiles();
            AddPaletteFiles();
            AddUsageDataFiles();
        }

        void AddRelease(Release r)
        {
            foreach (string dir in new[] { r.InstallDir, r.RoamingDir, r.LocalDir, r.AllUsersDir })
                Directory.CreateDirectory(Path.Combine(dir, "Support"));
            SetMachineValue(r, "", "ProductName", r.ProductName);
            SetMachineValue(r, "", "Language", "English");
            SetMachineValue(r, "", "LanguageFolder", "en-US");
            SetMachineValue(r, "", "AcadLocation", r.InstallDir);
            SetMachineValue(r, "", "AllUsersFolder", r.AllUsersDir);
            CreateUserKey(ProductKey + @"\" + r.Name);
            SetUserValue(r, "", "RoamableRootFolder", r.RoamingDir);
            SetUserValue(r, "", "LocalRootFolder", r.LocalDir);
            SetUserValue(r, "Profiles", "", r.Profile);
            SetUserValue(r, r.ProfileKey + @"\General", "ACAD", Path.Combine(r.RoamingDir, "Support"));
            CreateUserKey(r.RegRoot + @"\" + r.ProfileKey + @"\General Configuration");
            CreateUserKey(r.RegRoot + @"\" + r.ProfileKey + @"\Menus");
            SetUserValue(r, "MiniDump", "SessionStartCount", 3);
        }

        static void CreateUserKey(string path)
        {
            Registry.CurrentUser.CreateSubKey(path).Close();
        }

        static void WriteIdentity(string path, Release r)
        {
            WriteFile(path, "[Identity]\nRegistryRootKey=" + r.RegRoot + "\n");
        }

        /// <summary>Writes <paramref name="text"/> to <paramref name="path"/>, making its folder.</summary>
        public static void WriteFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>Sets a value under HKCU &lt;RegRoot&gt;\<paramref name="subKey"/> ("" for the root itself); an int is a DWORD.</summary>
        public static void SetUserValue(Release r, string subKey, string name, object value)
        {
            SetValue(Registry.CurrentUser, r, subKey, name, value);
        }

        /// <summary>Sets a value under HKLM &lt;RegRoot&gt;\<paramref name="subKey"/> ("" for the root itself); an int is a DWORD.</summary>
        public static void SetMachineValue(Release r, string subKey, string name, object value)
        {
            SetValue(Registry.LocalMachine, r, subKey, name, value);
        }

        static void SetValue(RegistryKey hive, Release r, string subKey, string name, object value)
        {
            string path = subKey.Length == 0 ? r.RegRoot : r.RegRoot + @"\" + subKey;
            using (RegistryKey key = hive.CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }

        partial void AddCustomizationFiles();
        partial void AddExportImportFiles();
        partial void AddResetFiles();
        partial void AddProfileAndMenuFiles();
        partial void AddSupportFiles();
        partial void AddPaletteFiles();
        partial void AddUsageDataFiles();
    }
}
