/*
 * Adds a linear search to IList that returns the position of the first item matching the
 * predicate, or -1 when nothing matches or the list is empty.
 */
using System;
using System.Collections.Generic;

namespace SolvoTra.Core.Data.Extensions
{
    public static class Extensions
    {
        public static int FindFirstIndexOf<TSource>(this IList<TSource> list, Predicate<TSource> predicate)
        {
            var idx = 0;
            foreach (var item in list)
            {
                if (predicate(item))
                    return idx;
                idx++;
            }
            return -1;
        }
    }
}
