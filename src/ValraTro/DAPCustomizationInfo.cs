/*
 * Plain data holders for customization migration. CustElementLocation pairs a customization
 * element with an element to insert after and an integer offset. DAPCustomizationInfo records, for
 * one installed product, how many profiles it has and which of its files or main CUIX parts were
 * migrated. DAPModule.CustomizationCollect reads these values into telemetry attributes.
 */
using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro
{
    class CustElementLocation
    {
        public Autodesk.AutoCAD.Customization.CustomizationElement CustElement;
        public Autodesk.AutoCAD.Customization.CustomizationElement insertAfter;
        public int offset;
        /// <summary>
        /// Starts with no insertion anchor and an offset of zero.
        /// </summary>
        public CustElementLocation(Autodesk.AutoCAD.Customization.CustomizationElement custElement)
        {
            CustElement = custElement;
            insertAfter = null; offset = 0;
        }

    }
    class DAPCustomizationInfo
    {
        /// <summary>
        /// Defaults to one profile and every migration flag false; AcadVersion and ProductInfo stay
        /// null until assigned.
        /// </summary>
        internal DAPCustomizationInfo()
        {
            ProfilesNumber = 1;
            PgpMigrated = false;
            HatchMigrated = false;
            UserHatchMigrated = false;
            LineMigrated = false;
            UserLineMigrated = false;
            MainCuixMigrated = false;
            MainCuixWorkspaceMigrated = false;
            MainCuixRibbonMigrated = false;
            MainCuixToolBarMigrated = false;
        }
        internal int ProfilesNumber { get; set; }
        internal bool PgpMigrated { get; set; }
        internal bool HatchMigrated { get; set; }
        internal bool UserHatchMigrated { get; set; }
        internal bool LineMigrated { get; set; }
        internal bool UserLineMigrated { get; set; }
        internal bool MainCuixMigrated { get; set; }
        internal bool MainCuixWorkspaceMigrated { get; set; }
        internal bool MainCuixRibbonMigrated { get; set; }
        internal bool MainCuixToolBarMigrated { get; set; }

        internal string AcadVersion { get; set; }
        internal ProductInfo ProductInfo { get; set; }
    }
}
