namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Reads the product identity file.
    /// </summary>
    public class IdentityIniParser
    {
        /// <summary>
        /// The identity file to read.
        /// </summary>
        public static string IdentityFileName { get; set; }
    }
}
