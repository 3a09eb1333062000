/*
 * Small extension helpers that map sex codes to gender words, convert between null and DBNull,
 * trim an object's text and find the innermost exception.
 */
using System;

namespace Velvirex.SyncSide
{
	public static class Extensions
	{
        public static string ConvertSLSexToGender(this string sex)
        {
            // ToLower throws on a null input. Matching ignores case, so "F" gives Female. An
            // unmatched code is returned with its original casing, e.g. "X" stays "X".
            switch (sex.ToLower())
            {
                case "gaweca":
                    return "Male";
                case "weca":
                    return "Female";
                case "f":
                    return "Female";
                case "m":
                    return "Male";
                case "u":
                    return "Unknown";
                case "":
                    return "";
                default:
                    return sex;
            }
        }

        public static object DbNullToNull(this object obj)
        {
            switch (obj)
            {
                case DBNull _:
                    return null;
                default:
                    return obj;
            }
        }

        public static string ToStringFromObject(this object obj)
        {
            if (obj == null) return "";

            var val = obj.ToString().Trim();
            // A value whose trimmed text is exactly [] is treated like null and yields an empty
            // string.
            if (val == "[]")
                return "";

            return val;
        }

        public static object NullToDbNull(this object obj)
        {
            return obj ?? DBNull.Value;
        }

        public static bool IsDbNull(this object obj)
        {
            return obj is DBNull;
        }

        public static T DefaultIfNull<T>(this Nullable<T> obj, T defaultValue = default(T)) where T : struct
        {
            return obj ?? defaultValue;
        }

        public static string EnumToString(this Enum obj)
        {
            // Enum.GetName returns null for a value that no single named member has.
            return Enum.GetName(obj.GetType(), obj);
        }

        public static Exception GetInnerException(this Exception ex)
        {
            var res = ex;
            // Follows InnerException until the deepest one; ex itself must not be null.
            while (res.InnerException != null)
                res = res.InnerException;

            return res;
        }
    }
}
