/*
 * Reflection and dictionary helpers: one copies an object's readable public instance properties
 * into a name-to-value map, and the other adds entries from a second dictionary without
 * overwriting.
 */
using System.Collections.Generic;
using System.Reflection;

namespace EvriTec.Core
{
    public static class ObjectHelper
    {
        public static IDictionary<string, object> TurnObjectIntoDictionary(object data)
        {
            var attr = BindingFlags.Public | BindingFlags.Instance;
            var dict = new Dictionary<string, object>();
            foreach (var prop in data.GetType().GetProperties(attr))
            {
                if (prop.CanRead)
                {
                    // Values are read at call time, so later changes to the object are not
                    // reflected in the dictionary.
                    dict.Add(prop.Name, prop.GetValue(data, null));
                }
            }
            return dict;
        }
        /// <summary>
        /// Entries already in dict win, so merging {a:1} with {a:2, b:3} gives {a:1, b:3}.
        /// </summary>
        public static void Merge<TKey, TValue>(this Dictionary<TKey, TValue> dict, Dictionary<TKey, TValue> dictB)
        {
            foreach (var kvp in dictB)
            {
                if (!dict.ContainsKey(kvp.Key))
                {
                    dict.Add(kvp.Key, kvp.Value);
                }
            }
        }
    }
}
