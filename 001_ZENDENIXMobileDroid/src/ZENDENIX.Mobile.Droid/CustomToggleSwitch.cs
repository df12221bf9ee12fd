/*
 * Paints a clickable layout in one of two colours by an on/off state. Init reads the colours and
 * the starting state from the layout attributes, paints once, and hooks a click that flips the
 * state through UpdateValue. UpdateValue repaints and raises CheckedChange. The Checked setter
 * goes through the same path without the event. ToColor maps each colour name to an Android
 * colour.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid
{
	/// <summary>
	/// An on/off switch coloured by its state. A click toggles it and raises <see cref="CheckedChange"/>; setting <see cref="Checked"/> from code does not.
	/// </summary>
	public class CustomToggleSwitch : LinearLayout
	{
		private bool isChecked;
		private CustomToggleSwitchColor onBackgroundColor = CustomToggleSwitchColor.Blue;
		private CustomToggleSwitchColor offBackgroundColor = CustomToggleSwitchColor.Gray;

		protected CustomToggleSwitch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public CustomToggleSwitch(Context context) : base(context) => Init();
		public CustomToggleSwitch(Context context, IAttributeSet attrs) : base(context, attrs) => Init(attrs);
		public CustomToggleSwitch(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Init(attrs);

		private void Init(IAttributeSet attrs = null)
		{
			if (attrs != null)
			{
				// Attribute names are matched without their namespace, so checked="true" sets the
				// state. A value Convert.ToBoolean can't read, such as "yes", throws a
				// FormatException, and an unknown colour name makes Enum.Parse throw.
				for (int i = 0; i < attrs.AttributeCount; i++)
				{
					switch (attrs.GetAttributeName(i))
					{
						case "onBackgroundColor":
							OnBackgroundColor = attrs.GetAttributeValue(i);
							break;
						case "offBackgroundColor":
							OffBackgroundColor = attrs.GetAttributeValue(i);
							break;
						case "checked":
							isChecked = Convert.ToBoolean(attrs.GetAttributeValue(i));
							break;
					}
				}
			}

			// The attribute loop only sets fields, so this paints the starting colour. A colour
			// set later through the properties shows at the next RefreshColors or UpdateValue.
			RefreshColors();

			Clickable = true;
			Click += (sender, e) =>
			{
				// A disabled switch ignores clicks and keeps its state.
				if (Enabled)
				{
					UpdateValue(!isChecked, true);
				}
			};
		}

		public event EventHandler<bool> CheckedChange;

		public bool Checked
		{
			get => isChecked;
			set => UpdateValue(value, false);
		}

		/// <summary>
		/// The background colour while on: a <see cref="CustomToggleSwitchColor"/> name.
		/// </summary>
		public string OnBackgroundColor
		{
			get => onBackgroundColor.ToString();
			// The name is parsed ignoring case, so "red" and "Red" both give Red.
			set => onBackgroundColor = (CustomToggleSwitchColor)Enum.Parse(typeof(CustomToggleSwitchColor), value, true);
		}

		/// <summary>
		/// The background colour while off: a <see cref="CustomToggleSwitchColor"/> name.
		/// </summary>
		public string OffBackgroundColor
		{
			get => offBackgroundColor.ToString();
			set => offBackgroundColor = (CustomToggleSwitchColor)Enum.Parse(typeof(CustomToggleSwitchColor), value, true);
		}

		public void RefreshColors()
		{
			SetBackgroundColor(ToColor(isChecked ? onBackgroundColor : offBackgroundColor));
		}

		public void UpdateValue(bool value, bool notify)
		{
			isChecked = value;
			RefreshColors();

			if (notify)
			{
				CheckedChange?.Invoke(this, value);
			}
		}

		private Color ResourceColor(int colorResourceId)
		{
			return new Color(Resources.GetColor(colorResourceId));
		}

		private Color ToColor(CustomToggleSwitchColor color)
		{
			switch (color)
			{
				case CustomToggleSwitchColor.Black:
					return Color.Black;
				case CustomToggleSwitchColor.Blue:
					return ResourceColor(Resource.Color.colorBlueButton);
				case CustomToggleSwitchColor.Red:
					return ResourceColor(Resource.Color.zendenixRed);
				case CustomToggleSwitchColor.Gray:
					return ResourceColor(Resource.Color.BUTTON_GRAY);
				case CustomToggleSwitchColor.BlackWithTransparency:
					// This is black at alpha 0x80, about half opaque.
					return Color.Argb(0x80, 0, 0, 0);
				case CustomToggleSwitchColor.Orange:
					return Color.Rgb(0xFF, 0x98, 0x00);
				// Any value without a case here paints white.
				default:
					return Color.White;
			}
		}
	}
}
