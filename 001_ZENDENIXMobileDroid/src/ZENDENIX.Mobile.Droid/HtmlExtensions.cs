/*
 * Text helpers that parse HTML into styled text, color every occurrence of a substring in a
 * TextView, and replace link spans with copies drawn without an underline.
 */
#region

using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Java.Lang;
using ZENDENIX.Mobile.Shared;
using SOLTAVEX.Mobile.Droid;

#endregion

namespace ZENDENIX.Mobile.Droid
{
	public static class HtmlExtensions
	{
		/// <summary>
		/// Null becomes empty text; from Android N onward the legacy mode flag is passed, older
		/// versions use the overload without flags, and both use HtmlTagHandler.
		/// </summary>
		public static ISpanned ToHtml(this string text)
		{
			text ??= "";
			return DeviceHelper.OSFlavor >= BuildVersionCodes.N ?
				Html.FromHtml(text, FromHtmlOptions.ModeLegacy, null, new HtmlTagHandler()) :
				Html.FromHtml(text, null, new HtmlTagHandler());
		}


		/// <summary>
		/// Each match from AllIndexesOf gets a color span and, if textSize is given, a size span in
		/// pixels over the same range.
		/// </summary>
		public static void SetTextWithColorSpan(this TextView textView, string text, string colorText, int colorResourceId, int? textSize = null)
		{
			var color = new Color(ResourceHelper.GetColor(colorResourceId));
			textView.SetText(text, TextView.BufferType.Spannable);
			var str = new SpannableStringBuilder(textView.TextFormatted);

			foreach (var index in text.AllIndexesOf(colorText))
			{
				str.SetSpan(new ForegroundColorSpan(color), index, index + colorText.Length, SpanTypes.ExclusiveExclusive);
				if (textSize.HasValue)
				{
					str.SetSpan(new AbsoluteSizeSpan(textSize.Value), index, index + colorText.Length, SpanTypes.ExclusiveExclusive);
				}
			}

			textView.TextFormatted = str;
		}


		public static void StripUnderlinesFromLinks(this TextView textView)
		{
			if (textView == null)
				return;

			var str = new SpannableStringBuilder(textView.TextFormatted);
			var spans = str.GetSpans(0, str.Length(), Class.FromType(typeof(URLSpan)));

			// Each link keeps its range and URL; only the span object is replaced.
			foreach (URLSpan span in spans)
			{
				int start = str.GetSpanStart(span),
					 end = str.GetSpanEnd(span);
				str.RemoveSpan(span);
				var noUnderline = new URLSpanNoUnderline(span.URL);
				str.SetSpan(noUnderline, start, end, 0);
			}

			textView.TextFormatted = str;
		}


	}


	internal class URLSpanNoUnderline : URLSpan
	{
		public URLSpanNoUnderline(string url) : base(url)
		{
		}

		/// <summary>
		/// Base styling such as the link color stays, and only the underline is turned off.
		/// </summary>
		public override void UpdateDrawState(TextPaint ds)
		{
			base.UpdateDrawState(ds);
			ds.UnderlineText = false;
		}
	}
}
