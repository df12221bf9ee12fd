using System;

using Android.Text;
using Android.Widget;
using Object = Java.Lang.Object;


namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A base implementation class containing basic functionality and properties
    /// for classes that implement the <see cref="ITextWatcher"/> interface.
    /// </summary>
    public class TextWatcherBase : Object, ITextWatcher
    {
        protected EditText editText;

        public virtual void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public virtual void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }

        public virtual void AfterTextChanged(IEditable s)
        {
        }

        #region Properties

        /// <summary>
        /// The <see cref="EditText"/> that this <see cref="ITextWatcher"/> instance will be attached to.
        /// </summary>
        public EditText EditText
        {
            get
            {
                return editText;
            }
            set
            {
                editText = value;
            }
        }

        #endregion
    }
}
