using System;
using System.Text.RegularExpressions;

namespace Cylatra
{
    public static class Text
    {
        /// <summary>
        /// Turns JavaScript \uXXXX escapes into their characters; every other escape, such as \",
        /// is left as it stands.
        /// </summary>
        public static string DecodeJSString(string text)
        {
            return Regex.Replace(text, @"\\u([0-9a-fA-F]{4})", match => ((char)Convert.ToInt32(match.Groups[1].Value, 16)).ToString());
        }
    }
}
