using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// A radio button with a label. A click toggles it and raises <see cref="CheckedChange"/>; setting <see cref="Checked"/> from code does not,
	/// so the screens keep the other choices in step themselves.
	/// </summary>
	public class CustomRadio : CustomCheckBox
	{
		protected CustomRadio(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Behaves as CustomCheckBox, so clicking a checked radio unchecks it too.
		/// </summary>
		public CustomRadio(Context context) : base(context) { }
		public CustomRadio(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public CustomRadio(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}
}
