using System.Text.RegularExpressions;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
    public static class RichTextEditHelper
    {
        /// <summary>
        /// Shows saved rich text in an editor, one paragraph a line: the paragraph tags (and plain line breaks) of the saved text become line breaks,
        /// which the HTML reader would otherwise merge or space out.
        /// </summary>
        public static void DecodeAndSetTextWithPWorkaround(TextView textView, string text)
        {
            var html = (text ?? string.Empty).Replace("\r\n", "\n");
            // Opening tags with attributes are matched too, such as <p dir="ltr">.
            html = Regex.Replace(html, "<p(\\s[^>]*)?>", string.Empty, RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "</p>\\n?", "\n", RegexOptions.IgnoreCase);
            // Example: "<p>a</p>\n<p>b</p>\n" becomes "a\nb", and then "a<br>b".
            html = html.TrimEnd('\n').Replace("\n", "<br>");

            textView.TextFormatted = html.ToHtml();
        }
    }
}
