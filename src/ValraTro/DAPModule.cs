/*
 * Gathers migration wizard telemetry in static state and sends it through ADPEngine. DAPInit
 * initializes the engine and sets InitFinished, and DAPUninit shuts the engine down only when that
 * flag is set. Wizard code fills in the static flags, UIDapData and InstalledAcadInfo. Collect
 * turns them into waypoint events, which are filled in and sent only while the engine reports
 * itself active. Constructing a DAPException sets the global DAPExceptionTriggered flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.ValraTro.ADPEngine;

namespace Autodesk.AutoCAD.ValraTro
{
    // ModernUI DAP members references.
    class ModernUIDapData
    {
        /// <summary>
        /// Collect copies each of these booleans to the MIGRATE attribute with the same name on the
        /// MIGRATE.ModernUI waypoint.
        /// </summary>
        internal bool USER_PROFILES_SELECTED
        {
            get;
            set;
        }
        internal bool CUI_SELECTED
        {
            get;
            set;
        }
        internal bool TOOLPALETTES_SELECTED
        {
            get;
            set;
        }
        internal bool PGP_SELECTED
        {
            get;
            set;
        }
        internal bool PLOT_FILES_SELECTED
        {
            get;
            set;
        }
        internal bool TEMPLATES_SELECTED
        {
            get;
            set;
        }
        internal bool USER_HATCH_SELECTED
        {
            get;
            set;
        }
        internal bool USER_LINE_TYPE_SELECTED
        {
            get;
            set;
        }
        internal bool USER_SHAPES_SELECTED
        {
            get;
            set;
        }
        internal bool MATERIAL_SELECTED
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The flag is set in the constructor, so merely creating the exception marks it, whether or
    /// not it is thrown; nothing in DAPModule clears it afterwards.
    /// </summary>
    class DAPException : Exception
    {
        internal DAPException()
        {
            DAPModule.DAPExceptionTriggered = true;
        }
    }
    class DAPModule
    {
        #region Telemetry collected information
        internal static DAPCustomizationInfo MigrationSourceInfo;
        /// <summary>
        /// CustomizationCollect sends one event per entry, so an empty list sends no customization
        /// events.
        /// </summary>
        internal static List<DAPCustomizationInfo> InstalledAcadInfo = new List<DAPCustomizationInfo>();

        /// <summary>
        /// Reassigned on every loop pass in CustomizationCollect, so it holds only the last event
        /// built.
        /// </summary>
        static TelemetryEvent customizationEvent;

        // Wizard usage overall info
        internal static bool ExecutedMigration
        {
            get;
            set;
        }
        internal static bool CompleteManual
        {
            get;
            set;
        }
        internal static bool CompleteSilent
        {
            get;
            set;
        }
        internal static string AcadSourceVersion
        {
            get;
            set;
        }
        internal static bool ExecutedReset
        {
            get;
            set;
        }
        internal static int ResetDaysAfterMigration
        {
            get;
            set;
        }
        internal static string AcadTargetVersion
        {
            get;
            set;
        }
        #endregion //Telemetry collected information

        #region Global flags
        /// <summary>
        /// ResetDaysAfterMigration starts at -1, which Collect treats as nothing to report because
        /// it only sends values above zero. ExecutedReset is not set here and keeps its default of
        /// false.
        /// </summary>
        static DAPModule()
        {
            ExecutedMigration = false;
            InitFinished = false;
            DAPExceptionTriggered = false;
            CompleteManual = false;
            CompleteSilent = false;
            AcadSourceVersion = "";
            AcadTargetVersion = "";
            ResetDaysAfterMigration = -1;
        }
        public static bool InitFinished
        {
            get;
            set;
        }
        public static bool DAPExceptionTriggered
        {
            get;
            set;
        }
        #endregion   //Global flags

        /// <summary>
        /// InitFinished is set only after Initialize returns, so if Initialize throws, DAPUninit
        /// does not call UnInitialize.
        /// </summary>
        internal static void DAPInit()
        {
            ADPEngine.ADPEngine.Initialize();
            InitFinished = true;
        }

        internal static void DAPUninit()
        {
            if (InitFinished)
            {
                ADPEngine.ADPEngine.UnInitialize();
            }
        }

        internal static bool IsDAPActive()
        {
            return ADPEngine.ADPEngine.IsActive();
        }

        /// <summary>
        /// New UI settings, collected, to be sent out when UI is closed
        /// </summary>
        internal static ModernUIDapData UIDapData { get; set; }

        /// <summary>
        /// The ModernUI event is sent only when UIDapData has been set. After it, either the reset
        /// event or the wizard event is sent, never both.
        /// </summary>
        internal static void Collect()
        {
            // ModernUI members.
            if (UIDapData != null)
            {
                // The waypoint is created even when the engine is inactive, but it is only filled
                // in and sent when IsActive is true.
                TelemetryEvent modernUIevent = TelemetryEvent.newWaypoint("MIGRATE.ModernUI");
                if (ADPEngine.ADPEngine.IsActive())
                {
                    modernUIevent.addAttribute("MIGRATE.USER_PROFILES_SELECTED", UIDapData.USER_PROFILES_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.CUI_SELECTED", UIDapData.CUI_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.TOOLPALETTES_SELECTED", UIDapData.TOOLPALETTES_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.PGP_SELECTED", UIDapData.PGP_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.PLOT_FILES_SELECTED", UIDapData.PLOT_FILES_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.TEMPLATES_SELECTED", UIDapData.TEMPLATES_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.USER_HATCH_SELECTED", UIDapData.USER_HATCH_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.USER_LINE_TYPE_SELECTED", UIDapData.USER_LINE_TYPE_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.USER_SHAPES_SELECTED", UIDapData.USER_SHAPES_SELECTED);
                    modernUIevent.addAttribute("MIGRATE.MATERIAL_SELECTED", UIDapData.MATERIAL_SELECTED);

                    ADPEngine.ADPEngine.sendTelemetryEvent(modernUIevent);
                }
            }

            // On the reset path only the day count and target version are sent, and customization
            // info is not collected; a day count of 0 or -1 sends nothing.
            if (ExecutedReset)
            {
                if (ResetDaysAfterMigration > 0)
                {
                    TelemetryEvent wizardEvent = TelemetryEvent.newWaypoint("MIGRATE.UI");
                    if (ADPEngine.ADPEngine.IsActive())
                    {
                        wizardEvent.addAttribute("MIGRATE.RESET_IN_DAYS", ResetDaysAfterMigration);
                        wizardEvent.addAttribute("MIGRATE.ACAD_TARGET_VERSION", AcadTargetVersion);
                        ADPEngine.ADPEngine.sendTelemetryEvent(wizardEvent);
                    }
                }
            }
            else
            {
                TelemetryEvent wizardEvent = TelemetryEvent.newWaypoint("MIGRATE.UI");
                if (ADPEngine.ADPEngine.IsActive())
                {
                    wizardEvent.addAttribute("MIGRATE.USER_EXECUTED_MIGRATION", ExecutedMigration);
                    wizardEvent.addAttribute("MIGRATE.COMPLETE_MANUAL", CompleteManual);
                    wizardEvent.addAttribute("MIGRATE.COMPLETE_SILENT", CompleteSilent);
                    // Source and target versions are attached only when at least one of the three
                    // completion flags is true.
                    if (ExecutedMigration || CompleteManual || CompleteSilent)
                    {
                        wizardEvent.addAttribute("MIGRATE.ACAD_SOURCE_VERSION", AcadSourceVersion);
                        wizardEvent.addAttribute("MIGRATE.ACAD_TARGET_VERSION", AcadTargetVersion);
                    }

                    ADPEngine.ADPEngine.sendTelemetryEvent(wizardEvent);

                    // Collect all the Customization info here.
                    CustomizationCollect();
                }
            }

        }

        /// <summary>
        /// IsActive is checked for each entry, so if the engine becomes inactive partway, the
        /// remaining entries are skipped.
        /// </summary>
        internal static void CustomizationCollect()
        {
            foreach (DAPCustomizationInfo custInfo in InstalledAcadInfo)
            {
                customizationEvent = TelemetryEvent.newWaypoint("MIGRATE.CUSTOMIZATION");
                if (ADPEngine.ADPEngine.IsActive())
                {
                    customizationEvent.addAttribute("MIGRATE.PROFILES_NUMBER", custInfo.ProfilesNumber);
                    customizationEvent.addAttribute("MIGRATE.PGP_CHANGED", custInfo.PgpMigrated);
                    customizationEvent.addAttribute("MIGRATE.HATCH_CHANGED", custInfo.HatchMigrated);
                    customizationEvent.addAttribute("MIGRATE.USER_HATCH_CHANGED", custInfo.UserHatchMigrated);
                    customizationEvent.addAttribute("MIGRATE.LINE_TYPE_CHANGED", custInfo.LineMigrated);
                    customizationEvent.addAttribute("MIGRATE.USER_LINE_TYPE_CHANGED", custInfo.UserLineMigrated);
                    customizationEvent.addAttribute("MIGRATE.CUIX_CHANGED", custInfo.MainCuixMigrated);
                    customizationEvent.addAttribute("MIGRATE.ACAD_VERSION", custInfo.AcadVersion);

                    // New workspace migration
                    customizationEvent.addAttribute("MIGRATE.MAINCUIX_WORKSPACE_CHANGED", custInfo.MainCuixWorkspaceMigrated);
                    customizationEvent.addAttribute("MIGRATE.MAINCUIX_RIBBON_CHANGED", custInfo.MainCuixRibbonMigrated);
                    customizationEvent.addAttribute("MIGRATE.MAINCUIX_TOOLBAR_CHANGED", custInfo.MainCuixToolBarMigrated);

                    ADPEngine.ADPEngine.sendTelemetryEvent(customizationEvent);
                }
            }
        }

        /// <summary>
        /// Keeps the text before the first hyphen, trimmed, so "Name A - Extra" gives "Name A"; a
        /// name without a hyphen is kept whole, trimmed.
        /// </summary>
        internal static void CheckAcadTargetVersion(ProductInfo currentProdInfo)
        {
            AcadTargetVersion = currentProdInfo.m_productName.Split('-')[0].Trim();
        }

    }
}
