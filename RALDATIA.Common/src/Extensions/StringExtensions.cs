/*
 * String helpers for null-checked formatting, uppercase MD5 hex digests, length truncation and
 * case-insensitive placeholder replacement.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace RALDATIA.Common.Extensions
{
    public static class StringExtensions
    {
        public static string FormatWith(this string format, params object[] args)
        {
            if (format == null)
                throw new ArgumentNullException("format");

            return string.Format(format, args);
        }

        public static string ToMd5(this string stringToHash)
        {
            // Empty input is rejected too, with the same exception as null.
            if (string.IsNullOrEmpty(stringToHash))
                throw new ArgumentNullException("stringToHash");

            using (var md5 = MD5.Create())
            {
                // Each of the 16 hash bytes becomes two uppercase hex digits, giving 32
                // characters.
                return string.Join("", md5.ComputeHash(Encoding.UTF8.GetBytes(stringToHash)).Select(i => i.ToString("x2").ToUpper()));
            }
        }

        public static string Truncate(this string str, int maxLength)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            return str.Length > maxLength ? str.Substring(0, maxLength) : str;
        }

        public static string ReplacePlaceholder(this string source, string name, object value)
        {
            // The name is escaped so braces and other characters match literally; the evaluator
            // inserts the value text as-is, without $ substitution.
            return Regex.Replace(source, Regex.Escape("{" + name + "}"), match => value.ToString(), RegexOptions.IgnoreCase);
        }
    }
}
