/*
 * Null-safe helpers that replace null sequences or collections with empty ones and compare two
 * sequences by content.
 */
using System.Collections.Generic;
using System.Linq;

namespace RALDATIA.Common.Extensions
{
    public static class IEnumerableExtension
    {
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> @this)
        {
            return @this ?? Enumerable.Empty<T>();
        }

        public static ICollection<T> EmptyIfNull<T>(this ICollection<T> @this)
        {
            return @this ?? new T[0];
        }

        public static bool Equals<T>(IEnumerable<T> obj1, IEnumerable<T> obj2)
        {
            var array1 = obj1 as T[] ?? obj1.ToArray();
            var array2 = obj2 as T[] ?? obj2.ToArray();

            // After the length check the comparison is set-based: [1,1,2] and [1,2,2] count as
            // equal, since Except ignores duplicates.
            return array1.Length == array2.Length && !array1.Except(array2).Any();
        }
    }
}
