/*
 * Finds installed products in the registry and turns their key paths into ProductInfo records,
 * then provides small helpers used during migration. EnumProducts scans two local-machine roots
 * through EnumAllProducts. EnumAllProducts calls GetProductInfoFromRegistryString once per version
 * key and once per product key below it, and EnumProducts stores the result in the shared static
 * InstalledProducts, which PrintInstalledProducts reads later. The extension methods forward named
 * calls to a VerticalMigratorManager and cast the untyped results. GdiplusInitializer pairs a GDI+
 * startup with its shutdown through Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ValraTro;
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.CustomMigrator
{
    class MigratorEx
    {
        /// <summary>
        /// Null until EnumProducts runs, and each run replaces the whole list rather than appending
        /// to it; PrintInstalledProducts needs it set first, or its foreach throws
        /// NullReferenceException.
        /// </summary>
        internal static IList<ProductInfo> InstalledProducts { get; set; }
        internal static void EnumProducts()
        {
            List<ProductInfo> apps = new List<ProductInfo>();
            // The full-product root is scanned before the LT root, so its entries come first in
            // the list and in the numbered message.
            EnumAllProducts(apps, @"Software\Autodesk\AutoCAD");
            EnumAllProducts(apps, @"Software\Autodesk\AutoCAD LT");
            InstalledProducts = apps;
        }

        internal static void PrintInstalledProducts()
        {
            string productList = string.Empty;
            int i = 1;
            foreach (var prodinfo in InstalledProducts)
            {
                // Each product becomes one line numbered from 1, holding version, product tag id
                // and install directory, e.g. "1. R24.0 ACAD-4101:409: C:\Prod\".
                productList = productList + i.ToString() + ". " + prodinfo.m_version + " " + prodinfo.m_productTagId + ": " + prodinfo.m_installDir + "\n";
                i++;
            }
            // No message box appears when no products were found.
            if (productList != string.Empty)
                System.Windows.Forms.MessageBox.Show(productList);
        }

        /// <summary>
        /// Returns false when the path does not match the expected layout, and on false prodInfo
        /// may already hold some fields. A path that stops at the version level fills only the
        /// product and version fields and still returns true; EnumAllProducts relies on this for
        /// its first call.
        /// </summary>
        internal static bool GetProductInfoFromRegistryString(string productReg, ProductInfo prodInfo)
        {
            try
            {
                // The split keeps at most six parts. Software\X\Y\R24.0\ACAD-4101:409 gives five,
                // so the product is Y, the version R24.0 and the product key ACAD-4101:409. A path
                // with too few parts makes the indexing below throw IndexOutOfRangeException,
                // which is caught and returns false.
                string[] productIdAll = productReg.Split(new Char[] { '\\' }, 6);

                bool isX64 = false;
                // A second segment equal to Wow6432Node, compared case-insensitively with the
                // invariant culture, shifts every later part one index to the right.
                if (String.Compare(productIdAll[1], "Wow6432Node", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    isX64 = true;

                prodInfo.m_product = isX64 ? productIdAll[3] : productIdAll[2];
                prodInfo.m_version = isX64 ? productIdAll[4] : productIdAll[3];

                string versionString = isX64 ? productIdAll[4] : productIdAll[3];
                // The first character is dropped and the rest is parsed with the invariant
                // culture, so R24.0 becomes 24.0; a non-numeric rest throws FormatException and
                // returns false.
                prodInfo.m_dVersion = Convert.ToDouble(versionString.Remove(0, 1), System.Globalization.CultureInfo.InvariantCulture);

                // Only a path that reaches a product key below the version key gets the detailed
                // fields.
                if ((!isX64 && productIdAll.GetLength(0) == 5) || (isX64 && productIdAll.GetLength(0) == 6))
                {
                    string productId = isX64 ? productIdAll[5] : productIdAll[4];
                    int index1 = productId.IndexOf('-');
                    int index2 = productId.IndexOf(':');
                    // The key needs a '-' that comes before a ':'; for ACAD-4101:409, index1 is 4
                    // and index2 is 9.
                    if ((index1 == -1) || (index2 == -1) || (index1 > index2))
                        return false;
                    prodInfo.m_productId = productId.Substring(0, index1).ToUpper();
                    string productTag = productId.Substring(index1 + 1, index2 - index1 - 1);
                    // Only the last two characters of the tag are kept, so 4101 gives 01. A tag
                    // shorter than four characters keeps just its last character behind a zero, so
                    // 12 gives 02.
                    if (productTag.Length < 4)
                        prodInfo.m_productTag = "0" + productTag[productTag.Length - 1];
                    else
                        prodInfo.m_productTag = productTag.Substring(productTag.Length - 2);
                    prodInfo.m_productName = MigUtil.GetProductName(productReg);
                    prodInfo.m_languagefolder = MigUtil.GetProductLanguageFolder(productReg);
                    // Rejects products whose id does not start with ACAD in any case, and those
                    // with no name or language folder. An id shorter than four characters makes
                    // Substring throw ArgumentOutOfRangeException, which the ArgumentException
                    // handler turns into false.
                    if (prodInfo.m_languagefolder == null || prodInfo.m_productName == string.Empty || prodInfo.m_productId.Substring(0, 4).ToUpperInvariant() != "ACAD")
                        return false;

                    // Everything after the ':' is the language tag, 409 in the example.
                    prodInfo.m_languageTag = productId.Substring(index2 + 1);
                    prodInfo.m_regRootKey = productReg;

                    prodInfo.m_installDir = MigUtil.GetAppInstallDir(productReg);
                    prodInfo.m_productTagId = productId;
                }
            }
            catch (System.ArgumentException)
            {
                return false;
            }
            catch (System.IndexOutOfRangeException)
            {
                return false;
            }
            catch (System.InvalidCastException)
            {
                return false;
            }
            catch (System.FormatException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends one ProductInfo to installedApps for each product key under each version of
        /// srcRootKey. The ProductInfo parsed from the version key alone only acts as a gate and is
        /// discarded.
        /// </summary>
        internal static void EnumAllProducts(IList<ProductInfo> installedApps, string srcRootKey)
        {
            // A missing root adds nothing.
            Microsoft.Win32.RegistryKey regkeyAutoCAD = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(srcRootKey);
            if (regkeyAutoCAD == null)
                return;

            foreach (string productReg in regkeyAutoCAD.GetSubKeyNames())
            {
                ProductInfo prodInfo = new ProductInfo();
                if (MigratorEx.GetProductInfoFromRegistryString(srcRootKey + "\\" + productReg, prodInfo))
                {
                    // A version is enumerated only when the current user also has a key for it, at
                    // the path built with MigUtil.StripWOWFromCURegKey. That key is closed at once
                    // because only its presence counts.
                    Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                        MigUtil.StripWOWFromCURegKey(srcRootKey) + "\\" + productReg);

                    if (regkey != null)
                    {
                        regkey.Close();
                        regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(srcRootKey + "\\" + productReg);
                        if (regkey == null)
                            continue;
                        foreach (string productId in regkey.GetSubKeyNames())
                        {
                            ProductInfo prodInfo1 = new ProductInfo();
                            int index1 = productId.IndexOf('-');
                            int index2 = productId.IndexOf(':');
                            // Quick filter before the full parse: the '-' must exist and the ':'
                            // must not come before it. A missing ':' gives -1, so that key is
                            // skipped too.
                            if ((index1 < 0) || (index2 < index1))
                                continue;
                            if (!MigratorEx.GetProductInfoFromRegistryString(srcRootKey + "\\" +
                                productReg + "\\" + productId, prodInfo1))
                                continue;

                            // The parse set m_regRootKey to the full product key path, so the
                            // details are read from that same key.
                            Microsoft.Win32.RegistryKey detailsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(prodInfo1.m_regRootKey);
                            if (detailsKey == null)
                                continue;
                            // Language is preferred and LangAbbrev is the fallback; if both are
                            // null, the display name stays the bare product name.
                            string langAbbrev = MigUtil.GetSafeRegString(detailsKey, "Language");
                            if (langAbbrev == null)
                                langAbbrev = MigUtil.GetSafeRegString(detailsKey, "LangAbbrev");
                            detailsKey.Close();
                            // Products with a blank name are not added.
                            if (!string.IsNullOrWhiteSpace(prodInfo1.m_productName))
                            {
                                // The language is appended only when the name does not already end
                                // with it, ignoring case. For example, Product with EN gives
                                // "Product - EN", while "Product EN" stays as it is.
                                if (langAbbrev != null &&
                                    !prodInfo1.m_productName.EndsWith(langAbbrev, StringComparison.OrdinalIgnoreCase))
                                    prodInfo1.m_displayName = prodInfo1.m_productName + " - " + langAbbrev;

                                if (string.IsNullOrEmpty(prodInfo1.m_displayName))
                                    prodInfo1.m_displayName = prodInfo1.m_productName;

                                installedApps.Add(prodInfo1);
                            }
                        }
                        regkey.Close();
                    }
                }
            }
            regkeyAutoCAD.Close();
        }
    }
}

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Each method calls a vertical migration by name through CallVerticalMigration and converts
    /// its object result.
    /// </summary>
    internal static class VerticalMigratorManagerExtensionMethods
    {
        public static bool SupportToolPaletteMigration(this VerticalMigratorManager verMgr)
        {
            object retValue = false;
            // A failed call means the feature is unsupported. On success, the result must be a
            // bool, or the cast throws InvalidCastException.
            if (!verMgr.CallVerticalMigration("SupportToolPaletteMigration", null, out retValue))
                return false;
            return (bool)retValue;
        }

        public static ToolPaletteMigrator GetToolPaletteMigrator(this VerticalMigratorManager verMgr, IFileLog logger)
        {
            object migrator = null;
            object[] args = new object[1] { logger };
            // The success flag is ignored. A failed call or a result of another type yields null
            // through the as cast, so callers must check for null.
            verMgr.CallVerticalMigration("GetToolPaletteMigrator", args, out migrator);
            return (migrator as ToolPaletteMigrator);
        }

        public static bool SupportContentCatalogMigration(this VerticalMigratorManager verMgr)
        {
            object retValue = false;
            if (!verMgr.CallVerticalMigration("SupportContentCatalogMigration", null, out retValue))
                return false;
            return (bool)retValue;
        }

        public static ToolPaletteMigrator GetContentCatalogMigrator(this VerticalMigratorManager verMgr, IFileLog logger)
        {
            object migrator = null;
            object[] args = new object[1] { logger };
            // As with GetToolPaletteMigrator, any result that is not a ToolPaletteMigrator comes
            // back as null.
            verMgr.CallVerticalMigration("GetContentCatalogMigrator", args, out migrator);
            return (migrator as ToolPaletteMigrator);
        }

        public static RibbonMigrator GetRibbonMigrator(this VerticalMigratorManager verMgr, Customization.CustomizationSection sourceCUI, Customization.CustomizationSection destCUI, IFileLog logger)
        {
            object migrator = null;
            object[] args = new object[3] { sourceCUI, destCUI, logger };
            // The source section, destination section and logger are passed in that order; a
            // result that is not a RibbonMigrator becomes null.
            verMgr.CallVerticalMigration("GetRibbonMigrator", args, out migrator);
            return (migrator as RibbonMigrator);
        }
    }

    /// <summary>
    /// Holds one GDI+ startup token. InitializeGdiplus stores it, and FinalizeGdiplus or Dispose
    /// releases it, so a using block or container keeps startup and shutdown paired.
    /// </summary>
    public class GdiplusInitializer : IDisposable
    {
        IntPtr m_gdiToken;

        [System.Runtime.InteropServices.DllImport("gdiplus.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "GdiplusStartup", ExactSpelling=true)]
        static extern Int32 GdiplusStartup( out System.IntPtr token, ref GdiplusStartupInput input, out GdiplusStartupOutput output);

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        struct GdiplusStartupInput
        {
            public int GdiplusVersion;
            public IntPtr DebugEventCallback;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
            public bool SuppressBackgroundThread;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
            public bool SuppressExternalCodecs;

            public static GdiplusStartupInput Create()
            {
                // Requests GDI+ version 1 with no debug callback, leaving the background thread
                // and external codecs enabled.
                return new GdiplusStartupInput{
                        GdiplusVersion = 1, DebugEventCallback = IntPtr.Zero,
                        SuppressBackgroundThread = false, SuppressExternalCodecs=false };
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        class GdiplusStartupOutput
        {
            public IntPtr hook = IntPtr.Zero;
            public IntPtr unhook = IntPtr.Zero;
        }

        [System.Runtime.InteropServices.DllImport("gdiplus.dll", SetLastError = true)]
        static extern void GdiplusShutdown(IntPtr token);

        [Flags]
        enum Status
        {
            Ok = 0,
            GenericError = 1,
            InvalidParameter = 2,
            OutOfMemory = 3,
            ObjectBusy = 4,
            InsufficientBuffer = 5,
            NotImplemented = 6,
            Win32Error = 7,
            WrongState = 8,
            Aborted = 9,
            FileNotFound = 10,
            ValueOverflow = 11,
            AccessDenied = 12,
            UnknownImageFormat = 13,
            FontFamilyNotFound = 14,
            FontStyleNotFound = 15,
            NotTrueTypeFont = 16,
            UnsupportedGdiplusVersion = 17,
            GdiplusNotInitialized = 18,
            PropertyNotFound = 19,
            PropertyNotSupported = 20,
            ProfileNotFound = 21
        }

        /// <summary>
        /// Returns true only when GdiplusStartup reports Ok; the token is written through the out
        /// parameter either way.
        /// </summary>
        public bool InitializeGdiplus()
        {
            GdiplusStartupInput input = GdiplusStartupInput.Create();
            GdiplusStartupOutput output = null;
            Int32 status = GdiplusStartup(out m_gdiToken, ref input, out output);
            if ((Status)status == Status.Ok)
                return true;
            return false;
        }

        public void FinalizeGdiplus()
        {
            // Shutdown runs only for a nonzero token. The token is cleared afterwards, so a second
            // call or Dispose does nothing.
            if (System.IntPtr.Zero != m_gdiToken)
            {
                GdiplusShutdown(m_gdiToken);
                m_gdiToken = System.IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            FinalizeGdiplus();
        }

    }
}
