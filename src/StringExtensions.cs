using System;
using System.Net;

namespace Componax.ExtensionMethods
{
    public static class StringExtensions
    {
        /// <summary>
        /// Encodes the text so that characters such as &amp;, &lt;, &gt; and quotes become entities,
        /// for example "A &amp; B" becomes "A &amp;amp; B".
        /// </summary>
        public static string HtmlEncode(this string str)
        {
            return WebUtility.HtmlEncode(str);
        }
    }
}
