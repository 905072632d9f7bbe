using System;
using System.Collections.Generic;

namespace SolvoTra.Core.Data
{
    public static class BinarySearch
    {
        /// <summary>
        /// Index of the item whose key is closest to value, in a list sorted by ascending key;
        /// -1 for an empty list.
        /// </summary>
        public static int SearchClosestIndex<T>(IList<T> list, Func<T, float> key, float value)
        {
            int beg = 0;
            int end = list.Count - 1;
            if (end < 0) return -1;
            while (end - beg > 1)
            {
                int mid = (beg + end) / 2;
                if (key(list[mid]) < value)
                    beg = mid;
                else
                    end = mid;
            }
            return Math.Abs(key(list[beg]) - value) <= Math.Abs(key(list[end]) - value) ? beg : end;
        }
    }
}
