/*
 * Adds a string helper that trims and truncates text before it goes into gateway request fields.
 */
using System;

namespace EWayAPI
{
    public static class EwayExtensions
    {
        /// <summary>
        /// Null, empty or all-space input gives an empty string. "  abcdef " with 4 gives "abcd".
        /// </summary>
        public static string LimitChars(this string str, int maxChars)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            str = str.Trim();
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            if (str.Length > maxChars)
            {
                return str.Substring(0, maxChars);
            }
            return str;
        }
    }
}
