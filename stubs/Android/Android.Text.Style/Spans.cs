// Stand-in for the Android.Text.Style spans (Mono.Android): they mark ranges of text; nothing is drawn.
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Text.Style
{
    public enum SpanAlign
    {
        Bottom = 0,
        Baseline = 1,
        Center = 2,
    }

    public abstract partial class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract partial class MetricAffectingSpan : CharacterStyle
    {
        public virtual void UpdateMeasureState(TextPaint textPaint) { }
    }

    public partial class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }

        /// <summary>
        /// The paint is left unchanged, where Android applies the bold or italic style to the
        /// paint's typeface.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds) { }
    }

    public partial class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color.ToArgb();
        }

        public int ForegroundColor { get; }

        public override void UpdateDrawState(TextPaint ds)
        {
            ds.Color = new Color(ForegroundColor);
        }
    }

    public partial class AbsoluteSizeSpan : MetricAffectingSpan
    {
        public AbsoluteSizeSpan(int size) : this(size, false) { }

        public AbsoluteSizeSpan(int size, bool dip)
        {
            Size = size;
            Dip = dip;
        }

        public int Size { get; }
        public bool Dip { get; }

        public override void UpdateDrawState(TextPaint ds)
        {
            // The size is applied as given even when Dip is set. Android scales a dip size by the
            // screen density.
            ds.TextSize = Size;
        }
    }

    public partial class UnderlineSpan : CharacterStyle
    {
        public UnderlineSpan() { }

        public override void UpdateDrawState(TextPaint ds)
        {
            ds.UnderlineText = true;
        }
    }

    public partial class StrikethroughSpan : CharacterStyle
    {
        public StrikethroughSpan() { }

        public override void UpdateDrawState(TextPaint ds)
        {
            ds.StrikeThruText = true;
        }
    }

    public abstract partial class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);

        public override void UpdateDrawState(TextPaint ds)
        {
            // This only underlines. Android's ClickableSpan also sets the text color to the
            // paint's link color.
            ds.UnderlineText = true;
        }
    }

    public partial class URLSpan : ClickableSpan
    {
        public URLSpan(string url)
        {
            URL = url;
        }

        public string URL { get; }

        // As Android: asks for an activity to view the address; none there, nothing happens.
        public override void OnClick(View widget)
        {
            try
            {
                widget.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL)));
            }
            catch (ActivityNotFoundException)
            {
            }
        }
    }

    public partial class ImageSpan : CharacterStyle
    {
        public ImageSpan(Context context, int resourceId, SpanAlign verticalAlignment)
        {
            ResourceId = resourceId;
            VerticalAlignment = verticalAlignment;
        }

        public ImageSpan(Context context, int resourceId) : this(context, resourceId, SpanAlign.Bottom) { }

        public int ResourceId { get; }
        public SpanAlign VerticalAlignment { get; }

        public override void UpdateDrawState(TextPaint ds) { }
    }
}
