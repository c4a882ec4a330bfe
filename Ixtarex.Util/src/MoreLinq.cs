using System;
using System.Collections.Generic;

namespace Ixtarex.Util
{
    /// <summary>
    /// Sequence helpers.
    /// </summary>
    public static class MoreLinq
    {
        /// <summary>
        /// Runs the action on each item, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// The position of the first item equal to value, or -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T value)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (EqualityComparer<T>.Default.Equals(item, value))
                    return index;
                index++;
            }
            return -1;
        }
    }
}
