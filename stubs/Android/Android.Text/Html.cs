// Stand-in for Android.Text.Html (Mono.Android): HTML to spanned text and back, as Android's converter does it
// (whitespace collapsed, entities decoded, block elements separated by blank lines, inline tags become spans).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Style;
using Java.Lang;
using Org.Xml.Sax;

namespace Android.Text
{
    [Flags]
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        SeparatorLineBreakParagraph = 1,
        SeparatorLineBreakHeading = 2,
        SeparatorLineBreakListItem = 4,
        SeparatorLineBreakList = 8,
        SeparatorLineBreakDiv = 16,
        SeparatorLineBreakBlockquote = 32,
        ModeCompact = 63,
        OptionUseCssColors = 256,
    }

    public enum ToHtmlOptions
    {
        ParagraphLinesConsecutive = 0,
        ParagraphLinesIndividual = 1,
    }

    public partial class Html : Java.Lang.Object
    {
        public partial interface IImageGetter : Android.Runtime.IJavaObject
        {
            Drawable GetDrawable(string source);
        }

        public partial interface ITagHandler : Android.Runtime.IJavaObject
        {
            void HandleTag(bool opening, string tag, IEditable output, IXMLReader xmlReader);
        }

        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy, null, null);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source, flags, null, null);

        public static ISpanned FromHtml(string source, IImageGetter imageGetter, ITagHandler tagHandler) => FromHtml(source, FromHtmlOptions.ModeLegacy, imageGetter, tagHandler);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags, IImageGetter imageGetter, ITagHandler tagHandler)
        {
            return new Converter(source ?? string.Empty, flags, imageGetter, tagHandler).Convert();
        }

        public static string ToHtml(ISpanned text) => ToHtml(text, ToHtmlOptions.ParagraphLinesConsecutive);

        public static string ToHtml(ISpanned text, ToHtmlOptions option)
        {
            var output = new StringBuilder();
            string all = text.ToString();
            if (option == ToHtmlOptions.ParagraphLinesIndividual)
            {
                int start = 0;
                while (start <= all.Length)
                {
                    int next = all.IndexOf('\n', start);
                    if (next < 0)
                    {
                        next = all.Length;
                    }
                    if (next == start)
                    {
                        if (next < all.Length)
                        {
                            output.Append("<br>\n");
                        }
                    }
                    else
                    {
                        // Every paragraph is marked ltr here. Android writes rtl or ltr according
                        // to the paragraph's text direction.
                        output.Append("<p dir=\"ltr\">");
                        WithinParagraph(output, text, start, next);
                        output.Append("</p>\n");
                    }
                    start = next + 1;
                }
            }
            else
            {
                output.Append("<p dir=\"ltr\">");
                int start = 0;
                while (start < all.Length)
                {
                    int next = all.IndexOf('\n', start);
                    if (next < 0)
                    {
                        next = all.Length;
                    }
                    int newlines = 0;
                    while (next < all.Length && all[next] == '\n')
                    {
                        newlines++;
                        next++;
                    }
                    WithinParagraph(output, text, start, next - newlines);
                    if (newlines == 1)
                    {
                        output.Append("<br>\n");
                    }
                    else
                    {
                        for (int i = 2; i < newlines; i++)
                        {
                            output.Append("<br>");
                        }
                        if (next != all.Length)
                        {
                            output.Append("</p>\n<p dir=\"ltr\">");
                        }
                    }
                    start = next;
                }
                output.Append("</p>\n");
            }
            return output.ToString();
        }

        private static void WithinParagraph(StringBuilder output, ISpanned text, int start, int end)
        {
            var characterStyle = Class.FromType(typeof(CharacterStyle));
            for (int i = start; i < end;)
            {
                int next = text.NextSpanTransition(i, end, characterStyle);
                var spans = text.GetSpans(i, next, characterStyle);
                var closers = new List<string>();
                foreach (var span in spans)
                {
                    // Spans of any other type are silently left out. Android also writes, among
                    // others, monospace typeface, superscript, subscript, relative size,
                    // background color and image spans.
                    switch (span)
                    {
                        case StyleSpan style:
                            if ((style.Style & TypefaceStyle.Bold) != 0)
                            {
                                output.Append("<b>");
                                closers.Add("</b>");
                            }
                            if ((style.Style & TypefaceStyle.Italic) != 0)
                            {
                                output.Append("<i>");
                                closers.Add("</i>");
                            }
                            break;
                        case UnderlineSpan _:
                            output.Append("<u>");
                            closers.Add("</u>");
                            break;
                        case StrikethroughSpan _:
                            output.Append("<span style=\"text-decoration:line-through;\">");
                            closers.Add("</span>");
                            break;
                        case URLSpan url:
                            output.Append("<a href=\"").Append(url.URL).Append("\">");
                            closers.Add("</a>");
                            break;
                        case AbsoluteSizeSpan size:
                            // A size not in dips is written in em here. Android divides it by the
                            // screen density and writes px.
                            output.Append("<span style=\"font-size:").Append(size.Size.ToString(CultureInfo.InvariantCulture)).Append(size.Dip ? "px" : "em").Append(";\">");
                            closers.Add("</span>");
                            break;
                        case ForegroundColorSpan color:
                            output.Append("<span style=\"color:#").Append((color.ForegroundColor & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture)).Append(";\">");
                            closers.Add("</span>");
                            break;
                    }
                }
                EscapeInto(output, text, i, next);
                for (int k = closers.Count - 1; k >= 0; k--)
                {
                    output.Append(closers[k]);
                }
                i = next;
            }
        }

        private static void EscapeInto(StringBuilder output, ICharSequence text, int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                char c = text.CharAt(i);
                if (c == '<')
                {
                    output.Append("&lt;");
                }
                else if (c == '>')
                {
                    output.Append("&gt;");
                }
                else if (c == '&')
                {
                    output.Append("&amp;");
                }
                else if (char.IsHighSurrogate(c) && i + 1 < end && char.IsLowSurrogate(text.CharAt(i + 1)))
                {
                    output.Append("&#").Append(char.ConvertToUtf32(c, text.CharAt(i + 1))).Append(';');
                    i++;
                }
                else if (c > '~' || c < ' ')
                {
                    output.Append("&#").Append((int)c).Append(';');
                }
                else if (c == ' ')
                {
                    while (i + 1 < end && text.CharAt(i + 1) == ' ')
                    {
                        output.Append("&nbsp;");
                        i++;
                    }
                    output.Append(' ');
                }
                else
                {
                    output.Append(c);
                }
            }
        }

        private sealed class Converter
        {
            private sealed class Open
            {
                public string Tag;
                public int Start;
                public Dictionary<string, string> Attributes;
            }

            private readonly string source;
            private readonly FromHtmlOptions flags;
            private readonly IImageGetter imageGetter;
            private readonly ITagHandler tagHandler;
            private readonly SpannableStringBuilder output = new SpannableStringBuilder();
            private readonly List<Open> open = new List<Open>();

            public Converter(string source, FromHtmlOptions flags, IImageGetter imageGetter, ITagHandler tagHandler)
            {
                this.source = source;
                this.flags = flags;
                this.imageGetter = imageGetter;
                this.tagHandler = tagHandler;
            }

            public ISpanned Convert()
            {
                int i = 0;
                while (i < source.Length)
                {
                    int lt = source.IndexOf('<', i);
                    if (lt < 0)
                    {
                        Characters(source.Substring(i));
                        break;
                    }
                    if (lt > i)
                    {
                        Characters(source.Substring(i, lt - i));
                    }
                    if (string.CompareOrdinal(source, lt, "<!--", 0, 4) == 0)
                    {
                        int close = source.IndexOf("-->", lt + 4, StringComparison.Ordinal);
                        i = close < 0 ? source.Length : close + 3;
                        continue;
                    }
                    int gt = source.IndexOf('>', lt + 1);
                    if (gt < 0 || lt + 1 >= source.Length || !(char.IsLetter(source[lt + 1]) || source[lt + 1] == '/' || source[lt + 1] == '!' || source[lt + 1] == '?'))
                    {
                        Characters(source.Substring(lt, 1));
                        i = lt + 1;
                        continue;
                    }
                    Tag(source.Substring(lt + 1, gt - lt - 1));
                    i = gt + 1;
                }
                return output;
            }

            private void Tag(string body)
            {
                if (body.StartsWith("!", StringComparison.Ordinal) || body.StartsWith("?", StringComparison.Ordinal))
                {
                    return;
                }
                bool closing = body.StartsWith("/", StringComparison.Ordinal);
                if (closing)
                {
                    body = body.Substring(1);
                }
                bool selfClosing = body.EndsWith("/", StringComparison.Ordinal);
                if (selfClosing)
                {
                    body = body.Substring(0, body.Length - 1);
                }
                int n = 0;
                while (n < body.Length && !char.IsWhiteSpace(body[n]))
                {
                    n++;
                }
                string name = body.Substring(0, n).ToLowerInvariant();
                if (name.Length == 0)
                {
                    return;
                }
                if (closing)
                {
                    End(name);
                    return;
                }
                Start(name, ParseAttributes(body.Substring(n)));
                if (selfClosing)
                {
                    End(name);
                }
            }

            private static Dictionary<string, string> ParseAttributes(string text)
            {
                var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                int i = 0;
                while (i < text.Length)
                {
                    while (i < text.Length && char.IsWhiteSpace(text[i]))
                    {
                        i++;
                    }
                    int nameStart = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '=')
                    {
                        i++;
                    }
                    string name = text.Substring(nameStart, i - nameStart);
                    while (i < text.Length && char.IsWhiteSpace(text[i]))
                    {
                        i++;
                    }
                    string value = string.Empty;
                    if (i < text.Length && text[i] == '=')
                    {
                        i++;
                        while (i < text.Length && char.IsWhiteSpace(text[i]))
                        {
                            i++;
                        }
                        if (i < text.Length && (text[i] == '"' || text[i] == '\''))
                        {
                            char quote = text[i];
                            int close = text.IndexOf(quote, i + 1);
                            if (close < 0)
                            {
                                close = text.Length;
                            }
                            value = text.Substring(i + 1, close - i - 1);
                            i = close + 1;
                        }
                        else
                        {
                            int valueStart = i;
                            while (i < text.Length && !char.IsWhiteSpace(text[i]))
                            {
                                i++;
                            }
                            value = text.Substring(valueStart, i - valueStart);
                        }
                    }
                    if (name.Length > 0)
                    {
                        attributes[name] = WebUtility.HtmlDecode(value);
                    }
                }
                return attributes;
            }

            private int Margin(FromHtmlOptions flag) => (flags & flag) != 0 ? 1 : 2;

            private int BlockMargin(string tag)
            {
                switch (tag)
                {
                    case "p": return Margin(FromHtmlOptions.SeparatorLineBreakParagraph);
                    case "div": return Margin(FromHtmlOptions.SeparatorLineBreakDiv);
                    case "ul": return Margin(FromHtmlOptions.SeparatorLineBreakList);
                    case "li": return Margin(FromHtmlOptions.SeparatorLineBreakListItem);
                    case "blockquote": return Margin(FromHtmlOptions.SeparatorLineBreakBlockquote);
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6": return Margin(FromHtmlOptions.SeparatorLineBreakHeading);
                }
                return 0;
            }

            private void Start(string tag, Dictionary<string, string> attributes)
            {
                switch (tag)
                {
                    case "br":
                        output.Append("\n");
                        return;
                    case "img":
                        Image(attributes);
                        return;
                    case "p":
                    case "div":
                    case "ul":
                    case "li":
                    case "blockquote":
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6":
                        AppendNewlines(BlockMargin(tag));
                        Push(tag, attributes);
                        return;
                    case "span":
                    case "strong":
                    case "b":
                    case "em":
                    case "cite":
                    case "dfn":
                    case "i":
                    case "big":
                    case "small":
                    case "font":
                    case "tt":
                    case "a":
                    case "u":
                    case "del":
                    case "s":
                    case "strike":
                    case "sup":
                    case "sub":
                        Push(tag, attributes);
                        return;
                }
                // The tag handler gets null for the XML reader here. Android passes the parser's
                // reader, so a handler can read the tag's attributes.
                tagHandler?.HandleTag(true, tag, output, null);
            }

            private void End(string tag)
            {
                switch (tag)
                {
                    case "br":
                    case "img":
                        return;
                    case "p":
                    case "div":
                    case "ul":
                    case "li":
                    case "blockquote":
                        // Only line spacing is added here. Android also puts a bullet span on each
                        // li and a quote span on each blockquote.
                        Pop(tag);
                        AppendNewlines(BlockMargin(tag));
                        return;
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6":
                        {
                            var element = Pop(tag);
                            if (element != null)
                            {
                                // Headings get bold only. Android also enlarges them with a
                                // relative size span chosen by heading level.
                                Span(new StyleSpan(TypefaceStyle.Bold), element.Start);
                            }
                            AppendNewlines(BlockMargin(tag));
                            return;
                        }
                    case "strong":
                    case "b":
                        Close(tag, () => new StyleSpan(TypefaceStyle.Bold));
                        return;
                    case "em":
                    case "cite":
                    case "dfn":
                    case "i":
                        Close(tag, () => new StyleSpan(TypefaceStyle.Italic));
                        return;
                    case "u":
                        Close(tag, () => new UnderlineSpan());
                        return;
                    case "del":
                    case "s":
                    case "strike":
                        Close(tag, () => new StrikethroughSpan());
                        return;
                    case "a":
                        {
                            var element = Pop(tag);
                            if (element != null && element.Attributes.TryGetValue("href", out string href))
                            {
                                Span(new URLSpan(href), element.Start);
                            }
                            return;
                        }
                    case "font":
                    case "span":
                        {
                            var element = Pop(tag);
                            // Either tag takes only a color, parsed by Color.ParseColor, and the
                            // use-CSS-colors option is never read. Android also applies a font's
                            // face attribute and a span's background color and line-through style.
                            if (element != null && TryGetColor(element.Attributes, out Color color))
                            {
                                Span(new ForegroundColorSpan(color), element.Start);
                            }
                            return;
                        }
                    case "big":
                    case "small":
                    case "tt":
                    case "sup":
                    case "sub":
                        // These close with no span. Android marks big and small with relative size
                        // spans, tt with a monospace typeface span, and sup and sub with
                        // superscript and subscript spans.
                        Pop(tag);
                        return;
                }
                tagHandler?.HandleTag(false, tag, output, null);
            }

            private static bool TryGetColor(Dictionary<string, string> attributes, out Color color)
            {
                color = default(Color);
                string value = null;
                if (attributes.TryGetValue("color", out string direct))
                {
                    value = direct;
                }
                else if (attributes.TryGetValue("style", out string style))
                {
                    foreach (var part in style.Split(';'))
                    {
                        int colon = part.IndexOf(':');
                        if (colon > 0 && part.Substring(0, colon).Trim().Equals("color", StringComparison.OrdinalIgnoreCase))
                        {
                            value = part.Substring(colon + 1).Trim();
                        }
                    }
                }
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }
                try
                {
                    color = Color.ParseColor(value);
                    return true;
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }

            private void Image(Dictionary<string, string> attributes)
            {
                attributes.TryGetValue("src", out string src);
                // The drawable is fetched but dropped, and no ImageSpan is set over the object
                // replacement character. Android spans that character with the drawable, or with a
                // default placeholder image when there is none.
                imageGetter?.GetDrawable(src);
                output.Append("\uFFFC");
            }

            private void Push(string tag, Dictionary<string, string> attributes)
            {
                open.Add(new Open { Tag = tag, Start = output.Length(), Attributes = attributes });
            }

            private Open Pop(string tag)
            {
                for (int k = open.Count - 1; k >= 0; k--)
                {
                    if (open[k].Tag == tag)
                    {
                        var element = open[k];
                        open.RemoveAt(k);
                        return element;
                    }
                }
                return null;
            }

            private void Close(string tag, Func<Java.Lang.Object> span)
            {
                var element = Pop(tag);
                if (element != null)
                {
                    Span(span(), element.Start);
                }
            }

            private void Span(Java.Lang.Object span, int start)
            {
                int end = output.Length();
                if (end > start)
                {
                    output.SetSpan(span, start, end, SpanTypes.ExclusiveExclusive);
                }
            }

            private void AppendNewlines(int minimum)
            {
                int length = output.Length();
                if (length == 0)
                {
                    return;
                }
                int existing = 0;
                for (int k = length - 1; k >= 0 && output.CharAt(k) == '\n'; k--)
                {
                    existing++;
                }
                for (int k = existing; k < minimum; k++)
                {
                    output.Append("\n");
                }
            }

            private void Characters(string raw)
            {
                string text = WebUtility.HtmlDecode(raw);
                var chunk = new StringBuilder();
                foreach (char c in text)
                {
                    if (c == ' ' || c == '\n' || c == '\t' || c == '\r')
                    {
                        char previous;
                        if (chunk.Length > 0)
                        {
                            previous = chunk[chunk.Length - 1];
                        }
                        else
                        {
                            int length = output.Length();
                            previous = length == 0 ? '\n' : output.CharAt(length - 1);
                        }
                        if (previous != ' ' && previous != '\n')
                        {
                            chunk.Append(' ');
                        }
                    }
                    else
                    {
                        chunk.Append(c);
                    }
                }
                output.Append(chunk.ToString());
            }
        }
    }
}
