using System.Net;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Static helper; HtmlDecode below passes straight to WebUtility.
    /// </summary>
    public static class HttpEncoder
    {
        /// <summary>
        /// Turns HTML character references (&amp;amp;, &amp;#39;, &amp;nbsp;…) back into the characters they stand for.
        /// </summary>
        public static string HtmlDecode(string value)
        {
            // Unrecognised or malformed references are left in the text as written.
            return WebUtility.HtmlDecode(value);
        }
    }
}
