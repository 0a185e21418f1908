// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;

namespace SyvonixVistaCmn.Core
{
    /// <summary>
    /// Type tests on decoded JSON values: Hashtable, ArrayList, string, double, bool.
    /// </summary>
    public static class TypeUtil
    {
        public static bool IsHash(object value)
        {
            return value is Hashtable;
        }

        public static bool IsArray(object value)
        {
            return value is ArrayList;
        }

        public static bool IsString(object value)
        {
            return value is string;
        }

        public static bool IsNumber(object value)
        {
            return value is double;
        }

        public static bool IsBoolean(object value)
        {
            return value is bool;
        }
    }
}
