// Stands in for the host's legacy menu (.mnu/.mns) parser library.
namespace Autodesk.AutoCAD.MNUParser
{
    /// <summary>
    /// Entry point of the legacy menu parser; it must be initialized before menus are read.
    /// </summary>
    public static class Parser
    {
        /// <summary>True between Initialize and Terminate.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Makes the parser ready.</summary>
        public static void Initialize()
        {
            IsInitialized = true;
        }

        /// <summary>Releases the parser.</summary>
        public static void Terminate()
        {
            IsInitialized = false;
        }
    }
}
