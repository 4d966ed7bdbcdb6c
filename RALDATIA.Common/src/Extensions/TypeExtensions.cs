/*
 * Tests whether a value is in an argument list by object.Equals, and builds a type's full name
 * followed by its assembly's simple name.
 */
using System;

namespace RALDATIA.Common.Extensions
{
    public static class TypeExtensions
    {
        public static bool In<T>(this T item, params T[] items)
        {
            return items != null && Array.Exists(items, t => Equals(t, item));
        }

        public static string GetTypeFullName(Type type)
        {
            if (type == null)
            {
                return "Unknown type";
            }

            return type.FullName + "," + type.Assembly.GetName().Name;
        }
    }
}
