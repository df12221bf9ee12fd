/*
 * An Html tag handler that adds strikethrough for strike, s and del tags, and leaves every other
 * tag alone. An opening tag places an empty Strike marker at the current end of the output. A
 * closing tag finds the last marker, removes it, and covers the text from the marker's position to
 * the current end with a StrikethroughSpan.
 */
using System.Linq;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using Org.Xml.Sax;

namespace SOLTAVEX.Mobile.Droid
{
	public class HtmlTagHandler : Java.Lang.Object, Android.Text.Html.ITagHandler
    {
		public void HandleTag(bool opening, string tag, IEditable output, IXMLReader xmlReader)
        {
			if (tag == "strike" || tag == "s" || tag == "del")
            {
				var text = output as SpannableStringBuilder;
				if (opening)
                {
					Start(text, new Strike());
                }
                else
                {
					End(text, Class.FromType(typeof(Strike)), new StrikethroughSpan());
                }
            }
        }

		private static void Start(SpannableStringBuilder text, Object mark)
        {
			var length = text.Length();
			// A zero-length MarkMark span stays at this position while parsed text is appended
			// after it, so it records where the struck text starts.
			text.SetSpan(mark, length, length, SpanTypes.MarkMark);
		}

		private static void End(SpannableStringBuilder text, Class kind, Object newSpan)
        {
			var length = text.Length();
			var last = GetLast(text, kind);
			var start = text.GetSpanStart(last);
			text.RemoveSpan(last);
			// A closing tag that directly follows its opening tag covers no text, so no span is
			// added; otherwise, for example, a marker at 2 with output length 4 strikes characters
			// 2 to 4.
			if (start != length)
			{
				// ExclusiveExclusive keeps text appended later from extending the strikethrough.
				text.SetSpan(newSpan, start, length, SpanTypes.ExclusiveExclusive);
			}
		}

		private static Object GetLast(ISpanned text, Class kind)
        {
			var length = text.Length();
			var spans = text.GetSpans(0, length, kind);
			if (spans.Length == 0)
            {
				return null;
			}
			return spans.Last();
		}
	}

	/// <summary>
	/// An empty marker type whose class acts only as the filter that finds pending opening tags.
	/// </summary>
	class Strike : Java.Lang.Object
    {

    }
}
