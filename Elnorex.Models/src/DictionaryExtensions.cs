/*
 * Copies every entry of second into first, overwriting the value of any key already present in
 * first.
 */
using System.Collections.Generic;

namespace Elnorex.Models
{
    public static class DictionaryExtensions
    {
        public static void Merge<K, V>(this Dictionary<K, V> first, Dictionary<K, V> second)
        {
            foreach (var item in second)
            {
                first[item.Key] = item.Value;
            }
        }
    }
}
