/*
 * Extends EditText with bold, italic, underline and strikethrough formatting kept as spans on the
 * text, driven by up to four ToggleButtons held in static fields and so shared by every instance.
 * Clicking a toggle with a range selected adds, trims or merges spans over that range and then
 * restores the selection. Moving the caret or selection re-reads the spans and sets each toggle's
 * checked state to match. While typing, a nested text watcher styles newly inserted characters
 * from the toggles' states, and uses a static flag set in OnTextChanged to skip deletions in
 * AfterTextChanged. The Html property converts the spans to an HTML string and back, and the touch
 * and pre-IME key overrides handle hosting inside a ListView and a back-key listener.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Linq;
using Math = System.Math;

using ZENDENIX.Mobile.Shared;
using Android.Runtime;

namespace ZENDENIX.Mobile.Droid
{
    public class RichEditText : EditText
    {
        /// <summary>
        /// Names the four toggles for ToggleStyle and for the Style overload of SetButtonChecked;
        /// underline and strikethrough need their own values because TypefaceStyle covers only bold
        /// and italic.
        /// </summary>
        private enum Style
        {
            Bold,
            Italic,
            Underlined,
            Strikethrough
        }

        /// <summary>
        /// Static, so one set of buttons serves every RichEditText in the process; each setter
        /// overwrites the previous button, and the nested TextWatcher reads these fields directly.
        /// </summary>
        private static ToggleButton boldToggle;
        private static ToggleButton italicsToggle;
        private static ToggleButton underlineToggle;
        private static ToggleButton strikeToggle;
        /// <summary>
        /// Written by OnTextChanged and read by AfterTextChanged, which Android calls in that order
        /// for one edit; true means the edit inserted no characters.
        /// </summary>
        private static bool isDeleteCharacters = false;

        /// <summary>
        /// Used by the Xamarin.Android runtime to wrap an existing Java instance; it skips
        /// Initialize, so no TextWatcher is attached on this path.
        /// </summary>
        protected RichEditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RichEditText(Context context) : base(context)
        {
            Initialize();
        }

        public RichEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public RichEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddTextChangedListener(new TextWatcher(this));
        }

        public void SetBoldToggleButton(ToggleButton button)
        {
            boldToggle = button;
            // ToggleButton flips its own Checked state before Click handlers run, so with only a
            // caret the click just records the state that AfterTextChanged later applies to typed
            // text; with a range selected ToggleStyle also restyles that range.
            boldToggle.Click += (sender, e) => ToggleStyle(Style.Bold);
        }

        public void SetItalicsToggleButton(ToggleButton button)
        {
            italicsToggle = button;
            italicsToggle.Click += (sender, e) => ToggleStyle(Style.Italic);
        }

        public void SetUnderlineToggleButton(ToggleButton button)
        {
            underlineToggle = button;
            underlineToggle.Click += (sender, e) => ToggleStyle(Style.Underlined);
        }

        public void SetStrikeToggleButton(ToggleButton button)
        {
            strikeToggle = button;
            strikeToggle.Click += (sender, e) => ToggleStyle(Style.Strikethrough);
        }

        private void ToggleStyle(Style style)
        {
            var selectionStart = SelectionStart;
            var selectionEnd = SelectionEnd;

            // Selection bounds can arrive in either order when the user drags backwards, so they
            // are swapped into start <= end; an empty selection (a caret) changes no spans.
            if (selectionStart > selectionEnd)
            {
                var tempStart = selectionEnd;
                selectionEnd = selectionStart;
                selectionStart = tempStart;
            }

            if (selectionEnd > selectionStart)
            {
                switch (style)
                {
                    case Style.Bold:
                        BoldButtonClick(selectionStart, selectionEnd);
                        break;
                    case Style.Italic:
                        ItalicButtonClick(selectionStart, selectionEnd);
                        break;
                    case Style.Underlined:
                        UnderlineButtonClick(selectionStart, selectionEnd);
                        break;
                    case Style.Strikethrough:
                        StrikeButtonClick(selectionStart, selectionEnd);
                        break;
                }
            }
        }

        private void ItalicButtonClick(int selectionStart, int selectionEnd)
        {
            HandleStyleSpannable(selectionStart, selectionEnd, TypefaceStyle.Italic);
        }

        private void BoldButtonClick(int selectionStart, int selectionEnd)
        {
            HandleStyleSpannable(selectionStart, selectionEnd, TypefaceStyle.Bold);
        }

        /// <summary>
        /// Underline uses CustomUnderlineSpan, so only that span class is found, toggled and
        /// reported by the checks elsewhere in this class.
        /// </summary>
        private void UnderlineButtonClick(int selectionStart, int selectionEnd)
        {
            HandleStyleSpannable<CustomUnderlineSpan>(selectionStart, selectionEnd);
        }

        private void StrikeButtonClick(int selectionStart, int selectionEnd)
        {
            HandleStyleSpannable<StrikethroughSpan>(selectionStart, selectionEnd);
        }

        /// <summary>
        /// Toggles one typeface style, Bold or Italic, over [selectionStart, selectionEnd) on a
        /// copy of the formatted text, then puts the edited copy back into the view.
        /// </summary>
        private void HandleStyleSpannable(int selectionStart, int selectionEnd, TypefaceStyle type)
        {
            var builder = new SpannableStringBuilder(TextFormatted);

            // Only StyleSpans whose Style equals type are collected, so a BoldItalic span is
            // neither removed nor merged here.
            var styleSpans = builder.GetSpans(selectionStart, selectionEnd, Class.FromType(typeof(StyleSpan)))
                .Select(s => s.JavaCast<StyleSpan>())
                .Where(s => s.Style == type).ToList();
            if (styleSpans.Count == 0)
            {
                builder.SetSpan(new StyleSpan(type), selectionStart, selectionEnd, SpanTypes.ExclusiveExclusive);
                SetButtonChecked(type, false);
            }
            else
            {
                // Walks the spans in the order GetSpans returns them, moving start to a span's end
                // whenever that span begins at or before it; if start reaches selectionEnd the
                // spans cover the whole selection. Example: selection [2,8), spans [0,5) then
                // [5,10): start goes 2, 5, 10, and 10 >= 8 means covered.
                var start = selectionStart;
                foreach (var styleSpan in styleSpans)
                {
                    var spanStart = builder.GetSpanStart(styleSpan);
                    var spanEnd = builder.GetSpanEnd(styleSpan);
                    if (spanStart <= start)
                        start = spanEnd;
                }

                // Fully styled selection: every matching span is dropped and only the parts
                // outside the selection are restored. Example: one span [0,10) and selection [3,6)
                // leave [0,3) and [6,10).
                if (start >= selectionEnd)
                {
                    //remove all styles
                    var min = styleSpans.Min(s => builder.GetSpanStart(s));
                    var max = styleSpans.Max(s => builder.GetSpanEnd(s));
                    styleSpans.ForEach(s => builder.RemoveSpan(s));
                    SetButtonChecked(type, false);

                    if (min < selectionStart)
                        builder.SetSpan(new StyleSpan(type), min, selectionStart, SpanTypes.ExclusiveExclusive);
                    if (max > selectionEnd)
                        builder.SetSpan(new StyleSpan(type), selectionEnd, max, SpanTypes.ExclusiveExclusive);
                }
                else
                {
                    // Partly styled selection: the spans and the selection are merged into one
                    // span from the smallest start to the largest end. Example: span [0,4) with
                    // selection [2,8) gives one span [0,8).
                    var min = Math.Min(styleSpans.Min(s => builder.GetSpanStart(s)), selectionStart);
                    var max = Math.Max(styleSpans.Max(s => builder.GetSpanEnd(s)), selectionEnd);

                    styleSpans.ForEach(s => builder.RemoveSpan(s));

                    builder.SetSpan(new StyleSpan(type), min, max, SpanTypes.ExclusiveExclusive);
                    SetButtonChecked(type, true);
                }
            }

            // SetText resets the selection, so the normalised range is selected again afterwards.
            SetText(builder, BufferType.Spannable);
            SetSelection(selectionStart, selectionEnd);
        }

        /// <summary>
        /// Same algorithm as the TypefaceStyle overload, for span classes that carry no extra
        /// state; new spans come from Activator.CreateInstance, so T needs a public parameterless
        /// constructor.
        /// </summary>
        private void HandleStyleSpannable<T>(int selectionStart, int selectionEnd) where T : CharacterStyle
        {
            var builder = new SpannableStringBuilder(TextFormatted);

            var styleSpans = builder.GetSpans(selectionStart, selectionEnd, Class.FromType(typeof(T))).Select(s => s.JavaCast<T>()).ToList();
            if (styleSpans.Count == 0)
            {
                builder.SetSpan(Activator.CreateInstance<T>(), selectionStart, selectionEnd, SpanTypes.ExclusiveExclusive);
                SetButtonChecked<T>(false);
            }
            else
            {
                var start = selectionStart;
                foreach (var styleSpan in styleSpans)
                {
                    var spanStart = builder.GetSpanStart(styleSpan);
                    var spanEnd = builder.GetSpanEnd(styleSpan);
                    if (spanStart <= start)
                        start = spanEnd;
                }

                if (start >= selectionEnd)
                {
                    //remove all styles
                    var min = styleSpans.Min(s => builder.GetSpanStart(s));
                    var max = styleSpans.Max(s => builder.GetSpanEnd(s));
                    styleSpans.ForEach(s => builder.RemoveSpan(s));
                    SetButtonChecked<T>(false);

                    if (min < selectionStart)
                        builder.SetSpan(Activator.CreateInstance<T>(), min, selectionStart, SpanTypes.ExclusiveExclusive);
                    if (max > selectionEnd)
                        builder.SetSpan(Activator.CreateInstance<T>(), selectionEnd, max, SpanTypes.ExclusiveExclusive);
                }
                else
                {
                    var min = Math.Min(styleSpans.Min(s => builder.GetSpanStart(s)), selectionStart);
                    var max = Math.Max(styleSpans.Max(s => builder.GetSpanEnd(s)), selectionEnd);

                    styleSpans.ForEach(s => builder.RemoveSpan(s));

                    builder.SetSpan(Activator.CreateInstance<T>(), min, max, SpanTypes.ExclusiveExclusive);
                    SetButtonChecked<T>(true);
                }
            }

            SetText(builder, BufferType.Spannable);
            SetSelection(selectionStart, selectionEnd);
        }

        /// <summary>
        /// Maps a span class to its toggle; only StrikethroughSpan and CustomUnderlineSpan have
        /// one, and any other T changes nothing. The null checks allow editors where a button was
        /// never set.
        /// </summary>
        private void SetButtonChecked<T>(bool @checked) where T : CharacterStyle
        {
            if (typeof(T) == typeof(StrikethroughSpan))
            {
                if (strikeToggle != null)
                    strikeToggle.Checked = @checked;
            }
            else if (typeof(T) == typeof(CustomUnderlineSpan))
            {
                if (underlineToggle != null)
                    underlineToggle.Checked = @checked;
            }
        }

        /// <summary>
        /// Only Bold and Italic map to a toggle; other TypefaceStyle values are ignored.
        /// </summary>
        private void SetButtonChecked(TypefaceStyle style, bool @checked)
        {
            switch (style)
            {
                case TypefaceStyle.Bold:
                    if (boldToggle != null)
                        boldToggle.Checked = @checked;
                    break;
                case TypefaceStyle.Italic:
                    if (italicsToggle != null)
                        italicsToggle.Checked = @checked;
                    break;
            }
        }

        private void SetButtonChecked(Style style, bool @checked)
        {
            switch (style)
            {
                case Style.Bold:
                    if (boldToggle != null)
                        boldToggle.Checked = @checked;
                    break;
                case Style.Italic:
                    if (italicsToggle != null)
                        italicsToggle.Checked = @checked;
                    break;
                case Style.Strikethrough:
                    if (strikeToggle != null)
                        strikeToggle.Checked = @checked;
                    break;
                case Style.Underlined:
                    if (underlineToggle != null)
                        underlineToggle.Checked = @checked;
                    break;
            }
        }

        /// <summary>
        /// Recomputes all four toggle states on every selection change, starting from unchecked, so
        /// any style not found below is shown as off.
        /// </summary>
        protected override void OnSelectionChanged(int selStart, int selEnd)
        {
            var isBold = false;
            var isItalics = false;
            var isUnderlined = false;
            var isStrikethrough = false;

            // For a caret after the first character, the character just before it decides: any
            // span of a kind overlapping that one character turns its flag on, matching the style
            // new typing would continue.
            if (selStart > 0 && selStart == selEnd)
            {
                var styleSpans = new SpannableStringBuilder(TextFormatted).GetSpans(selStart - 1, selStart, Class.FromType(typeof(CharacterStyle)))
                                    .Select(s => s.JavaCast<CharacterStyle>()).ToList();
                for (var i = 0; i < styleSpans.Count; i++)
                {
                    if (styleSpans[i] is StyleSpan)
                    {
                        if (((StyleSpan)styleSpans[i]).Style == TypefaceStyle.Bold)
                            isBold = true;
                        else if (((StyleSpan)styleSpans[i]).Style == TypefaceStyle.Italic)
                            isItalics = true;
                        else if (((StyleSpan)styleSpans[i]).Style == TypefaceStyle.BoldItalic)
                        {
                            // A BoldItalic span counts as both bold and italic.
                            isItalics = true;
                            isBold = true;
                        }
                    }
                    else if (styleSpans[i] is CustomUnderlineSpan)
                    {
                        isUnderlined = true;
                    }
                    else if (styleSpans[i] is StrikethroughSpan)
                    {
                        isStrikethrough = true;
                    }
                }
            }
            else if (Text.Length > 0)
            {
                // For a range, or a caret at position 0 in non-empty text, a style counts only
                // when a single span of it starts at or before selStart and ends at or after
                // selEnd; two adjacent spans that together cover the range do not count.
                var builder = new SpannableStringBuilder(TextFormatted);
                var styleSpans = builder.GetSpans(selStart, selEnd, Class.FromType(typeof(CharacterStyle)))
                                    .Select(s => s.JavaCast<CharacterStyle>()).ToList();
                for (var i = 0; i < styleSpans.Count; i++)
                {
                    if (styleSpans[i] is StyleSpan)
                    {
                        if (((StyleSpan)styleSpans[i]).Style == TypefaceStyle.Bold)
                        {
                            if (builder.GetSpanStart(styleSpans[i]) <= selStart
                        && builder.GetSpanEnd(styleSpans[i]) >= selEnd)
                                isBold = true;
                        }
                        else if (((StyleSpan)styleSpans[i]).Style == TypefaceStyle.Italic)
                        {
                            if (builder.GetSpanStart(styleSpans[i]) <= selStart
                        && builder.GetSpanEnd(styleSpans[i]) >= selEnd)
                                isItalics = true;
                        }
                        else if (((StyleSpan)styleSpans[i]).Style == TypefaceStyle.BoldItalic
                        && builder.GetSpanStart(styleSpans[i]) <= selStart
                        && builder.GetSpanEnd(styleSpans[i]) >= selEnd)
                        {
                            isItalics = true;
                            isBold = true;
                        }

                    }
                    else if (styleSpans[i] is CustomUnderlineSpan)
                    {
                        if (builder.GetSpanStart(styleSpans[i]) <= selStart
                        && builder.GetSpanEnd(styleSpans[i]) >= selEnd)
                            isUnderlined = true;
                    }
                    else if (styleSpans[i] is StrikethroughSpan
                        && builder.GetSpanStart(styleSpans[i]) <= selStart
                        && builder.GetSpanEnd(styleSpans[i]) >= selEnd)
                    {
                        isStrikethrough = true;
                    }
                }
            }

            SetButtonChecked(Style.Bold, isBold);
            SetButtonChecked(Style.Italic, isItalics);
            SetButtonChecked(Style.Underlined, isUnderlined);
            SetButtonChecked(Style.Strikethrough, isStrikethrough);
        }

        /// <summary>
        /// Optional; when set, OnKeyPreIme reports key events to it instead of passing them to the
        /// base handler.
        /// </summary>
        public IEventBackListener EventBackListener { get; set; }

        public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            // Runs before the input method sees the key; e.Action is not checked, so both the down
            // and the up event of a press reach the listener. With a listener present the event
            // goes to DispatchKeyEvent and its result is returned.
            if (EventBackListener != null)
            {
                if (e.KeyCode == Keycode.Back)
                    EventBackListener.Close();
                else
                    EventBackListener.Show();

                return DispatchKeyEvent(e);
            }

            return base.OnKeyPreIme(keyCode, e);
        }

        /// <summary>
        /// Looks at the direct parent and, if that is not a ListView, one level higher. On touch
        /// down it asks the ListView not to intercept further touch events, so gestures inside the
        /// field are not taken over by the list; on touch up it lets the list intercept again.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // hack for when inside listview
            var parent = Parent;
            if (!(parent is ListView))
                parent = (parent as ViewGroup).Parent;
            if (parent is ListView && e.Action == MotionEventActions.Down)
                parent.RequestDisallowInterceptTouchEvent(true);
            if (parent is ListView && e.Action == MotionEventActions.Up)
                parent.RequestDisallowInterceptTouchEvent(false);

            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Sees each edit in three calls: before, during and after. INoCopySpan keeps it from being
        /// carried into SpannableStringBuilder copies of the text, since TextView attaches its
        /// watchers to the text as spans.
        /// </summary>
        private class TextWatcher : Java.Lang.Object, ITextWatcher, INoCopySpan
        {
            private readonly RichEditText editText;
            /// <summary>
            /// Holds the caret position recorded in BeforeTextChanged, not a text length.
            /// </summary>
            private int beforeChangeTextLength = 0;
            /// <summary>
            /// Number of characters inserted by the last edit, computed in AfterTextChanged and
            /// used by the HandleInsert methods as the length of the new run ending at the caret.
            /// </summary>
            private int appendTextLength = 0;

            public TextWatcher(RichEditText editText)
            {
                this.editText = editText;
            }

            public void AfterTextChanged(IEditable editable)
            {
                var position = editText.SelectionStart;
                // The caret's movement across the edit gives the inserted length. Example: caret
                // at 5, three characters inserted, caret now at 8, so appendTextLength is 3 and
                // the new run is [5,8).
                appendTextLength = Math.Abs(position - beforeChangeTextLength);

                // Nothing to style when nothing was inserted or when OnTextChanged flagged a
                // deletion.
                if (appendTextLength == 0 || RichEditText.isDeleteCharacters)
                    return;

                if (position < 0)
                    position = 0;

                if (position > 0)
                {
                    // Spans overlapping the character before the caret are the ones the inserted
                    // run was typed into or next to; for each kind the last one found is kept, and
                    // BoldItalic spans are not picked up.
                    var styleSpans = editable.GetSpans(position - 1, position, Class.FromType(typeof(CharacterStyle))).Select(s => s.JavaCast<CharacterStyle>()).ToList();
                    StyleSpan boldSpan = null, italicSpan = null;
                    CustomUnderlineSpan underlineSpan = null;
                    StrikethroughSpan strikeSpan = null;

                    for (var i = 0; i < styleSpans.Count; i++)
                    {
                        if (styleSpans[i] is StyleSpan)
                        {
                            if (((StyleSpan)styleSpans[i]).Style == TypefaceStyle.Bold)
                                boldSpan = (StyleSpan)styleSpans[i];
                            else if (((StyleSpan)styleSpans[i]).Style == TypefaceStyle.Italic)
                                italicSpan = (StyleSpan)styleSpans[i];
                        }
                        else if (styleSpans[i] is CustomUnderlineSpan)
                        {
                            underlineSpan = (CustomUnderlineSpan)styleSpans[i];
                        }
                        else if (styleSpans[i] is StrikethroughSpan)
                        {
                            strikeSpan = (StrikethroughSpan)styleSpans[i];
                        }
                    }

                    // Each style is checked separately against its own toggle, so any mix of the
                    // four can apply to the same run.
                    HandleInsertBoldCharacter(editable, position, boldSpan);
                    HandleInsertItalicCharacter(editable, position, italicSpan);
                    HandleInsertStyleCharacter(editable, position, underlineToggle, underlineSpan);
                    HandleInsertStyleCharacter(editable, position, strikeToggle, strikeSpan);
                }
            }

            /// <summary>
            /// If the toggle is on and no bold span touches the run, the run gets a new
            /// InclusiveInclusive bold span, which then grows as typing continues at its edge. If
            /// the toggle is off inside a bold span, that span is split around the run. Example:
            /// bold [0,10) and one character typed at 5 grows it to [0,11); it is replaced by [0,5)
            /// and [6,11).
            /// </summary>
            private void HandleInsertBoldCharacter(IEditable editable, int position, StyleSpan currentBoldSpan)
            {
                if (boldToggle != null)
                {
                    if (boldToggle.Checked && currentBoldSpan == null)
                    {
                        editable.SetSpan(new StyleSpan(TypefaceStyle.Bold), position - appendTextLength, position, SpanTypes.InclusiveInclusive);
                    }
                    else if (!boldToggle.Checked && currentBoldSpan != null)
                    {
                        var spanStart = editable.GetSpanStart(currentBoldSpan);
                        var spanEnd = editable.GetSpanEnd(currentBoldSpan);
                        editable.RemoveSpan(currentBoldSpan);
                        if (spanStart <= position - appendTextLength)
                            editable.SetSpan(new StyleSpan(TypefaceStyle.Bold), spanStart, position - appendTextLength, SpanTypes.ExclusiveExclusive);
                        if (spanEnd > position)
                            editable.SetSpan(new StyleSpan(TypefaceStyle.Bold), position, spanEnd, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            /// <summary>
            /// Same rules as HandleInsertBoldCharacter, applied to italic spans and the italics
            /// toggle.
            /// </summary>
            private void HandleInsertItalicCharacter(IEditable editable, int position, StyleSpan currentItalicSpan)
            {
                if (italicsToggle != null)
                {
                    if (italicsToggle.Checked && currentItalicSpan == null)
                    {
                        editable.SetSpan(new StyleSpan(TypefaceStyle.Italic), position - appendTextLength, position, SpanTypes.InclusiveInclusive);
                    }
                    else if (!italicsToggle.Checked && currentItalicSpan != null)
                    {
                        var spanStart = editable.GetSpanStart(currentItalicSpan);
                        var spanEnd = editable.GetSpanEnd(currentItalicSpan);
                        editable.RemoveSpan(currentItalicSpan);
                        if (spanStart <= position - appendTextLength)
                            editable.SetSpan(new StyleSpan(TypefaceStyle.Italic), spanStart, position - appendTextLength, SpanTypes.ExclusiveExclusive);
                        if (spanEnd > position)
                            editable.SetSpan(new StyleSpan(TypefaceStyle.Italic), position, spanEnd, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            /// <summary>
            /// Same rules again for span classes without state, with the toggle passed in so
            /// underline and strikethrough share this code.
            /// </summary>
            private void HandleInsertStyleCharacter<T>(IEditable editable, int position, ToggleButton toggleButton, T currentSpan) where T : CharacterStyle
            {
                if (toggleButton != null)
                {
                    if (toggleButton.Checked && currentSpan == null)
                    {
                        editable.SetSpan(Activator.CreateInstance<T>(), position - appendTextLength, position, SpanTypes.InclusiveInclusive);
                    }
                    else if (!toggleButton.Checked && currentSpan != null)
                    {
                        var spanStart = editable.GetSpanStart(currentSpan);
                        var spanEnd = editable.GetSpanEnd(currentSpan);
                        editable.RemoveSpan(currentSpan);
                        if (spanStart <= position - appendTextLength)
                            editable.SetSpan(Activator.CreateInstance<T>(), spanStart, position - appendTextLength, SpanTypes.ExclusiveExclusive);
                        if (spanEnd > position)
                            editable.SetSpan(Activator.CreateInstance<T>(), position, spanEnd, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            /// <summary>
            /// Records the caret before the edit for the length calculation in AfterTextChanged; a
            /// negative position, meaning no selection, is treated as 0.
            /// </summary>
            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {
                var position = editText.SelectionStart;

                if (position < 0)
                    position = 0;

                beforeChangeTextLength = position;

                // Deletion test: count - after == 1 matches one character removed, for example a
                // backspace where count is 1 and after is 0; the second case covers an empty text
                // with the caret past 0.
                if (count - after == 1 || (s.Count() == 0 && position > 0)) //on delete
                {
                    // The span trimming below works on this builder, a copy of the current
                    // formatted text.
                    var builder = new SpannableStringBuilder(editText.TextFormatted);
                    RemoveStyleSpan<StrikethroughSpan>(position, builder);
                    RemoveStyleSpan<CustomUnderlineSpan>(position, builder);
                    RemoveStyleSpan(position, builder, TypefaceStyle.Italic);
                    RemoveStyleSpan(position, builder, TypefaceStyle.Bold);
                }
            }

            /// <summary>
            /// Takes the first span of T overlapping the character before position and cuts that
            /// character out of it, re-adding the parts before and after. Example: span [0,10) and
            /// position 6 leave [0,5) and [6,10).
            /// </summary>
            private void RemoveStyleSpan<T>(int position, IEditable editable) where T : CharacterStyle
            {
                var deleteSpans = editable.GetSpans(position - 1, position, Class.FromType(typeof(T))).Select(s => s.JavaCast<T>()).ToList();

                if (deleteSpans.Any())
                {
                    var span = deleteSpans[0];
                    var start = editable.GetSpanStart(span);
                    var end = editable.GetSpanEnd(span);
                    editable.RemoveSpan(span);

                    if (start < position - 1)
                        editable.SetSpan(Activator.CreateInstance<T>(), start, position - 1, SpanTypes.ExclusiveExclusive);
                    if (end > position)
                        editable.SetSpan(Activator.CreateInstance<T>(), position, end, SpanTypes.ExclusiveExclusive);
                }
            }

            /// <summary>
            /// Works like the generic version, but looks for a StyleSpan of the given type and
            /// keeps the last match; the variable is named boldSpan for italic too.
            /// </summary>
            private void RemoveStyleSpan(int position, IEditable editable, TypefaceStyle type)
            {
                var deleteSpans = editable.GetSpans(position - 1, position, Class.FromType(typeof(StyleSpan))).Select(s => s.JavaCast<StyleSpan>()).ToList();

                StyleSpan boldSpan = null;

                foreach (var deleteSpan in deleteSpans)
                {
                    if (deleteSpan.Style == type)
                        boldSpan = deleteSpan;
                }
                if (boldSpan != null)
                {
                    var start = editable.GetSpanStart(boldSpan);
                    var end = editable.GetSpanEnd(boldSpan);
                    editable.RemoveSpan(boldSpan);

                    if (start < position - 1)
                        editable.SetSpan(new StyleSpan(type), start, position - 1, SpanTypes.ExclusiveExclusive);
                    if (end > position)
                        editable.SetSpan(new StyleSpan(type), position, end, SpanTypes.ExclusiveExclusive);
                }
            }

            /// <summary>
            /// count is the number of new characters, so 0 marks a pure deletion for
            /// AfterTextChanged to skip. When the text has become empty, every CharacterStyle span
            /// is gathered on a copy of the formatted text and removed from that copy.
            /// </summary>
            public void OnTextChanged(ICharSequence s, int start, int before, int count)
            {
                RichEditText.isDeleteCharacters = count == 0;
                if (editText.Text.Length == 0)
                {
                    var builder = new SpannableStringBuilder(editText.TextFormatted);
                    var spans = builder.GetSpans(0, editText.Text.Length, Class.FromType(typeof(CharacterStyle))).Select(cs => cs.JavaCast<CharacterStyle>()).ToList();
                    foreach (var span in spans)
                        builder.RemoveSpan(span);
                }
            }
        }

        public string Html
        {
            get
            {
                var spanned = new SpannedString(TextFormatted);
                // Converts the spans with Android's Html.ToHtml; from Android N on,
                // ParagraphLinesIndividual puts each line in its own paragraph element.
                var html = (int)DeviceHelper.OSFlavor >= (int)Android.OS.BuildVersionCodes.N ? Android.Text.Html.ToHtml(spanned, ToHtmlOptions.ParagraphLinesIndividual) : Android.Text.Html.ToHtml(spanned);
                // The three entities Html.ToHtml emits for &, < and > are escaped once more so the
                // decode pass turns them back into the same entities, while other entities such as
                // numeric character references become plain characters; the ltr paragraph tags are
                // then stripped. Example: the text a<b gives &lt;, then &amp;lt;, then &lt; again.
                return HttpEncoder.HtmlDecode(html.Replace("&amp;", "&amp;amp;").Replace("&lt;", "&amp;lt;").Replace("&gt;", "&amp;gt;")).Replace("<p dir=\"ltr\">", "").Replace("</p>\n", "");
            }
            set
            {
                // Replaces the current text and all its spans with the character sequence
                // HtmlExtensions.ToHtml builds from the given string.
                TextFormatted = HtmlExtensions.ToHtml(value);
            }
        }

        public SpannedString SpannedText
        {
            get
            {
                return new SpannedString(TextFormatted);
            }
            set
            {
                // Replaces the text and its spans like the Html setter, but with no HTML
                // conversion.
                TextFormatted = value;
            }
        }
    }
}
