/*
 * A two-button on/off control inflated from a layout, with an optional caption label beside each
 * button. Construction inflates the child views and copies recognised XML attributes onto the
 * text, size, color and state properties. It then wires click handlers on the whole control and on
 * each label. Every change to Checked or Enabled calls RefreshColors, which restyles backgrounds,
 * text colors and label weight from the current state. CheckedChange is raised only by the click
 * handlers, not by setting Checked in code.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid
{
	public class CustomSwitch : LinearLayout
	{
		#region Fields
		
		private bool isChecked;
		
		private Button onButton;
		private Button offButton;
		
		private TextView onLabel;
		private TextView offLabel;

		/// <summary>
		/// These hold resource ids, not resolved colors, and choose the look of each part per
		/// state; the string setters below replace them from attribute values.
		/// </summary>
		private int onButtonActiveBackgroundColor = Resource.Color.colorBlueButton,
			onButtonInactiveBackgroundColor = Resource.Drawable.custom_switch_label_bg,
			offButtonActiveBackgroundColor = Resource.Color.colorBlueButton,
			offButtonInactiveBackgroundColor = Resource.Drawable.custom_switch_label_bg,
			onButtonActiveTextColor = Resource.Color.WHITE,
			onButtonInactiveTextColor = Resource.Color.colorBlueButton,
			offButtonActiveTextColor = Resource.Color.WHITE,
			offButtonInactiveTextColor = Resource.Color.colorBlueButton,
			onLabelColor = Resource.Color.BUTTON_GRAY,
			offLabelColor = Resource.Color.BUTTON_GRAY;
		#endregion
		/// <summary>
		/// The runtime uses this constructor to wrap an existing Java object; it skips Init, so the
		/// child view fields stay unset.
		/// </summary>
		protected CustomSwitch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			
		}
		public CustomSwitch(Context context) : base(context) => Init();
		public CustomSwitch(Context context, IAttributeSet attrs) : base(context, attrs) => Init(attrs);
		public CustomSwitch(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Init(attrs);

		private void Init(IAttributeSet attrs = null)
		{
			// Child views are inflated through the current activity's inflater; with no activity
			// the method returns at once, leaving every child view field null and no click
			// handlers attached.
			var activity = ApplicationContext.Activity;
			if (activity == null) return;

			var inflater = (LayoutInflater) activity
				.GetSystemService(Context.LayoutInflaterService);
			
			inflater.Inflate(Resource.Layout.custom_switch_layout, this, true);
			
			onButton = FindViewById<Button>(Resource.Id.custom_switch_on_button);
			offButton = FindViewById<Button>(Resource.Id.custom_switch_off_button);
			
			onLabel = FindViewById<TextView>(Resource.Id.custom_switch_on_label);
			offLabel = FindViewById<TextView>(Resource.Id.custom_switch_off_label);

			// Attribute values arrive as raw strings, with resource references written as @
			// followed by a decimal id; each setter strips the @ and parses the number. Unknown
			// attribute names are ignored. Colors are applied only when Checked or Enabled is
			// assigned, so a color attribute listed after checked or enabled is stored but not
			// shown until the next refresh.
			if (attrs != null)
			{
				for (int i = 0; i < attrs.AttributeCount; i++)
				{
					var attrName = attrs.GetAttributeName(i);
					var attrValue = attrs.GetAttributeValue(i);
					switch (attrName)
					{
						case "onButtonText":
							OnButtonText = attrValue;
							break;
						case "offButtonText":
							OffButtonText = attrValue;
							break;
						case "onLabelText":
							OnLabelText = attrValue;
							break;
						case "offLabelText":
							OffLabelText = attrValue;
							break;
						case "buttonTextSize":
							// GetDimension returns pixels, so the size is applied with the Px unit
							// and is not scaled a second time; a literal such as 14sp has no
							// resource id and makes Convert.ToInt32 throw FormatException.
							var buttonTextValue = this.Resources.GetDimension(Convert.ToInt32(attrValue.Replace("@", "")));
							onButton.SetTextSize(Android.Util.ComplexUnitType.Px, buttonTextValue);
							offButton.SetTextSize(Android.Util.ComplexUnitType.Px, buttonTextValue);
							break;
						case "labelTextSize":
							var labelTextValue = this.Resources.GetDimension(Convert.ToInt32(attrValue.Replace("@", "")));
							onLabel.SetTextSize(Android.Util.ComplexUnitType.Px, labelTextValue);
							offLabel.SetTextSize(Android.Util.ComplexUnitType.Px, labelTextValue);
							break;
						case "onButtonActiveBackgroundColor":
							OnButtonActiveBackgroundColor = attrValue;
							break;
						case "onButtonInactiveBackgroundColor":
							OnButtonInactiveBackgroundColor = attrValue;
							break;
						case "offButtonActiveBackgroundColor":
							OffButtonActiveBackgroundColor = attrValue;
							break;
						case "offButtonInactiveBackgroundColor":
							OffButtonInactiveBackgroundColor = attrValue;
							break;
						case "onButtonActiveTextColor":
							OnButtonActiveTextColor = attrValue;
							break;
						case "onButtonInactiveTextColor":
							OnButtonInactiveTextColor = attrValue;
							break;
						case "offButtonActiveTextColor":
							OffButtonActiveTextColor = attrValue;
							break;
						case "offButtonInactiveTextColor":
							OffButtonInactiveTextColor = attrValue;
							break;
						case "onLabelColor":
							OnLabelColor = attrValue;
							break;
						case "offLabelColor":
							OffLabelColor = attrValue;
							break;
						case "checked":
							// Convert.ToBoolean accepts only true or false text, in any case; the
							// setter also refreshes colors.
							Checked = Convert.ToBoolean(attrValue);
							break;
						case "enabled":
							Enabled = Convert.ToBoolean(attrValue);
							break;
					}
				}
			}

			// Tapping anywhere on the control flips the state; Checked is assigned before the
			// event is raised, so colors are already refreshed and handlers receive the new value.
			Click += (sender, e) =>
			{
				Checked = !Checked;
				OnCheckedChange(Checked);
			};

			// The labels have their own enabled state, so each one checks the switch's Enabled
			// itself; a label tap sets a fixed state and raises CheckedChange even when the switch
			// already had that state.
			onLabel.Click += (sender, e) =>
			{
				if (!Enabled) return;
				Checked = true;
				OnCheckedChange(Checked);
			};

			offLabel.Click += (sender, e) =>
			{
				if (!Enabled) return;
				Checked = false;
				OnCheckedChange(Checked);
			};
		}

		public string OnButtonText
		{
			get => onButton.Text;
			set
			{
				// Text without @ is used as it is; otherwise every @ is removed and the rest is
				// parsed as a string resource id, so "@42" loads resource 42 and "a@b" throws
				// FormatException.
				if (value.IndexOf("@") == -1)
					onButton.Text = value;
				else
					onButton.Text = this.Resources.GetString(Convert.ToInt32(value.Replace("@", "")));
			}
		}
		
		public string OffButtonText
		{
			get => offButton.Text;
			set
			{
				if (value.IndexOf("@") == -1)
					offButton.Text = value;
				else
					offButton.Text = this.Resources.GetString(Convert.ToInt32(value.Replace("@", "")));
			}
		}

		public string OnLabelText
		{
			get => onLabel.Text;
			set
			{
				if (value.IndexOf("@") == -1)
					onLabel.Text = value;
				else
					onLabel.Text = this.Resources.GetString(Convert.ToInt32(value.Replace("@", "")));
				
				// An empty caption hides the label with Gone, so it takes no room in the layout.
				onLabel.Visibility = onLabel.Text.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public string OffLabelText
		{
			get => offLabel.Text; 
			set
			{
				if (value.IndexOf("@") == -1)
					offLabel.Text = value;
				else
					offLabel.Text = this.Resources.GetString(Convert.ToInt32(value.Replace("@", "")));
				
				offLabel.Visibility = offLabel.Text.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
			}
		}
		
		
		public string OnButtonActiveBackgroundColor { set => onButtonActiveBackgroundColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OnButtonInactiveBackgroundColor { set => onButtonInactiveBackgroundColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OffButtonActiveBackgroundColor { set => offButtonActiveBackgroundColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OffButtonInactiveBackgroundColor { set => offButtonInactiveBackgroundColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OnButtonActiveTextColor { set => onButtonActiveTextColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OnButtonInactiveTextColor { set => onButtonInactiveTextColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OffButtonActiveTextColor { set => offButtonActiveTextColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OffButtonInactiveTextColor { set => offButtonInactiveTextColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OnLabelColor { set => onLabelColor = Convert.ToInt32(value.Replace("@", "")); }
		public string OffLabelColor { set => offLabelColor = Convert.ToInt32(value.Replace("@", "")); }

		#region Methods

		public void RefreshColors()
		{
			SetBackgroundColors();
			SetTextColors();
		}

		private void SetBackgroundColors()
		{
			// When checked, the on button gets the active color and the off button the inactive
			// drawable; when unchecked, the reverse. When disabled, only the button opposite the
			// current state gets the disabled drawable.
			if (isChecked)
			{
				if (Enabled)
				{
					onButton.SetBackgroundColor(onButtonActiveBackgroundColor);
					offButton.SetBackgroundResource(offButtonInactiveBackgroundColor);
				}
				else
				{
					offButton.SetBackgroundResource(Resource.Drawable.disabled_rounded_btn);
				}
			}
			else
			{
				if (Enabled)
				{
					onButton.SetBackgroundResource(onButtonInactiveBackgroundColor);
					offButton.SetBackgroundColor(offButtonActiveBackgroundColor);    
				}
				else
				{
					onButton.SetBackgroundResource(Resource.Drawable.disabled_rounded_btn);    
				}
			}
		}

		private void SetTextColors()
		{
			// The label that matches the current state is drawn bold and the other normal, both in
			// the shared default typeface.
			var customFontFamily = DefaultTypeTextFactory.GetDefaultTypeface(ApplicationContext.Activity);
			onLabel.SetTypeface(customFontFamily, isChecked ? TypefaceStyle.Bold : TypefaceStyle.Normal);
			offLabel.SetTypeface(customFontFamily, !isChecked ? TypefaceStyle.Bold : TypefaceStyle.Normal);
			
			onLabel.SetTextColor(onLabelColor);
			offLabel.SetTextColor(offLabelColor);

			if (isChecked)
			{
				onButton.SetTextColor(onButtonActiveTextColor);
				// The button that is not selected uses its inactive color when enabled and light
				// gray when disabled; the selected button keeps its active color.
				offButton.SetTextColor(Enabled ? offButtonInactiveTextColor : Resource.Color.LIGHT_GRAY);
			}
			else
			{
				onButton.SetTextColor(Enabled ? onButtonInactiveTextColor : Resource.Color.LIGHT_GRAY);
				offButton.SetTextColor(offButtonActiveTextColor);
			}
		}
		#endregion

		#region Events
		public event EventHandler<bool> CheckedChange;
		
		protected void OnCheckedChange(bool isChecked) => CheckedChange?.Invoke(this, isChecked);
		#endregion

		#region Properties
		
		/// <summary>
		/// Assigning stores the value and refreshes colors but does not raise CheckedChange.
		/// </summary>
		public bool Checked
		{
			get => isChecked;
			set
			{
				isChecked = value;
				RefreshColors();
			}
		}

		/// <summary>
		/// Overridden so that enabling or disabling restyles the buttons straight away.
		/// </summary>
		public override bool Enabled
		{
			get => base.Enabled;
			set
			{
				base.Enabled = value;
				RefreshColors();
			}
		}
		#endregion
	}
}
