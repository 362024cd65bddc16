/*
 * Reports telemetry through the ADP desktop SDK. ADPEngine.Initialize reads product identifiers
 * from an XML file next to this assembly, hands them to the SDK, and keeps the returned session ID
 * in static state that the other methods share. TelemetryEvent collects a name, a type and string
 * attributes. sendTelemetryEvent turns these into a component-scoped event for that session.
 * Initialize should succeed before events are sent, and UnInitialize ends the session.
 */
using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace Autodesk.AutoCAD.ValraTro.ADPEngine
{
    public class TelemetryEvent
    {
        private string name;
        private string type;

        public string Name
        {
            get => name;
            set => name = value;
        }
        public string Type
        {
            get => type;
            set => type = value;
        }

        private Dictionary<string, string> attributes = new Dictionary<string, string>();
        public Dictionary<string, string> Attributes
        {
            get => attributes;
            set => attributes = value;
        }

        public TelemetryEvent(string tmpName, string tmpType)
        {
            name = tmpName;
            type = tmpType;
        }
        /// <summary>
        /// Builds an event whose type is the fixed string "waypoint".
        /// </summary>
        public static TelemetryEvent newWaypoint(string wName)
        {
            return new TelemetryEvent(wName, "waypoint");
        }
     
        /// <summary>
        /// Stores each value as a string. Dictionary.Add throws if the same attribute name is added
        /// twice.
        /// </summary>
        public void addAttribute<T>(string pAttName, T v)
        {
            //I need to handle boolean specifically so that the telemetry is recorded with the same case as other products.
            if (v is Boolean)
            {
                // Booleans are written as Boolean.TrueString or Boolean.FalseString, that is
                // "True" or "False", rather than through the generic ToString path.
                attributes.Add(pAttName, v as Boolean? == true ? Boolean.TrueString : Boolean.FalseString);
            }
            else
            {
                attributes.Add(pAttName, v.ToString());
            }
        }
    }

    public class ADPEngine
    {
        /// <summary>
        /// Set by the SDK's Initialize and reused by UnInitialize and sendTelemetryEvent.
        /// </summary>
        private static string m_sessionID;
        private static bool m_initialized = false;

        public static bool Initialize()
        {
            // Repeated calls after a success return true without touching the SDK again.
            if(m_initialized)
            {
                return m_initialized;
            }

            string dllDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The product file is looked up in a Migrator subfolder beside this assembly.
            string fileName = System.IO.Path.Combine(dllDir, "Migrator\\Valratro_upi.xml");

            ProductInformation product = new ProductInformation();
            // A missing or unreadable product file stops initialization before the SDK is loaded,
            // so m_initialized keeps its previous value of false.
            if (!getProductInformation(fileName,ref product))
            {
                return false;
            }

            // Points the SDK at this assembly's folder before Initialize is called on it.
            Autodesk.ADPDesktopSDK.ADPDesktopSDKAPI.SetLibraryPath(dllDir);
            Autodesk.ADPDesktopSDK.Facets.Product prod = new Autodesk.ADPDesktopSDK.Facets.Product();
            prod.ProductLineName = product.Productline;
            prod.ProductReleaseId = product.Release;
            prod.ProductMasterId = product.Master;
            prod.ProductBuildId = product.Build;
            prod.ProductIdProvider = product.Provider;
            int result = -1;
            result = Autodesk.ADPDesktopSDK.ADPDesktopSDKAPI.Initialize(prod, out m_sessionID);
            // Only an SDK result of 0 counts as success.
            if (result == 0)
            {
                m_initialized = true;
            }
            else
            {
                m_initialized = false;
            }
            return m_initialized;
        }
        public static void UnInitialize()
        {
            if(m_initialized)
            {
                // Runs only while a session is active, so calling UnInitialize twice does nothing
                // the second time.
                Autodesk.ADPDesktopSDK.ADPDesktopSDKAPI.UnInitialize(m_sessionID);
                m_initialized = false;
            }
        }
        /// <summary>
        /// Fills prod in place from the children of the first upi_element node. Any exception
        /// during loading or walking the XML makes the method return false, and prod may then be
        /// partly filled.
        /// </summary>
        public static bool getProductInformation(string filename, ref ProductInformation prod)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                doc.Load(filename);
                foreach (XmlNode node in doc.SelectSingleNode("UpiDllConfig/UpiValueRetrieval/upi_element"))
                {
                    XmlElement element = node as XmlElement;

                    string name = element.GetAttribute("name");
          
                    if (name == "version")
                    {
                        prod.Version = element.GetAttribute("value");
                    }
                    else if (name == "type")
                    {
                        prod.Type = element.GetAttribute("value");
                    }
                    else if (name == "level")
                    {
                        // A "level" element carries its identifiers in child elements rather than
                        // in a value attribute.
                        extractInfoFromLevelXml(node, ref prod);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects this level's name and id children, recursing into nested levels first. For
        /// example, children name="name" value="release" and name="id" value="R1" set prod.Release
        /// to "R1". If several name or id children appear, the last one wins. Names other than the
        /// four below are ignored.
        /// </summary>
        public static void extractInfoFromLevelXml(XmlNode node,ref ProductInformation prod)
        {
            string tmpName  = "";
            string name = "";
            string id = "";
            foreach (XmlNode childNode in node.ChildNodes)
            {
                XmlElement element = childNode as XmlElement;
                tmpName = element.GetAttribute("name");
                if (tmpName == "level")
                {
                    extractInfoFromLevelXml(childNode, ref prod);
                }
                else if (tmpName == "name")
                {
                    name = element.GetAttribute("value");
                }
                else if (tmpName == "id")
                {
                    id = element.GetAttribute("value");
                }
            }

            if (name == "productline")
            {
                prod.Productline = id;
            }
            else if (name == "release")
            {
                prod.Release = id;
            }
            else if (name == "master")
            {
                prod.Master = id;
            }
            else if (name == "build")
            {
                prod.Build = id;
            }
        }
        public static void sendTelemetryEvent(TelemetryEvent tEvent)
        {
            // Builds an event facet with component scope, then copies the event's name, type and
            // every attribute onto its Component facet.
            Core eventFacets = new Core((JsonValue)null);
            eventFacets.Type = Autodesk.ADPDesktopSDK.Facets.Core.TypeEnum._Event;
            eventFacets.Scope = Autodesk.ADPDesktopSDK.Facets.Core.ScopeEnum.Component;
            Component component = eventFacets.Facet<Component>();
            component.ComponentName = tEvent.Name;
            component.ComponentType = tEvent.Type;
            foreach (KeyValuePair<string,string> kvp in tEvent.Attributes)
            {
                component.SetComponentAttribute(kvp.Key, kvp.Value);
            }

            // Sends the event under the session stored by Initialize. Callers can check IsActive
            // first.
            Autodesk.ADPDesktopSDK.ADPDesktopSDKAPI.TrackEvent(ADPEngine.m_sessionID, eventFacets, (JsonValue)null);
        }

        public static bool IsActive()
        {
            return m_initialized;
        }
    }

    public class ProductInformation
    {
        public string Version { get; set; }
        public string Type { get; set; }
        public string Productline { get; set; }
        public string Release { get; set; }
        public string Master { get; set; }
        public string Build { get; set; }
        /// <summary>
        /// Defaults to "upi1" and is passed to the SDK as ProductIdProvider. It is not read from
        /// the XML.
        /// </summary>
        public string Provider = "upi1";
    }
}
