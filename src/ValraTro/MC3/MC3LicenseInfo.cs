/*
 * Carries license details as a single value, which MC3Manager.UpdateLicenseInfo unpacks into
 * separate arguments, casting the three enum fields to their integer values.
 */
namespace Autodesk.AutoCAD.ValraTro.MC3
{
    public struct MC3LicenseInfo
    {
        public string ProductKey { get; set; }
        public string FeatureName { get; set; }
        public string FeatureVersion { get; set; }
        public string SerialNumber { get; set; }
        public AdLicenseBehaviorType LicenseBehavior { get; set; }
        public AdLicenseUsageType LicenseUsage { get; set; }
        public AdLicenseExpirationType LicenseExpiration { get; set; }
    }
}
