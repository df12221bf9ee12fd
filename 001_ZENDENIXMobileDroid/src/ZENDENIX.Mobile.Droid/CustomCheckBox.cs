using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// A check box with a label. A click toggles it and raises <see cref="CheckedChange"/>; setting <see cref="Checked"/> from code does not.
	/// </summary>
	public class CustomCheckBox : TextView
	{
		private bool isChecked;

		protected CustomCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public CustomCheckBox(Context context) : base(context) => Init();
		public CustomCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) => Init();
		public CustomCheckBox(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Init();

		private void Init()
		{
			// Made clickable so the TextView receives the Click events this box relies on.
			Clickable = true;
			Click += (sender, e) =>
			{
				// A disabled box ignores clicks and raises nothing.
				if (Enabled)
				{
					isChecked = !isChecked;
					CheckedChange?.Invoke(this, isChecked);
				}
			};
		}

		public event EventHandler<bool> CheckedChange;

		public bool Checked
		{
			get => isChecked;
			// Setting the value from code neither raises CheckedChange nor redraws.
			set => isChecked = value;
		}
	}
}
