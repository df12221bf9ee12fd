namespace ZENDENIX.Mobile.Droid.Adapters
{
	using System;
	using Android.Views;
	using Android.Widget;

	/// <summary>
	/// The footer of the settings drawer: call or e-mail ZENDENIX, and the app's version. Tapping the version ten times asks for the testing settings.
	/// </summary>
	public class ContactViewBuilder
	{
		private const int TapsToShowTestSettings = 10;

		private int versionTaps;

		public event EventHandler ShowTestSettings;

		public void Create(View footerView)
		{
			footerView.FindViewById<Button>(Resource.Id.contactCallButton).Click += (sender, e) => ZENDENIXHelper.CallZENDENIX("Settings");
			footerView.FindViewById<Button>(Resource.Id.contactEmailButton).Click += (sender, e) => ZENDENIXHelper.EmailZENDENIX("Settings");

			var versionText = footerView.FindViewById<TextView>(Resource.Id.contactVersionText);
			versionText.Text = PackageHelper.BuildInformation;
			versionText.Click += (sender, e) =>
			{
				versionTaps++;
				if (versionTaps == TapsToShowTestSettings)
				{
					ShowTestSettings?.Invoke(this, EventArgs.Empty);
				}
			};
		}
	}
}
