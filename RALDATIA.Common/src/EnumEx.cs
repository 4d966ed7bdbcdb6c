using System;

namespace RALDATIA.Common
{
    /// <summary>
    ///     Class that contains extensions methods for the <see cref="Enum" /> class
    /// </summary>
    public static class EnumEx
    {
        /// <summary>
        ///     Determines whether the specified value has been set.
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum.</typeparam>
        /// <param name="values">The values.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static bool Check<TEnum>(TEnum values, TEnum value)
        {
            // Convert.ToInt32 throws OverflowException for enum values outside Int32, such as
            // large long or ulong values.
            var enumValues = Convert.ToInt32(values);
            var enumValue = Convert.ToInt32(value);

            // A value of zero always returns true, because any flags AND 0 equal 0.
            return (enumValues & enumValue) == enumValue;
        }

        /// <summary>
        ///     Toggles the specified value.
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum.</typeparam>
        /// <param name="values">The values.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static TEnum Toggle<TEnum>(TEnum values, TEnum value)
            where TEnum : struct
        {
            var enumValues = Convert.ToInt32(values);
            var enumValue = Convert.ToInt32(value);

            // If all bits of value are already set they are cleared, otherwise they are all set;
            // for example, toggling 0b011 in 0b001 gives 0b011.
            return (TEnum)(object) ((enumValues & enumValue) == enumValue ?
                    enumValues & ~enumValue :
                    enumValues | enumValue);
        }
    }
}
