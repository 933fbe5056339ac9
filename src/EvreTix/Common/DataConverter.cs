/*
 * Lenient conversions: null or unparseable text falls back to 0 or DateTime.MinValue instead of
 * throwing.
 */
using System;

namespace EvreTix.Common
{
    public static class DataConverter
    {
        public static int CLng(object value)
        {
            // The value goes through double first, so "12.7" becomes 13. A value beyond the int
            // range throws.
            return Convert.ToInt32(CDouble(value));
        }

        public static double CDouble(object value)
        {
            double result;
            double.TryParse(Convert.ToString(value), out result);
            return result;
        }

        public static DateTime CDate(object value)
        {
            DateTime result;
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            DateTime.TryParse(Convert.ToString(value), out result);
            return result;
        }
    }
}
