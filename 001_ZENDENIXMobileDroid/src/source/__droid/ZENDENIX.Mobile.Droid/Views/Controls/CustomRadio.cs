using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// A radio button with a label. A click toggles it and raises <see cref="CheckedChange"/>; setting <see cref="Checked"/> from code does not,
	/// so the screens keep the other choices in step themselves.
	/// </summary>
	public class CustomRadio : TextView
	{
		private bool isChecked;

		protected CustomRadio(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public CustomRadio(Context context) : base(context) => Init();
		public CustomRadio(Context context, IAttributeSet attrs) : base(context, attrs) => Init();
		public CustomRadio(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Init();

		private void Init()
		{
			Clickable = true;
			Click += (sender, e) =>
			{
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
			set => isChecked = value;
		}
	}
}
