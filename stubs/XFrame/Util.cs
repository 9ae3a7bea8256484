// Stand-in for XFrame.Util._c of the XFrame framework: the value conversions that src/ uses.
using System;
using System.Globalization;

namespace XFrame.Util
{
    public static class _c
    {
        public static string IfNull(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static int ToInt(object value)
        {
            int result;
            return int.TryParse(IfNull(value), out result) ? result : 0;
        }

        public static decimal ToDecimal(object value)
        {
            decimal result;
            return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number,
                CultureInfo.InvariantCulture, out result) ? result : 0;
        }
    }
}
