/*
 * Colors red every character past a maximum length in an edit field and shows a validation view
 * while the text is too long. The span is removed before each change and applied again after it,
 * so only the current overage is colored.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Style;


namespace ZENDENIX.Mobile.Droid
{
    internal class MaxLengthFormatterTextWatcher : Java.Lang.Object, ITextWatcher
    {
        private int maxLength;
        private ForegroundColorSpan overage;
        private readonly TextView validation;
        private IEditable source;

        public MaxLengthFormatterTextWatcher(int maxLength, TextView validation)
        {
            this.maxLength = maxLength;
            this.validation = validation;
            this.overage = new ForegroundColorSpan(Color.Red);
        }

        #region Methods

        public void AfterTextChanged(IEditable s)
        {
            // Kept so BeforeTextChanged can remove the span on the next edit.
            source = s;
            if (s.Length() > maxLength)
            {
                // For example, maxLength 10 with 13 characters colors indices 10 to 12.
                s.SetSpan(overage, maxLength, s.Length(), SpanTypes.InclusiveInclusive);
                if (validation.Visibility == ViewStates.Invisible)
                {
                    validation.Visibility = ViewStates.Visible;
                }
            }
            else if (validation.Visibility == ViewStates.Visible)
            {
                validation.Visibility = ViewStates.Invisible;
            }
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            if (source != null)
            {
                source.RemoveSpan(overage);
            }
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }

        #endregion
    }
}
