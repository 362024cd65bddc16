// Stands in for the host's usage-data service library: the facets that describe a product and an
// event.
using System;
using System.Collections.Generic;

namespace Autodesk.ADPDesktopSDK.Facets
{
    /// <summary>
    /// The core facet of an event: its type and scope, and the other facets it carries.
    /// </summary>
    public class Core
    {
        /// <summary>Scopes of an event.</summary>
        public enum ScopeEnum
        {
            /// <summary>The event belongs to a component of the product.</summary>
            Component,
        }

        /// <summary>Types of a core facet.</summary>
        public enum TypeEnum
        {
            /// <summary>An event.</summary>
            _Event,
        }

        private readonly Dictionary<Type, object> m_facets = new Dictionary<Type, object>();

        /// <summary>
        /// Makes an empty core facet. JsonValue carries no content in this stand-in, so the
        /// argument adds nothing.
        /// </summary>
        public Core(JsonValue content)
        {
        }

        /// <summary>The event's scope.</summary>
        public ScopeEnum Scope { get; set; }

        /// <summary>The facet's type.</summary>
        public TypeEnum Type { get; set; }

        /// <summary>
        /// The facet of type T that the event carries, made on first use.
        /// </summary>
        public T Facet<T>() where T : new()
        {
            if (!m_facets.TryGetValue(typeof(T), out object facet))
            {
                facet = new T();
                m_facets.Add(typeof(T), facet);
            }
            return (T)facet;
        }
    }

    /// <summary>
    /// The component an event comes from, with attributes.
    /// </summary>
    public class Component
    {
        /// <summary>The component's name (the event name).</summary>
        public string ComponentName { get; set; }

        /// <summary>The component's type (the event type).</summary>
        public string ComponentType { get; set; }

        /// <summary>The attributes in the order they were set.</summary>
        internal List<KeyValuePair<string, string>> Attributes { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>Sets an attribute, replacing an earlier value of the same name.</summary>
        public void SetComponentAttribute(string name, string value)
        {
            int index = Attributes.FindIndex(a => a.Key == name);
            KeyValuePair<string, string> attribute = new KeyValuePair<string, string>(name, value);
            if (index < 0)
            {
                Attributes.Add(attribute);
            }
            else
            {
                Attributes[index] = attribute;
            }
        }
    }

    /// <summary>
    /// The ids of the product a session is opened for.
    /// </summary>
    public class Product
    {
        /// <summary>Product line.</summary>
        public string ProductLineName { get; set; }

        /// <summary>Release.</summary>
        public string ProductReleaseId { get; set; }

        /// <summary>Master id.</summary>
        public string ProductMasterId { get; set; }

        /// <summary>Build.</summary>
        public string ProductBuildId { get; set; }

        /// <summary>Who issued the ids.</summary>
        public string ProductIdProvider { get; set; }
    }
}
