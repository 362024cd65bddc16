/*
 * Brackets a document's lifetime: opening stores the handle that mgMLFacade returns for the
 * waypoint, and closing ends that stored handle.
 */
using MC3DotNetWrapper;

namespace Autodesk.AutoCAD.ValraTro.MC3
{
    public class MC3DocumentWaypoint : MC3Waypoint
    {
        private const int INVALID_HANDLE = -1;

        private int Handle { get; set; }

        public MC3DocumentWaypoint()
        {
            // -1 marks that no start has been recorded yet.
            Handle = INVALID_HANDLE;
        }

        public void DocumentOpened()
        {
            Handle = mgMLFacade.WaypointReachedStart(ToMLWaypoint());
        }

        public void DocumentClosed()
        {
            mgMLFacade.WaypointReachedEnd(Handle);
        }
    }
}
