// Stand-in for Android.Text.ITextWatcher, INoCopySpan and the text-change event args (Mono.Android).
using System;
using Java.Lang;

namespace Android.Text
{
    public partial interface INoCopySpan : Android.Runtime.IJavaObject
    {
    }

    public partial interface ITextWatcher : INoCopySpan
    {
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
        void AfterTextChanged(IEditable s);
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(ICharSequence text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public ICharSequence Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public partial class BeforeTextChangedEventArgs : EventArgs
    {
        public BeforeTextChangedEventArgs(ICharSequence text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public ICharSequence Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public partial class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }
}
