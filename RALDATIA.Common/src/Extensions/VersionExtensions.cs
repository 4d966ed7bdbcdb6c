/*
 * Packs dotted version strings into one 64-bit number, 16 bits per part, and compares versions
 * while ignoring the revision.
 */
using System;

namespace RALDATIA.Common.Extensions
{
    public static class VersionExtensions
    {
        public static long VersionToInt64(string version)
        {
            var parts = version.Split('.');

            ushort major = 0;
            // Missing minor, build and revision parts default to 65535, so "1.2" packs as
            // 1.2.65535.65535, above every 1.2.x.y.
            ushort minor = UInt16.MaxValue;
            ushort build = UInt16.MaxValue;
            ushort revision = UInt16.MaxValue;

            // Each part must parse as 0 to 65535, or an ArgumentException names that part; parts
            // past the fourth are ignored.
            if (!ushort.TryParse(parts[0], out major))
            {
                throw new ArgumentException("Invalid version number; invalid major number", "version");
            }
            if (parts.Length > 1)
            {
                if (!ushort.TryParse(parts[1], out minor))
                {
                    throw new ArgumentException("Invalid version number; invalid minor number", "version");
                }
            }
            if (parts.Length > 2)
            {
                if (!ushort.TryParse(parts[2], out build))
                {
                    throw new ArgumentException("Invalid version number; invalid build number", "version");
                }
            }
            if (parts.Length > 3)
            {
                if (!ushort.TryParse(parts[3], out revision))
                {
                    throw new ArgumentException("Invalid version number; invalid revision number", "version");
                }
            }

            long intVersion = 0;
            intVersion |= ((long)major << 48);
            intVersion |= ((long)minor << 32);
            intVersion |= ((long)build << 16);
            intVersion |= revision;
            return intVersion;
        }

        public static bool ThreeFirstNumberDiffer(string version1, string version2)
        {
            return !((VersionToInt64(version1) & unchecked((long)0xFFFFFFFFFFFF0000)) == (VersionToInt64(version2) & unchecked((long)0xFFFFFFFFFFFF0000)));
        }
    }
}
