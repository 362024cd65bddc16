using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// The program's localizable strings (LocalResources.resx).
    /// </summary>
    public static class LocalResources
    {
        private static readonly ResourceManager m_resources = CreateResourceManager();

        /// <summary>
        /// The string of the key in the current UI culture, or null when there is none.
        /// </summary>
        public static string GetString(string key)
        {
            return m_resources.GetString(key);
        }

        /// <summary>
        /// The build names the embedded table after this class or after the root namespace and
        /// folder, depending on its settings; either name is found.
        /// </summary>
        private static ResourceManager CreateResourceManager()
        {
            Assembly assembly = typeof(LocalResources).Assembly;
            string resourceName = assembly.GetManifestResourceNames()
                .First(name => name.EndsWith(".LocalResources.resources"));
            return new ResourceManager(Path.GetFileNameWithoutExtension(resourceName), assembly);
        }
    }
}
