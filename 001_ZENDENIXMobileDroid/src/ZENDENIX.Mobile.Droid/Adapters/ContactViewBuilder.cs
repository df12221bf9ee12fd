namespace ZENDENIX.Mobile.Droid.Adapters
{
	using System;
	using Android.Views;
	using Android.Widget;

	/// <summary>
	/// The footer of the settings drawer: call or e-mail ZENDENIX, add its help desk to the contacts, and the app's version. Tapping the version ten times asks for the testing settings.
	/// </summary>
	public class ContactViewBuilder
	{
		/// <summary>
		/// The count is checked for equality, so only the tenth tap raises ShowTestSettings. Later
		/// taps never raise it again for this builder.
		/// </summary>
		private const int TapsToShowTestSettings = 10;

		private int versionTaps;

		public event EventHandler ShowTestSettings;

		/// <summary>
		/// Each call adds new click handlers. Calling it twice on one footer view runs every action
		/// twice.
		/// </summary>
		public void Create(View footerView)
		{
			footerView.FindViewById<Button>(Resource.Id.contactCallButton).Click += (sender, e) => ZENDENIXHelper.CallZENDENIX("Settings");
			footerView.FindViewById<Button>(Resource.Id.contactEmailButton).Click += (sender, e) => ZENDENIXHelper.EmailZENDENIX("Settings");
			footerView.FindViewById<Button>(Resource.Id.contactAddButton).Click += (sender, e) =>
			{
				// without the permission yet, the help desk is added once it is granted (ActivityBase, request 515)
				if (ApplicationContext.Activity.CheckPermissions(Android.Manifest.Permission.WriteContacts, PermissionRequestCodes.WriteContacts, Resource.String.permission_write_contacts))
				{
					ContactsHelper.AddZENDENIXHelpDeskToContacts();
				}
			};

			var versionText = footerView.FindViewById<TextView>(Resource.Id.contactVersionText);
			versionText.Text = PackageHelper.BuildInformation;
			versionText.Click += (sender, e) =>
			{
				// The counter is never reset, so taps add up over the builder's lifetime.
				versionTaps++;
				if (versionTaps == TapsToShowTestSettings)
				{
					ShowTestSettings?.Invoke(this, EventArgs.Empty);
				}
			};
		}
	}
}
