/*
 * Converts sizes between pixels at 96 per inch and points at 72 per inch, and replaces any result
 * above 72 with 12. Example: 16 px gives 12 pt, while 120 px gives 90, which becomes 12.
 */
namespace DorraRo.Utils
{
    public static class DoubleExtensions
    {

        public static double ConvertToQualifiedDoublePt(this double value)
        {
            value = value * 72d / 96d;
            if (value > 72)
            {
                return 12.0;
            }
            else
            {
                return value;
            }
        }

        public static double ConvertToQualifiedDoublePx(this double value)
        {
            value = value * 96d / 72d;
            // Example: 12 pt becomes 16 px, while 60 pt gives 80 and is replaced by 12.
            if (value > 72)
            {
                return 12.0;
            }
            else
            {
                return value;
            }
        }
    }
}
