using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.CustomMigrator;
using Microsoft.Win32;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Finds how the user customized an installed release, for the usage data: the user's files
    /// in the release's roaming Support folder are compared with the copies the release ships in
    /// its install folder's UserDataCache\Support folder.
    /// </summary>
    internal static class UserCustomization
    {
        /// <summary>
        /// Fills the customization facts of the release: its version text, its number of
        /// profiles, and whether the user changed its command aliases, line types, hatch
        /// patterns and main customization file or added line type and hatch pattern files.
        /// A file that either side lacks counts as unchanged.
        /// </summary>
        internal static void CheckAllCustomization(ProductInfo product, DAPCustomizationInfo info)
        {
            info.ProductInfo = product;
            info.AcadVersion = product.m_productName.Split('-')[0].Trim();

            using (RegistryKey profiles = Registry.CurrentUser.OpenSubKey(product.m_regRootKey.StripWOWFromCURegKey() + @"\Profiles"))
            {
                if (profiles != null)
                {
                    info.ProfilesNumber = profiles.SubKeyCount;
                }
            }

            string roamingRoot = MigUtil.GetRoamableRootFolder(product.m_regRootKey);
            if (string.IsNullOrEmpty(roamingRoot) || string.IsNullOrEmpty(product.m_installDir))
            {
                return;
            }
            string userDir = Path.Combine(roamingRoot, "Support");
            string shippedDir = Path.Combine(product.m_installDir, "UserDataCache", "Support");
            string id = product.m_productId.ToLowerInvariant();

            info.PgpMigrated = FileChanged(userDir, shippedDir, id + ".pgp");
            info.LineMigrated = FileChanged(userDir, shippedDir, id + ".lin") || FileChanged(userDir, shippedDir, id + "iso.lin");
            info.HatchMigrated = FileChanged(userDir, shippedDir, id + ".pat") || FileChanged(userDir, shippedDir, id + "iso.pat");
            info.UserLineMigrated = HasUnshippedFiles(userDir, shippedDir, "*.lin");
            info.UserHatchMigrated = HasUnshippedFiles(userDir, shippedDir, "*.pat");

            string cuix = id + CustomizationSection.EXTENSION_OPC;
            info.MainCuixMigrated = FileChanged(userDir, shippedDir, cuix);
            if (info.MainCuixMigrated)
            {
                CheckMainCustomizationFile(Path.Combine(userDir, cuix), Path.Combine(shippedDir, cuix), info);
            }
        }

        /// <summary>
        /// Compares the workspaces, ribbon and toolbars of the user's main customization file with
        /// the shipped one. A file that cannot be read leaves them unchanged, so that it does not
        /// keep the other facts from being sent.
        /// </summary>
        private static void CheckMainCustomizationFile(string userFile, string shippedFile, DAPCustomizationInfo info)
        {
            CustomizationSection user;
            CustomizationSection shipped;
            try
            {
                user = new CustomizationSection(userFile);
                shipped = new CustomizationSection(shippedFile);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                return;
            }
            info.MainCuixWorkspaceMigrated = ElementsChanged(user.MenuGroup.Workspaces, shipped.MenuGroup.Workspaces);
            RibbonRoot userRibbon = user.MenuGroup.RibbonRoot;
            RibbonRoot shippedRibbon = shipped.MenuGroup.RibbonRoot;
            info.MainCuixRibbonMigrated = ElementsChanged(userRibbon.RibbonTabSources, shippedRibbon.RibbonTabSources)
                || ElementsChanged(userRibbon.RibbonPanelSources, shippedRibbon.RibbonPanelSources)
                || ElementsChanged(userRibbon.RibbonTabSelectors, shippedRibbon.RibbonTabSelectors);
            info.MainCuixToolBarMigrated = ElementsChanged(user.MenuGroup.Toolbars, shipped.MenuGroup.Toolbars);
        }

        /// <summary>
        /// Whether both folders hold the file and its lines differ.
        /// </summary>
        private static bool FileChanged(string userDir, string shippedDir, string fileName)
        {
            string userFile = Path.Combine(userDir, fileName);
            string shippedFile = Path.Combine(shippedDir, fileName);
            if (!File.Exists(userFile) || !File.Exists(shippedFile))
            {
                return false;
            }
            return !File.ReadAllLines(userFile).SequenceEqual(File.ReadAllLines(shippedFile));
        }

        /// <summary>
        /// Whether the user folder holds a file of the pattern that the release does not ship.
        /// </summary>
        private static bool HasUnshippedFiles(string userDir, string shippedDir, string pattern)
        {
            if (!Directory.Exists(userDir) || !Directory.Exists(shippedDir))
            {
                return false;
            }
            return Directory.GetFiles(userDir, pattern)
                .Any(file => !File.Exists(Path.Combine(shippedDir, Path.GetFileName(file))));
        }

        /// <summary>
        /// Whether the user's elements differ from the shipped ones: an element added or removed
        /// (by id), or one the user modified, itself or below it.
        /// </summary>
        private static bool ElementsChanged(IEnumerable user, IEnumerable shipped)
        {
            HashSet<string> shippedIds = new HashSet<string>();
            foreach (CustomizationElement element in shipped)
            {
                shippedIds.Add(element.ElementID);
            }
            int count = 0;
            foreach (CustomizationElement element in user)
            {
                count++;
                if (!shippedIds.Contains(element.ElementID) || UserModified(element))
                {
                    return true;
                }
            }
            return count != shippedIds.Count;
        }

        private static bool UserModified(ElementBase element)
        {
            VersionableElement versionable = element as VersionableElement;
            if (versionable != null && versionable.UserModified())
            {
                return true;
            }
            CustomizationCollection children = element.AsContainer();
            if (children != null)
            {
                foreach (object child in children)
                {
                    ElementBase childElement = child as ElementBase;
                    if (childElement != null && UserModified(childElement))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
