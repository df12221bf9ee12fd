namespace ZENDENIX.Mobile.Droid.Adapters
{
	using System;
	using Android.Widget;

	/// <summary>
	/// A settings switch and the setting it shows.
	/// </summary>
	public class SettingsSwitch
	{
		public CustomToggleSwitch Input { get; set; }

		public Func<bool> GetSetting { get; set; }

		public Action<bool> SetSetting { get; set; }

		/// <summary>
		/// Shown instead of the switch when the setting cannot be turned off (such as the default page of the home screen).
		/// </summary>
		public Button DefaultButton { get; set; }

		/// <summary>
		/// Input and both delegates must be set before either Populate method runs, because neither
		/// method checks them for null.
		/// </summary>
		public void PopulateSwitchViewFromSetting()
		{
			Input.Checked = GetSetting();
		}

		public void PopulateSettingFromSwitchView()
		{
			SetSetting(Input.Checked);
		}
	}
}
