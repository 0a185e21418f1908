// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// Copies an option object (merge options, a calculation's parts) to and from a JSON object:
    /// each public property under its lower-camel-case name; bool, number, string and enum
    /// properties as values, other object properties as nested JSON objects. Lists are left to
    /// the owner.
    /// </summary>
    public static class ObjectProperties
    {
        public static Hashtable ToHashtable(object item)
        {
            Hashtable json = new Hashtable();
            foreach (PropertyInfo property in Properties(item))
            {
                object value = property.GetValue(item, null);
                if (IsScalar(property.PropertyType))
                {
                    json[Key(property)] = property.PropertyType.IsEnum ? Convert.ToInt32(value) : value;
                }
                else if (value != null && !(value is IEnumerable))
                {
                    json[Key(property)] = ToHashtable(value);
                }
            }
            return json;
        }

        /// <summary>
        /// Sets the writable scalar properties found in the JSON object and fills the nested
        /// objects; keys it does not know are ignored.
        /// </summary>
        public static void Fill(object item, Hashtable json)
        {
            foreach (PropertyInfo property in Properties(item))
            {
                object value = json[Key(property)];
                if (value == null)
                {
                    continue;
                }
                Type type = property.PropertyType;
                if (IsScalar(type) && property.CanWrite)
                {
                    property.SetValue(item, type.IsEnum ? Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture))
                        : Convert.ChangeType(value, type, CultureInfo.InvariantCulture), null);
                }
                else if (value is Hashtable && property.GetValue(item, null) != null)
                {
                    Fill(property.GetValue(item, null), (Hashtable)value);
                }
            }
        }

        private static PropertyInfo[] Properties(object item)
        {
            return Array.FindAll(item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance), p => p.GetIndexParameters().Length == 0);
        }

        private static bool IsScalar(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string);
        }

        private static string Key(PropertyInfo property)
        {
            return char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1);
        }
    }
}
