// Stands in for the host's zip library: its small string helper.
namespace Autodesk.AutoCAD.AcZipInterface
{
    /// <summary>
    /// Helpers of the zip library.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// True when the file name is null, empty or only white space.
        /// </summary>
        public static bool IsEmpty(string fileName)
        {
            return string.IsNullOrWhiteSpace(fileName);
        }
    }
}
