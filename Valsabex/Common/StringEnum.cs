/*
 * Maps enum members to the text given by their StringValue attribute, and maps that text back to
 * members.
 */
namespace Valsabex.Common
{
    using System;
    using System.Reflection;

    public static class StringEnum
    {
        /// <summary>
        /// Returns the first StringValue on the member's field, or null when it has none. A value
        /// that isn't a single named member, such as a combined flags value or an undefined number,
        /// finds no field and throws.
        /// </summary>
        public static string GetString(Enum value)
        {
            string output = null;
            StringValue[] attrs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(StringValue), false) as StringValue[];
            if ((attrs != null) && (attrs.Length > 0))
            {
                output = attrs[0].Value;
            }
            return output;
        }

        /// <summary>
        /// Scans members in Enum.GetValues order and returns the first whose text equals the input
        /// exactly, case included; otherwise returns default(T).
        /// </summary>
        public static T ToEnum<T>(this string value)
        {
            Type t = typeof(T);
            foreach (Enum val in Enum.GetValues(t))
            {
                if (GetString(val)?.Equals(value) == true)
                {
                    return (T)Convert.ChangeType(val, typeof(T));
                }
            }
            return default(T);
        }
    }
}
