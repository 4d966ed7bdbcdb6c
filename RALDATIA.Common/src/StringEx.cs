using System;

namespace RALDATIA.Common
{
    /// <summary>
    ///     Class that contains static methods in teh RALDATIA.Common library
    /// </summary>
    public static class StringEx
    {
        public static string Surround(this string text, char c)
        {
            // Only double quotes get the trailing-backslash handling; a null text throws a
            // NullReferenceException.
            if (c == '"' && text.EndsWith("\\"))
            {
                text += '\\'; //Adds a backslash in case the string ends with one.
            }

            return c + text + c;
        }
    }
}
