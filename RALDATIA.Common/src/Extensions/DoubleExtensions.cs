/*
 * Compares doubles, plain and nullable, within an absolute tolerance that defaults to 0.005.
 */
using System;

namespace RALDATIA.Common.Extensions
{
    public static class DoubleExtensions
    {
        public static bool IsEqual(this double valueL, double valueR, double tolerance = 0.005)
        {
            // The comparison is strict: 1.0 and 1.004 match, while 1.0 and 1.01 do not.
            return Math.Abs(valueL - valueR) < tolerance;
        }

        public static bool IsEqual(this double? valueL, double? valueR, double tolerance = 0.005)
        {
            if (!valueL.HasValue && valueR.HasValue)
            {
                return false;
            }

            if (valueL.HasValue && !valueR.HasValue)
            {
                return false;
            }

            // Both sides are null here, which counts as equal.
            if (!valueL.HasValue)
            {
                return true;
            }

            return IsEqual(valueL.Value, valueR.Value, tolerance);
        }
    }
}
