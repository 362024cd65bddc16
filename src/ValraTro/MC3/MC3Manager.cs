/*
 * Wraps the wrapper's static facade for one application. It holds the UPI file path and an owner
 * window handle. It starts and stops the session with the startup and shutdown waypoints and
 * forwards dialog and license calls. Init and Uninit keep mgMLStaticUtil's initialized flag in
 * step with the session, so NeedLoadMC3 reports false once Init has completed and Uninit does
 * nothing until then.
 */
using System;
using System.IO;
using System.Reflection;
using MC3DotNetWrapper;
using Autodesk.AutoCAD.ValraTro.Common;

namespace Autodesk.AutoCAD.ValraTro.MC3
{
    public class MC3Manager
    {
        public MC3Manager()
        {
            // Location is the full path of the executing assembly file, so taking its directory
            // makes the UPI path independent of the current working directory.
            string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // For example, an assembly in folder X gives X\Migrator\Valratro_upi.xml; callers can
            // replace UPIPath before Init.
            UPIPath = Path.Combine(assemblyPath, "Migrator\\Valratro_upi.xml");
            MainWindowHandle = IntPtr.Zero;
        }

        public string UPIPath { get; set; }
        public IntPtr MainWindowHandle { get; set; }
        public bool IsMC3Initialized
        {
            get
            {
                return mgMLStaticUtil.IsMC3Initialized();
            }
        }
        public bool NeedLoadMC3
        {
            get
            {
                if (IsMC3Initialized)
                    return false;
                return mgMLStaticUtil.NeedToLoadMC3();
            }
        }

        public void Init(MC3UserData userData)
        {
            // The GUID is wrapped in braces here, so a value that already has braces would be
            // passed doubled.
            mgMLFacade.Initialize(new CommonStartupWaypoint().ToMLWaypoint(),
                                  UPIPath,
                                  "{" + userData.UserGUID + "}",
                                  userData.LocaleID,
                                  userData.CrashCount,
                                  userData.UpTime,
                                  userData.CalUpTime,
                                  userData.SerialNum);
            // Set only after Initialize returns; if Initialize throws, the flag stays false and a
            // later Uninit skips Uninitialize.
            mgMLStaticUtil.SetMC3Initialized(true);
        }

        public void Uninit()
        {
            // The guard makes repeated Uninit calls harmless, since the flag is cleared after the
            // first one.
            if (IsMC3Initialized)
            {
                mgMLFacade.Uninitialize(new CommonShutdownWaypoint().ToMLWaypoint());
                mgMLStaticUtil.SetMC3Initialized(false);
            }
        }

        public void ShowDapOptInDialog()
        {
            // The dialog is owned by MainWindowHandle (zero, no owner, unless the caller set it).
            mgMLFacade.DisplayDADialog(MainWindowHandle, false);
        }

        public void UpdateLicenseInfo(MC3LicenseInfo mc3LicenseInfo)
        {
            mgMLFacade.UpdateLicenseInfo(mc3LicenseInfo.ProductKey,
                                         mc3LicenseInfo.FeatureName,
                                         mc3LicenseInfo.FeatureVersion,
                                         mc3LicenseInfo.SerialNumber,
                                         (int)mc3LicenseInfo.LicenseBehavior,
                                         (int)mc3LicenseInfo.LicenseUsage,
                                         (int)mc3LicenseInfo.LicenseExpiration);
        }
    }
}
