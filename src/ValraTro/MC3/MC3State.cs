using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.AutoCAD.ValraTro.MC3
{
    /// <summary>
    /// Base class that represents an MC3 state. Anything that wishes to serve as an mgMLState should use this as a base class.
    /// </summary>
    public class MC3State : MC3Object
    {
        /// <summary>
        /// Reflects over the public properties of the current instance, and adds all properties that
        /// have values and are decorated with the MC3NameAttribute
        /// </summary>
        internal MC3DotNetWrapper.mgMLState ToMLState()
        {
            string stateName = GetMC3Name();

            MC3DotNetWrapper.mgMLState mlstate = new MC3DotNetWrapper.mgMLState(stateName);
            foreach (var prop in GetMC3Attributes())
            {
                AddMC3Attribute(mlstate, prop);
            }

            return mlstate;
        }

        /// <summary>
        /// Searches the Public properties of this instance for attributes that that have a 
        /// value assigned, and that are decorated with the MC3NameAttribute
        /// </summary>
        private IEnumerable<PropertyInfo> GetMC3Attributes()
        {
            // Properties with a null value are dropped first, which is what lets AddMC3Attribute
            // call .Value on the nullable results without throwing.
            var attributesWithValues = from prop in GetPublicProperties()
                                       where HasValue(prop)
                                       where prop.IsDefined(typeof(MC3NameAttribute), false)
                                       select prop;

            return attributesWithValues;
        }

        /// <summary>
        /// Takes a decorated attribute instance and converts it into its equivalent mgMLAttribute, so that it can
        /// be passed to Flows
        /// </summary>
        private void AddMC3Attribute(MC3DotNetWrapper.mgMLState state, PropertyInfo prop)
        {
            var atts = prop.GetCustomAttributes(typeof(MC3NameAttribute), false);
            // Safe to index because GetMC3Attributes only yields properties where the attribute is
            // defined.
            string attName = (atts[0] as MC3NameAttribute).Name;
            Type attType = prop.PropertyType;

            // Matching is on the exact declared type; a property of any other type, including a
            // non-nullable int or bool, is silently left out of the state.
            if (attType == typeof(bool?))
            {
                state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute( attName, (prop.GetValue(this) as bool?).Value));
            }
            else if (attType == typeof(double?))
            {
                state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute(attName, (prop.GetValue(this) as double?).Value));
            }
            else if (attType == typeof(float?))
            {
                state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute(attName, (prop.GetValue(this) as float?).Value));
            }
            else if (attType == typeof(int?))
            {
                state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute(attName, (prop.GetValue(this) as int?).Value));
            }
            else if (attType == typeof(long?))
            {
                state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute(attName, (prop.GetValue(this) as long?).Value));
            }
            else if (attType == typeof(string))
            {
                // Strings need no unwrapping; null cannot reach here because null values were
                // filtered out.
                state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute(attName, prop.GetValue(this) as string));
            }
            else if (attType == typeof(uint?))
            {
                state.AddAttribute(new MC3DotNetWrapper.mgMLAttribute(attName, (prop.GetValue(this) as uint?).Value));
            }
        }
    }

}
