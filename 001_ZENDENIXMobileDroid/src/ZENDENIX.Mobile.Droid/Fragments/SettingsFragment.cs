/*
 * Hosts the settings screen as an expandable list whose adapter draws the whole settings view,
 * restoring the selected group from the bundle. Group clicks store the chosen index in the bundle
 * so it survives recreation. Permission grants and activity results for the profile photo and logo
 * are passed to the adapter's profile builder. Settings are saved once by `Close`, which runs on
 * back press or destroy unless logout has already set `closed`.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
	public class SettingsFragment : DataFragmentBase<SettingsFragmentBundle>
	{
		private ExpandableListView listView;
		private SettingsListAdapter adapter;
		private Boolean closed;

		public override void OnCreate (Bundle savedInstanceState)
		{
			// Defaults to group 1 only when no bundle was supplied. This runs before
			// `base.OnCreate`.
			if (data == null) data = new SettingsFragmentBundle { SelectedIndex = 1 };
			base.OnCreate(savedInstanceState);
			this.layoutResourceId = Resource.Layout.settings;
			analyticsView = Message.Analytics.Ui.Settings;
		}

		public override void SubscribeToMessages()
		{
			base.SubscribeToMessages();
			Subscriptions.Add<PermissionsChangedMessage>((PermissionsChangedMessage m) => {
				switch (m.Content)
				{
					case PermissionRequestCodes.AddProfilePhoto:
						// After the profile-photo permission arrives, the photo-add flow continues
						// on the UI thread.
						RunOnUi(() => adapter.ProfileViewBuilder.AddPhoto());
						break;
					case PermissionRequestCodes.AddProfileLogo:
						RunOnUi(() => adapter.ProfileViewBuilder.AddLogo());
						break;
				}
			});
		}

		override protected void Initialize (Bundle savedInstanceState)
		{
			listView = layoutView.FindViewById<ExpandableListView>(Resource.Id.settingsExpandableListView);
			var scrollView = layoutView.FindViewById<ScrollView>(Resource.Id.settingsScrollView);
			var header = layoutView.FindViewById<ViewGroup>(Resource.Id.settings_listview_header);
			// Listview's grouped items are based on positioning rather than views. This header view contains the entire
			// settings view so we just add it as a group header and use the existing drawing mechanisms to display the correct content.
			adapter = new SettingsListAdapter (listView, header, scrollView);
			adapter.SetupHeaderAndFooter();
			listView.SetAdapter (adapter);
			// Restore the state of the fragment.
			adapter.SelectedLegalIndex = data.SelectedLegalIndex;
			// Reopens the group stored in the bundle, which group clicks keep up to date.
			adapter.SelectGroup(data.SelectedIndex);
			SetupEvents();
		}

		private void SetupEvents()
		{
			listView.GroupClick += (object sender, ExpandableListView.GroupClickEventArgs e) => 
			{
				data.SelectedIndex = e.GroupPosition;
				adapter.GroupClick(sender, e);
			};
			var btn = layoutView.FindViewById<Button>(Resource.Id.settings_logout);
			btn.Click += (sender, e)  => {
				// Setting `closed` makes the later `Close` calls from back or destroy return
				// early, so settings are not saved after logout.
				closed = true;
				NavigationHelper.Logout();
			};
		}

		override protected void Display ()
		{
			adapter.NotifyDataSetChanged();
			
			// The height is recomputed after the data change so the list fits inside the
			// surrounding scroll view, then the stored group is selected again.
			listView.SetHeightBasedOnChildren();
			adapter.SelectGroup(data.SelectedIndex);
			
		}

		public override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			switch (requestCode)
			{
				// Both profile image request codes go to the adapter's profile builder; any other
				// code goes to the base class.
				case AddPhotoHelper.REQUEST_CODE_PROFILE_PHOTO:
				case AddPhotoHelper.REQUEST_CODE_PROFILE_LOGO:
					adapter.ProfileViewBuilder.OnActivityResult(requestCode, resultCode, data);
					break;
				default:
					base.OnActivityResult(requestCode, resultCode, data);
					break;
			}
		}

		/// <summary>
		/// Back and destroy both call `Close`; the `closed` flag keeps the save to a single run.
		/// </summary>
		public override bool OnBackPressed() { Close(); return base.OnBackPressed(); }
		public override void OnDestroy() { Close(); base.OnDestroy(); }

		override protected void UpdateActionBarView(ActionBar actionBar)
		{
			actionBar.SetCustomView(Resource.Layout.custom_action_bar_settings);
			SetTitle("Settings");
		}

		private void Close()
		{
			if (closed) return;
			closed = true;
			// Collapsing the last group is queued on the UI thread, so it may run after
			// `SaveSettings` below has already started.
			ApplicationContext.Activity.RunOnUi(() => adapter.CloseLastGroup());
			adapter.SaveSettings();
		}
	}

	public class SettingsFragmentBundle : FragmentBundle
	{
		/// <summary>
		/// Position of the expanded settings group; 1 when the fragment creates its own bundle.
		/// </summary>
		public Int32 SelectedIndex { get; set; }
		/// <summary>
		/// Nullable; it is copied to the adapter as it is, including when unset.
		/// </summary>
		public Int32? SelectedLegalIndex { get; set; }
	}
}
