// Stands in for the host's usage-data service library. Nothing is sent anywhere: each tracked
// event becomes one line of adp-events.log in the user's profile folder ($HOME).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Autodesk.ADPDesktopSDK.Facets;

namespace Autodesk.ADPDesktopSDK
{
    /// <summary>
    /// Extra event data in JSON form; the program only passes null.
    /// </summary>
    public class JsonValue
    {
    }

    /// <summary>
    /// Opens usage-data sessions and records events in them.
    /// </summary>
    public static class ADPDesktopSDKAPI
    {
        /// <summary>Name of the event log in the user's profile folder.</summary>
        private const string LogFileName = "adp-events.log";

        private static readonly Dictionary<string, Product> s_sessions = new Dictionary<string, Product>();

        /// <summary>Tells the service where its libraries are; this stand-in loads none.</summary>
        public static void SetLibraryPath(string path)
        {
        }

        /// <summary>
        /// Opens a session for the product. Returns 0 and the new session's id, or -1 (and null)
        /// without a product.
        /// </summary>
        public static int Initialize(Product product, out string sessionId)
        {
            if (product == null)
            {
                sessionId = null;
                return -1;
            }
            sessionId = Guid.NewGuid().ToString();
            s_sessions.Add(sessionId, product);
            return 0;
        }

        /// <summary>Closes the session.</summary>
        public static void UnInitialize(string sessionId)
        {
            if (sessionId != null)
            {
                s_sessions.Remove(sessionId);
            }
        }

        /// <summary>
        /// Appends one line for the event to the log: time, session, product line and release,
        /// event type and scope, component name and type, then the component's attributes, each
        /// as name=value, separated by tabs. Returns 0, or -1 (writing nothing) for a session
        /// that is not open.
        /// </summary>
        public static int TrackEvent(string sessionId, Core core, JsonValue extra)
        {
            if (sessionId == null || !s_sessions.TryGetValue(sessionId, out Product product))
            {
                return -1;
            }
            Component component = core.Facet<Component>();
            StringBuilder line = new StringBuilder();
            line.Append(DateTime.UtcNow.ToString("o"));
            line.Append("\tsession=").Append(sessionId);
            line.Append("\tproduct=").Append(product.ProductLineName);
            line.Append("\trelease=").Append(product.ProductReleaseId);
            line.Append("\ttype=").Append(core.Type);
            line.Append("\tscope=").Append(core.Scope);
            line.Append("\tname=").Append(component.ComponentName);
            line.Append("\tcomponentType=").Append(component.ComponentType);
            foreach (KeyValuePair<string, string> attribute in component.Attributes)
            {
                line.Append('\t').Append(attribute.Key).Append('=').Append(attribute.Value);
            }
            line.AppendLine();
            File.AppendAllText(LogFilePath(), line.ToString());
            return 0;
        }

        private static string LogFilePath()
        {
            string home = Environment.GetEnvironmentVariable("HOME");
            if (string.IsNullOrEmpty(home))
            {
                home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
            return Path.Combine(home, LogFileName);
        }
    }
}
