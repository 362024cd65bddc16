namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Finds the release to migrate from when none is given.
    /// </summary>
    public class DefaultACADDetect
    {
        /// <summary>
        /// The display name of the newest installed release older than this program's product,
        /// or "" when there is none.
        /// </summary>
        public static string DefaultACAD()
        {
            string productRegKey = MigUtil.GetVerifiedRootKeyFromIni();
            if (productRegKey == null)
            {
                return string.Empty;
            }
            var installed = new Migrator().GetInstalledAppList(productRegKey);
            return installed.Count == 0 ? string.Empty : installed[0].ToString();
        }
    }
}
