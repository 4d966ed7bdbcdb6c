/*
 * Converts color text to WPF colors and System.Drawing colors to hex text; invalid text yields
 * white, and longer hex text is read with alpha last.
 */
using System.Windows.Media;

namespace RALDATIA.Common.Extensions
{
    public static class ColorExtensions
    {
        public static Color ToColor(this string color)
        {
            var converter = new ColorConverter();

            if (converter.IsValid(color))
            {
                // Longer hex such as #FF000080 moves its last two digits to the front, giving
                // #80FF0000: red with alpha 0x80.
                if (color.StartsWith("#") && color.Length > 7)
                {
                    color = color.Trim('#');

                    var startValue = color.Substring(color.Length - 2);
                    var endValue = color.Substring(0, color.Length - 2);

                    var hex = "#" + startValue + endValue;

                    return (Color)ColorConverter.ConvertFromString(hex);
                }

                return (Color)ColorConverter.ConvertFromString(color);
            }

            return Colors.White;
        }

        public static string ToHexString(this System.Drawing.Color c)
        {
            // Alpha is dropped, so only the red, green and blue channels appear.
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }
    }
}
