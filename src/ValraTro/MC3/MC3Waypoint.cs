/*
 * Builds the wrapper's waypoint by naming it from GetMC3Name and adding every state from
 * GetTypedProperties<MC3State>; WaypointReached rebuilds it on each call before reporting it.
 */
using MC3DotNetWrapper;

namespace Autodesk.AutoCAD.ValraTro.MC3
{
    public class MC3Waypoint : MC3Object
    {
        internal mgMLWaypoint ToMLWaypoint()
        {
            string wpName = GetMC3Name();

            mgMLWaypoint waypoint = new mgMLWaypoint(wpName);
            var states = GetTypedProperties<MC3State>();
            foreach(var state in states)
            {
                waypoint.AddState(state.ToMLState());
            }

            return waypoint;
        }

        public void WaypointReached()
        {
            mgMLFacade.WaypointReached(ToMLWaypoint());
        }
    }
}
