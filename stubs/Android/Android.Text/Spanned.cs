// Stand-in for Android.Text.ISpanned, ISpannable, IEditable, SpanTypes and IInputFilter (Mono.Android).
using System;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        MarkMark = 17,
        InclusiveInclusive = 18,
        MarkPoint = 18,
        ExclusiveExclusive = 33,
        PointMark = 33,
        ExclusiveInclusive = 34,
        PointPoint = 34,
    }

    public partial interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
        int NextSpanTransition(int start, int limit, Class type);
    }

    public partial interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public partial interface IEditable : ISpannable
    {
        IInputFilter[] GetFilters();
        void SetFilters(IInputFilter[] filters);
        IEditable Append(ICharSequence text);
        IEditable Append(string text);
        IEditable Insert(int where, ICharSequence text);
        IEditable Insert(int where, string text);
        IEditable Delete(int st, int en);
        IEditable Replace(int st, int en, ICharSequence text);
        IEditable Replace(int st, int en, string text);
        void Clear();
        void ClearSpans();
    }

    public partial interface IInputFilter : Android.Runtime.IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public partial class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0)
            {
                return new Java.Lang.String(string.Empty);
            }
            if (keep >= end - start)
            {
                return null;
            }
            // Android's LengthFilter steps back one char when the cut would split a surrogate
            // pair, and gives empty text if nothing is left. This stub cuts at start + keep as is.
            return source.SubSequenceFormatted(start, start + keep);
        }
    }
}
