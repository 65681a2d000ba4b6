/*
 * Adds a dictionary entry, or overwrites the value if the key already exists.
 */
using System.Collections.Generic;

namespace RalmeRia.Helpers
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Checks and then writes, so the key is looked up twice. A null key throws from
        /// ContainsKey.
        /// </summary>
        public static void AddOrUpdate<T1, T2>(this Dictionary<T1, T2> dict, T1 key, T2 value)
        {
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }
    }
}
