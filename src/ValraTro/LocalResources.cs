using System.Resources;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// The program's localizable strings (LocalResources.resx).
    /// </summary>
    public static class LocalResources
    {
        private static readonly ResourceManager m_resources = new ResourceManager("Autodesk.AutoCAD.ValraTro.LocalResources", typeof(LocalResources).Assembly);

        /// <summary>
        /// The string of the key in the current UI culture, or null when there is none.
        /// </summary>
        public static string GetString(string key)
        {
            return m_resources.GetString(key);
        }
    }
}
