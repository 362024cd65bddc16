using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Finds the release to migrate from when none is given.
    /// </summary>
    public class DefaultACADDetect
    {
        /// <summary>
        /// The display name of the default source release.
        /// </summary>
        public static string DefaultACAD()
        {
            throw new NotImplementedException();
        }
    }
}
