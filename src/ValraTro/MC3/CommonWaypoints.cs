/*
 * Declares empty waypoint types tagged with startup and shutdown names, which MC3Manager passes to
 * initialization and uninitialization.
 */
using MC3DotNetWrapper;

namespace Autodesk.AutoCAD.ValraTro.MC3
{
    [MC3Name("COMMON.STARTUP")]
    public class CommonStartupWaypoint : MC3Waypoint
    {
    }

    [MC3Name("COMMON.SHUTDOWN")]
    public class CommonShutdownWaypoint : MC3Waypoint
    {
    }
}
