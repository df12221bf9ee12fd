// Stand-in for Android.Text.SpannableStringBuilder, SpannableString and SpannedString (Mono.Android).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;

namespace Android.Text
{
    // Text with spans: the shared store behind the three spanned-text classes.
    internal sealed class SpanStore
    {
        private sealed class Span
        {
            public Java.Lang.Object What;
            public int Start;
            public int End;
            public SpanTypes Flags;
        }

        private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();
        private readonly List<Span> spans = new List<Span>();

        public SpanStore(ICharSequence source, int start, int end)
        {
            // A null source gives empty text in this stub, whereas Android's
            // SpannableStringBuilder(CharSequence) throws a NullPointerException when it reads the
            // source length.
            if (source == null)
            {
                return;
            }
            text.Append(source.ToString(), start, end - start);
            if (source is ISpanned spanned)
            {
                // Every span of the source is copied in this stub, NoCopySpan markers included,
                // while Android's spanned-text constructors skip those.
                foreach (var what in spanned.GetSpans(start, end, null))
                {
                    int st = System.Math.Max(spanned.GetSpanStart(what), start) - start;
                    int en = System.Math.Min(spanned.GetSpanEnd(what), end) - start;
                    spans.Add(new Span { What = what, Start = st, End = en, Flags = spanned.GetSpanFlags(what) });
                }
            }
        }

        public int Length => text.Length;
        public char CharAt(int index) => text[index];
        public override string ToString() => text.ToString();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (what == null)
            {
                return;
            }
            // Android throws IndexOutOfBoundsException for a bad range, where this stub throws
            // ArgumentOutOfRangeException. A zero-length exclusive-exclusive span is stored here,
            // while Android's SpannableStringBuilder logs an error and drops it.
            if (start < 0 || end > text.Length || start > end)
            {
                throw new System.ArgumentOutOfRangeException(nameof(start), "setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
            }
            var span = spans.FirstOrDefault(s => ReferenceEquals(s.What, what));
            if (span == null)
            {
                span = new Span { What = what };
                spans.Add(span);
            }
            span.Start = start;
            span.End = end;
            span.Flags = flags;
        }

        public void RemoveSpan(Java.Lang.Object what) => spans.RemoveAll(s => ReferenceEquals(s.What, what));

        public void ClearSpans() => spans.Clear();

        public int GetSpanStart(Java.Lang.Object what) => spans.FirstOrDefault(s => ReferenceEquals(s.What, what))?.Start ?? -1;

        public int GetSpanEnd(Java.Lang.Object what) => spans.FirstOrDefault(s => ReferenceEquals(s.What, what))?.End ?? -1;

        public SpanTypes GetSpanFlags(Java.Lang.Object what) => spans.FirstOrDefault(s => ReferenceEquals(s.What, what))?.Flags ?? 0;

        public Java.Lang.Object[] GetSpans(int start, int end, Class type)
        {
            var result = new List<Java.Lang.Object>();
            foreach (var span in spans)
            {
                if (type != null && !type.Type.IsInstanceOfType(span.What))
                {
                    continue;
                }
                if (span.Start > end || span.End < start)
                {
                    continue;
                }
                if (span.Start != span.End && start != end && (span.Start == end || span.End == start))
                {
                    continue;
                }
                result.Add(span.What);
            }
            return result.ToArray();
        }

        public int NextSpanTransition(int start, int limit, Class type)
        {
            foreach (var span in spans)
            {
                if (type != null && !type.Type.IsInstanceOfType(span.What))
                {
                    continue;
                }
                if (span.Start > start && span.Start < limit)
                {
                    limit = span.Start;
                }
                if (span.End > start && span.End < limit)
                {
                    limit = span.End;
                }
            }
            return limit;
        }

        // Replaces [start, end) with the given text; spans move as Android moves them (marks stay, points follow).
        public void Replace(int start, int end, ICharSequence with, int withStart, int withEnd)
        {
            string inserted = with == null ? string.Empty : with.ToString().Substring(withStart, withEnd - withStart);
            int delta = inserted.Length - (end - start);
            bool hadText = end > start;
            text.Remove(start, end - start);
            text.Insert(start, inserted);

            foreach (var span in spans.ToList())
            {
                bool wasEmpty = span.Start == span.End;
                span.Start = Move(span.Start, start, end, inserted.Length, delta, ((int)span.Flags & 0xF0) >> 4 == 2);
                span.End = Move(span.End, start, end, inserted.Length, delta, ((int)span.Flags & 0x0F) == 2);
                if (span.End < span.Start)
                {
                    span.End = span.Start;
                }
                if (hadText && !wasEmpty && span.Start == span.End && ((int)span.Flags & 0x33) == (int)SpanTypes.ExclusiveExclusive)
                {
                    spans.Remove(span);
                }
            }

            if (with is ISpanned spanned)
            {
                foreach (var what in spanned.GetSpans(withStart, withEnd, null))
                {
                    int st = System.Math.Max(spanned.GetSpanStart(what), withStart) - withStart + start;
                    int en = System.Math.Min(spanned.GetSpanEnd(what), withEnd) - withStart + start;
                    if (GetSpanStart(what) < 0)
                    {
                        spans.Add(new Span { What = what, Start = st, End = en, Flags = spanned.GetSpanFlags(what) });
                    }
                }
            }
        }

        private static int Move(int position, int start, int end, int insertedLength, int delta, bool isPoint)
        {
            if (position < start)
            {
                return position;
            }
            if (position > end)
            {
                return position + delta;
            }
            if (position == end && end > start)
            {
                return start + insertedLength;
            }
            if (position == start)
            {
                return start == end && isPoint ? start + insertedLength : start;
            }
            return isPoint ? start + insertedLength : start;
        }
    }

    public partial class SpannableStringBuilder : Java.Lang.Object, IEditable, IEnumerable<char>
    {
        private readonly SpanStore store;
        private IInputFilter[] filters = new IInputFilter[0];

        public SpannableStringBuilder() : this(string.Empty) { }
        public SpannableStringBuilder(string text) : this(new Java.Lang.String(text ?? string.Empty)) { }
        public SpannableStringBuilder(ICharSequence text) : this(text, 0, text?.Length() ?? 0) { }
        public SpannableStringBuilder(ICharSequence text, int start, int end) { store = new SpanStore(text, start, end); }

        public char CharAt(int index) => store.CharAt(index);
        public int Length() => store.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableStringBuilder(this, start, end);
        public override string ToString() => store.ToString();

        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => store.GetSpans(start, end, type);
        public int GetSpanStart(Java.Lang.Object tag) => store.GetSpanStart(tag);
        public int GetSpanEnd(Java.Lang.Object tag) => store.GetSpanEnd(tag);
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => store.GetSpanFlags(tag);
        public int NextSpanTransition(int start, int limit, Class type) => store.NextSpanTransition(start, limit, type);
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => store.SetSpan(what, start, end, flags);
        public void RemoveSpan(Java.Lang.Object what) => store.RemoveSpan(what);
        public void ClearSpans() => store.ClearSpans();

        public IInputFilter[] GetFilters() => filters;
        public void SetFilters(IInputFilter[] value) { filters = value ?? new IInputFilter[0]; }

        public SpannableStringBuilder Replace(int st, int en, ICharSequence text) => Replace(st, en, text, 0, text?.Length() ?? 0);
        public SpannableStringBuilder Replace(int st, int en, string text) => Replace(st, en, new Java.Lang.String(text ?? string.Empty));

        public SpannableStringBuilder Replace(int st, int en, ICharSequence text, int start, int end)
        {
            foreach (var filter in filters)
            {
                var filtered = filter.FilterFormatted(text, start, end, this, st, en);
                if (filtered != null)
                {
                    text = filtered;
                    start = 0;
                    end = filtered.Length();
                }
            }
            // No TextWatcher or SpanWatcher is told of the change in this stub, unlike Android's
            // SpannableStringBuilder, which notifies them around each replace.
            store.Replace(st, en, text, start, end);
            return this;
        }

        public SpannableStringBuilder Append(ICharSequence text) => Replace(Length(), Length(), text);
        public SpannableStringBuilder Append(string text) => Replace(Length(), Length(), text);

        public SpannableStringBuilder Insert(int where, ICharSequence text) => Replace(where, where, text);
        public SpannableStringBuilder Insert(int where, string text) => Replace(where, where, text);
        public SpannableStringBuilder Delete(int st, int en) => Replace(st, en, string.Empty);
        public void Clear() => Replace(0, Length(), string.Empty);

        IEditable IEditable.Append(ICharSequence text) => Append(text);
        IEditable IEditable.Append(string text) => Append(text);
        IEditable IEditable.Insert(int where, ICharSequence text) => Insert(where, text);
        IEditable IEditable.Insert(int where, string text) => Insert(where, text);
        IEditable IEditable.Delete(int st, int en) => Delete(st, en);
        IEditable IEditable.Replace(int st, int en, ICharSequence text) => Replace(st, en, text);
        IEditable IEditable.Replace(int st, int en, string text) => Replace(st, en, text);

        public IEnumerator<char> GetEnumerator() => store.ToString().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class SpannableString : Java.Lang.Object, ISpannable, IEnumerable<char>
    {
        private readonly SpanStore store;

        public SpannableString(string text) : this(new Java.Lang.String(text ?? string.Empty)) { }
        public SpannableString(ICharSequence text) { store = new SpanStore(text, 0, text?.Length() ?? 0); }

        public char CharAt(int index) => store.CharAt(index);
        public int Length() => store.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(new SpannableStringBuilder(this, start, end));
        public override string ToString() => store.ToString();

        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => store.GetSpans(start, end, type);
        public int GetSpanStart(Java.Lang.Object tag) => store.GetSpanStart(tag);
        public int GetSpanEnd(Java.Lang.Object tag) => store.GetSpanEnd(tag);
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => store.GetSpanFlags(tag);
        public int NextSpanTransition(int start, int limit, Class type) => store.NextSpanTransition(start, limit, type);
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => store.SetSpan(what, start, end, flags);
        public void RemoveSpan(Java.Lang.Object what) => store.RemoveSpan(what);

        public IEnumerator<char> GetEnumerator() => store.ToString().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed partial class SpannedString : Java.Lang.Object, ISpanned, IEnumerable<char>
    {
        private readonly SpanStore store;

        public SpannedString(string text) : this(new Java.Lang.String(text ?? string.Empty)) { }
        public SpannedString(ICharSequence text) { store = new SpanStore(text, 0, text?.Length() ?? 0); }

        public char CharAt(int index) => store.CharAt(index);
        public int Length() => store.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannedString(new SpannableStringBuilder(this, start, end));
        public override string ToString() => store.ToString();

        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => store.GetSpans(start, end, type);
        public int GetSpanStart(Java.Lang.Object tag) => store.GetSpanStart(tag);
        public int GetSpanEnd(Java.Lang.Object tag) => store.GetSpanEnd(tag);
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => store.GetSpanFlags(tag);
        public int NextSpanTransition(int start, int limit, Class type) => store.NextSpanTransition(start, limit, type);

        public IEnumerator<char> GetEnumerator() => store.ToString().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
