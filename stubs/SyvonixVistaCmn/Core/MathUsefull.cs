// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Globalization;

namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// IsNumber: a boxed numeric value, or text holding a finite number in the invariant culture.
    /// </summary>
    public static class MathUsefull
    {
        public static bool IsNumber(object value)
        {
            if (value == null || value is bool || value is char || value is Enum)
            {
                return false;
            }
            if (value is double)
            {
                return !double.IsNaN((double)value) && !double.IsInfinity((double)value);
            }
            if (value is float)
            {
                return !float.IsNaN((float)value) && !float.IsInfinity((float)value);
            }
            if (value is int || value is long || value is short || value is byte || value is decimal
                || value is sbyte || value is uint || value is ulong || value is ushort)
            {
                return true;
            }
            string text = value as string;
            if (text == null)
            {
                return false;
            }
            double number;
            return double.TryParse(text.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out number)
                && !double.IsNaN(number) && !double.IsInfinity(number);
        }
    }
}
