/*
 * Converts any object through its string form; the numeric conversions return 0 rather than
 * throwing for null, empty, non-numeric or out-of-range input.
 */
using System;

namespace GeneralClass
{
    public static class BrironexConvert
    {
        public static short ToInt16(object value)
        {
            short result;
            short.TryParse(Convert.ToString(value), out result);
            return result;
        }

        public static long ToInt64(object value)
        {
            long result;
            long.TryParse(Convert.ToString(value), out result);
            return result;
        }

        public static string ToString(object value)
        {
            return Convert.ToString(value);
        }
    }
}
