using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.AutoCAD.ValraTro.MC3
{
    /// <summary>
    /// Base MC3 Object class. When passing an MC3Object-derivced class to Flows, it will convert 
    /// the instance into an MLObject.
    /// </summary>
    public class MC3Object
    {
        /// <summary>
        /// Retrieves an MC3Name from an attribute that has been associated with the type of the given instance
        /// </summary>
        protected string GetMC3Name()
        {
            // The attribute is looked up on the runtime type with inherit set, so a subclass
            // without its own MC3NameAttribute takes the nearest base class's name.
            var mc3Attribute = GetType().GetCustomAttribute<MC3NameAttribute>(true);
            if (mc3Attribute != null)
            {
                return mc3Attribute.Name;
            }
            // An undecorated type yields an empty name rather than null, so callers can always
            // pass it on.
            return string.Empty;
        }

        /// <summary>
        /// Retrieves a collection of public properties from the current MC3Object that are of a given type.
        /// </summary>
        protected IEnumerable<T> GetTypedProperties<T>()
            where T : MC3Object
        {
            // The query is deferred, so properties are read again on each enumeration; a value set
            // after this call is still picked up.
            IEnumerable<T> properties = from prop in GetPublicProperties()
                                        where IsInheritedFrom<T>(prop) && HasValue(prop)
                                        select prop.GetValue(this) as T;
            return properties;
        }

        /// <summary>
        /// Retrieves all public properties from this instance.
        /// </summary>
        protected PropertyInfo[] GetPublicProperties()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Determines whether the given PropertyInfo inherits from the given type parameter
        /// </summary>
        /// <typeparam name="T">The type that will need to exist in the inheritance chain of the given property</typeparam>
        protected bool IsInheritedFrom<T>(PropertyInfo pi)
        {
            // IsSubclassOf is false for T itself, so a property declared exactly as T is skipped;
            // only properties typed as a strict subclass are returned.
            return pi.PropertyType.IsSubclassOf(typeof(T));
        }

        /// <summary>
        /// Determines whether the value of the given PropertyInfo has been set on the given instance
        /// </summary>
        protected bool HasValue(PropertyInfo pi)
        {
            // For a value-type property that is not nullable this is never false.
            return pi.GetValue(this) != null;
        }
    }
}
