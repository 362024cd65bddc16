/*
 * Plain bag of user and session fields, and as a struct it is copied on assignment.
 */
namespace Autodesk.AutoCAD.ValraTro.MC3
{
    public struct MC3UserData
    {
        public string UserGUID { get; set; }

        public int LocaleID { get; set; }

        public uint CrashCount { get; set; }

        public long UpTime { get; set; }

        public long CalUpTime { get; set; }

        public string SerialNum { get; set; }
    }
}
