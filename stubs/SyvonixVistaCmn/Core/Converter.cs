// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// Lenient conversions of request and JSON values (strings, boxed numbers, booleans);
    /// numbers are read in the invariant culture and bad input gives 0 / false.
    /// </summary>
    public static class Converter
    {
        private static readonly Regex EmailPattern = new Regex(
            @"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?)+$",
            RegexOptions.CultureInvariant);

        private static readonly string[] IsoDateFormats =
        {
            "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm",
            "yyyy-MM-ddTHH:mm:ss",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
            "yyyy-MM-ddTHH:mmK",
            "yyyy-MM-ddTHH:mm:ssK",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
            "yyyy-MM-dd HH:mm",
            "yyyy-MM-dd HH:mm:ss",
        };

        /// <summary>
        /// The values of a JSON array as ints (empty for anything else).
        /// </summary>
        public static List<int> ToInts(object values)
        {
            return (values as ArrayList ?? new ArrayList()).Cast<object>().Select(ToInt).ToList();
        }

        public static int ToInt(object value)
        {
            if (value == null || value is DBNull)
            {
                return 0;
            }
            if (value is int)
            {
                return (int)value;
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            double number;
            if (value is string)
            {
                int integer;
                string text = ((string)value).Trim();
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
                {
                    return integer;
                }
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return 0;
                }
            }
            else if (value is IConvertible)
            {
                try
                {
                    number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
            if (double.IsNaN(number) || number >= int.MaxValue + 0.5 || number <= int.MinValue - 0.5)
            {
                return 0;
            }
            return Convert.ToInt32(number);
        }

        public static bool ToBoolean(object value)
        {
            if (value == null || value is DBNull)
            {
                return false;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            string text = value is string ? ((string)value).Trim() : null;
            if (text == null)
            {
                if (!(value is IConvertible))
                {
                    return false;
                }
                try
                {
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            switch (text.ToLowerInvariant())
            {
                case "true":
                case "yes":
                case "on":
                    return true;
                case "":
                case "false":
                case "no":
                case "off":
                    return false;
            }
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return false;
        }

        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && email.Length <= 254 && EmailPattern.IsMatch(email);
        }

        /// <summary>
        /// Reads an ISO 8601 date ("2024-05-01", "2024-05-01T10:30:00", with an optional zone;
        /// zoned values are converted to local time).
        /// </summary>
        public static bool TryFromIsoDate(string text, out DateTime date)
        {
            date = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            return DateTime.TryParseExact(text.Trim(), IsoDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}
