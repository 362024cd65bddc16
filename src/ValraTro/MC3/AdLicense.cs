/*
 * Three int-backed enums classify a license by usage, behavior and expiration, and the members of
 * each count up from zero in declared order.
 */
namespace Autodesk.AutoCAD.ValraTro.MC3
{
    public enum AdLicenseUsageType : int
    {
        USAGE_UNKNOWN,
        USAGE_REQ_INSTALLATION,
        USAGE_TRIAL,
        USAGE_COMMERCIAL,
        USAGE_EDU,
        USAGE_EMR,
        USAGE_NFR
    }

    public enum AdLicenseBehaviorType : int
    {
        BEHAVIOR_UNKNOWN,
        BEHAVIOR_REQ_INSTALLATION,
        BEHAVIOR_TRIAL,
        BEHAVIOR_PERMANENT,
        BEHAVIOR_TERM_EXTENDABLE,
        BEHAVIOR_TERM_NON_EXTENDABLE
    }

    public enum AdLicenseExpirationType : int
    {
        /// <summary>
        /// Being zero, this is also the default value of the type.
        /// </summary>
        DATE_EXPIRED,
        DATE_FOREVER,
        DATE_OTHER
    }
}
