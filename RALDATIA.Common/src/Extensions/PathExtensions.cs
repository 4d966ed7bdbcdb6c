/*
 * Creates a directory, including missing parents, and returns the same path for chaining.
 */
using System.IO;

namespace RALDATIA.Common.Extensions
{
    public static class PathExtensions
    {
        public static string CreateDir(this string path)
        {
            Directory.CreateDirectory(path);

            return path;
        }
    }
}
