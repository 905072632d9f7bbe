/*
 * Binary search over a sorted IList using a comparer between an element and a key. The comparer
 * must return a negative value when the element sorts before the key. Returns the found index, or
 * the bitwise complement of the insertion point.
 */
using System;
using System.Collections.Generic;

namespace SolvoTra.Core.Data
{
    public static class Search
    {
        public static int BinarySearchBy<TSource, TKey>(this IList<TSource> list, Func<TSource, TKey, int> comparer, TKey key)
        {
            var beg = 0;
            var end = list.Count - 1;
            while (beg <= end)
            {
                var mid = (beg + end) / 2;
                var cmp = comparer(list[mid], key);
                if (cmp == 0)
                    return mid;
                if (cmp < 0)
                    beg = mid + 1;
                else end = mid - 1;
            }

            // Example: searching for 5 in [1,3,7] ends with beg at 2 and returns ~2 = -3, and
            // ~(-3) gives back insertion index 2.
            return ~beg;
        }
    }
}
