/*
 * Reports one command's lifecycle to mgMLFacade under a fixed context of zero. Start passes the
 * waypoint's ML conversion, while end and invoked pass null in its place.
 */
using MC3DotNetWrapper;

namespace Autodesk.AutoCAD.ValraTro.MC3
{
    public class MC3CommandWaypoint : MC3Waypoint
    {
        private const long COMMAND_CONTEXT = 0;

        public string CommandName { get; set; }

        public MC3CommandWaypoint(string commandName)
        {
            CommandName = commandName;
        }

        public void CommandStarted()
        {
            // ToMLWaypoint comes from the MC3Waypoint base, and only this call attaches its
            // result.
            mgMLFacade.CommonCommandStart(CommandName, COMMAND_CONTEXT, ToMLWaypoint());
        }

        public void CommandEnded()
        {
            mgMLFacade.CommonCommandEnd(CommandName, null);
        }

        public void CommandInvoked()
        {
            mgMLFacade.CommonCommandInvoked(CommandName, COMMAND_CONTEXT, null);
        }
    }
}
