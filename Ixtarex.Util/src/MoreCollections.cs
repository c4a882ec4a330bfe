using System;
using System.Collections.Generic;

namespace Ixtarex.Util
{
    /// <summary>
    /// List, sequence and enum helpers.
    /// </summary>
    public static class MoreCollections
    {
        /// <summary>
        /// Shuffles the list in place (Fisher-Yates): the first count positions get random items,
        /// the whole list for a negative count.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, Random random, int count = -1)
        {
            var n = count < 0 || count > list.Count ? list.Count : count;
            for (var i = 0; i < n; i++)
            {
                var j = random.Next(i, list.Count);
                var item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }

        /// <summary>
        /// The item with the largest key, or the default when the sequence is empty.
        /// </summary>
        public static T MaxByOrDefault<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) where TKey : IComparable<TKey>
        {
            var best = default(T);
            var bestKey = default(TKey);
            var first = true;
            foreach (var item in source)
            {
                var itemKey = key(item);
                if (first || itemKey.CompareTo(bestKey) > 0)
                {
                    best = item;
                    bestKey = itemKey;
                    first = false;
                }
            }
            return best;
        }

        /// <summary>
        /// The enum value's number.
        /// </summary>
        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}
