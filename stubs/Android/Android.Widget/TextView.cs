// Stand-in for Android.Widget.TextView and EditText (Mono.Android): they hold their text and hint and raise the text events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public partial class TextView : View
    {
        private ICharSequence text;
        private List<ITextWatcher> watchers;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<BeforeTextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public virtual string Text
        {
            get => CurrentText.ToString();
            set => SetText(new Java.Lang.String(value ?? string.Empty));
        }

        public ICharSequence TextFormatted
        {
            get => CurrentText;
            set => SetText(value ?? new Java.Lang.String(string.Empty));
        }

        public virtual string Hint { get; set; }
        public string Error { get; set; }
        public InputTypes InputType { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; } = 14f;
        public bool IsTextSelectable { get; private set; }

        // Text colour: a colour or a colour list (the last one set).
        public Color? TextColor { get; private set; }
        public ColorStateList TextColors { get; private set; }

        // Compound drawables (left, top, right, bottom): resource ids or drawables, as last set.
        public int[] CompoundDrawableIds { get; } = new int[4];
        private readonly Drawable[] compoundDrawables = new Drawable[4];

        public Drawable[] GetCompoundDrawables()
        {
            return (Drawable[])compoundDrawables.Clone();
        }

        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            compoundDrawables[0] = left;
            compoundDrawables[1] = top;
            compoundDrawables[2] = right;
            compoundDrawables[3] = bottom;
        }

        private IInputFilter[] filters;

        public int Length()
        {
            return CurrentText.Length();
        }

        /// <summary>
        /// The icon is ignored; Android shows it beside the error message.
        /// </summary>
        public void SetError(string error, Drawable icon)
        {
            Error = error;
        }

        public void SetTypeface(Typeface tf)
        {
            Typeface = tf;
        }

        /// <summary>
        /// The style is ignored and only the typeface is kept, where Android applies the style,
        /// choosing a bold or italic face or faking it.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
        }

        /// <summary>
        /// The unit is ignored and the size is stored as given, unlike Android, which converts it
        /// to pixels, so TextSize reads back in pixels there.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = size;
        }

        /// <summary>
        /// Setting a single colour clears TextColors here, whereas Android wraps the colour in a
        /// ColorStateList that TextColors then returns.
        /// </summary>
        public void SetTextColor(Color color)
        {
            TextColor = color;
            TextColors = null;
        }

        public void SetTextColor(ColorStateList colors)
        {
            TextColors = colors;
            TextColor = null;
        }

        public void SetTextIsSelectable(bool selectable)
        {
            IsTextSelectable = selectable;
        }

        /// <summary>
        /// Only the ids are recorded, and GetCompoundDrawables then gives four nulls, unlike
        /// Android, which loads the drawables, sizes them and returns them.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            CompoundDrawableIds[0] = left;
            CompoundDrawableIds[1] = top;
            CompoundDrawableIds[2] = right;
            CompoundDrawableIds[3] = bottom;
            SetCompoundDrawables(null, null, null, null);
        }

        public void SetFilters(IInputFilter[] filters)
        {
            this.filters = filters;
        }

        /// <summary>
        /// The buffer type is ignored, where Android uses it to pick plain, spannable or editable
        /// storage.
        /// </summary>
        public void SetText(ICharSequence text, BufferType type)
        {
            SetText(text);
        }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        protected virtual void OnSelectionChanged(int selStart, int selEnd)
        {
        }

        internal void SelectionChanged(int selStart, int selEnd)
        {
            OnSelectionChanged(selStart, selEnd);
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }

        public void SetText(int resid)
        {
            Text = Context.GetString(resid);
        }

        public void SetText(ICharSequence value)
        {
            ICharSequence old = CurrentText;
            int oldLength = old.Length();
            ICharSequence next = WrapText(ApplyFilters(value ?? new Java.Lang.String(string.Empty)));
            int newLength = next.Length();
            SendBeforeTextChanged(old, 0, oldLength, newLength);
            text = next;
            SendOnTextChanged(next, 0, oldLength, newLength);
            SendAfterTextChanged();
        }

        // As on Android, the input filters (e.g. a maximum length) apply to text that is set.
        private ICharSequence ApplyFilters(ICharSequence value)
        {
            if (filters == null)
            {
                return value;
            }
            ISpanned empty = new SpannedString(new Java.Lang.String(string.Empty));
            foreach (IInputFilter filter in filters)
            {
                ICharSequence filtered = filter.FilterFormatted(value, 0, value.Length(), empty, 0, 0);
                if (filtered != null)
                {
                    value = filtered;
                }
            }
            return value;
        }

        private ICharSequence CurrentText => text ??= WrapText(new Java.Lang.String(string.Empty));

        internal virtual ICharSequence WrapText(ICharSequence value)
        {
            return value;
        }

        public void AddTextChangedListener(ITextWatcher watcher)
        {
            (watchers ??= new List<ITextWatcher>()).Add(watcher);
        }

        public void RemoveTextChangedListener(ITextWatcher watcher)
        {
            watchers?.Remove(watcher);
        }

        protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        private void SendBeforeTextChanged(ICharSequence value, int start, int before, int after)
        {
            if (watchers != null)
            {
                foreach (ITextWatcher watcher in watchers.ToArray())
                {
                    watcher.BeforeTextChanged(value, start, before, after);
                }
            }
            BeforeTextChanged?.Invoke(this, new BeforeTextChangedEventArgs(value, start, before, after));
        }

        private void SendOnTextChanged(ICharSequence value, int start, int before, int after)
        {
            OnTextChanged(value, start, before, after);
            if (watchers != null)
            {
                foreach (ITextWatcher watcher in watchers.ToArray())
                {
                    watcher.OnTextChanged(value, start, before, after);
                }
            }
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, start, before, after));
        }

        private void SendAfterTextChanged()
        {
            if (watchers == null && AfterTextChanged == null)
            {
                return;
            }
            IEditable editable = CurrentText as IEditable ?? new SpannableStringBuilder(CurrentText);
            if (watchers != null)
            {
                foreach (ITextWatcher watcher in watchers.ToArray())
                {
                    watcher.AfterTextChanged(editable);
                }
            }
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Init();
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        private void Init()
        {
            Focusable = true;
            FocusableInTouchMode = true;
            Clickable = true;
        }

        public IEditable EditableText => (IEditable)TextFormatted;

        // The cursor: set to the end of the text when the text is set (as typing leaves it).
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }

        public void SetSelection(int index)
        {
            SetSelection(index, index);
        }

        /// <summary>
        /// Out-of-range positions are clamped into 0..Length here, whereas Android throws an
        /// IndexOutOfBoundsException for them.
        /// </summary>
        public void SetSelection(int start, int stop)
        {
            int length = Length();
            SelectionStart = System.Math.Max(0, System.Math.Min(length, start));
            SelectionEnd = System.Math.Max(0, System.Math.Min(length, stop));
            SelectionChanged(SelectionStart, SelectionEnd);
        }

        protected override void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
            SelectionStart = SelectionEnd = text.Length();
            base.OnTextChanged(text, start, lengthBefore, lengthAfter);
        }

        internal override ICharSequence WrapText(ICharSequence value)
        {
            return new SpannableStringBuilder(value);
        }
    }
}
