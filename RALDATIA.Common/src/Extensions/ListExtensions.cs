/*
 * Adds an item to a list only when no element equals it by object.Equals, and reports whether it
 * was added.
 */
using System.Collections.Generic;

namespace RALDATIA.Common.Extensions
{
    public static class ListExtensions
    {
        public static bool AddIfEqualNotExists<T>(this List<T> list, T item)
        {
            if (list.TrueForAll(i => !Equals(i, item)))
            {
                list.Add(item);
                return true;
            }

            return false;
        }
    }
}
