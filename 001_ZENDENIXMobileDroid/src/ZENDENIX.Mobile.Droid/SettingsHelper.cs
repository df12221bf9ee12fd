/*
 * Manages the settings drawer, a DrawerLayout with an expandable settings list, which is found on
 * the current activity and bound on the first Create; all references are held in static fields.
 * Open and Close drive the drawer on phones and do nothing on tablets. Closing the drawer saves
 * settings and raises SettingsClosed. The expanded group index survives adapter rebuilds, and
 * Dispose drops the view references so the next Create binds to a new activity.
 */
using System;

using AndroidX.DrawerLayout.Widget;

using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;

using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;

namespace ZENDENIX.Mobile.Droid
{
	public static class SettingsHelper
	{
        #region Events

		public static event EventHandler SettingsClosed;

		#endregion

		#region Static Fields

		private static bool isOpen = false;
		private static int groupPosition = -1;

		private static SettingsListAdapter adapter;
		private static CustomActionBarDrawerToggle toggle;
		private static DrawerLayout drawer;
        private static ViewGroup leftMenu;
        private static ExpandableListView listView;

        #endregion

        #region Methods

		public static void Create()
		{
			// The drawer field guards the setup, so events are wired only once until Dispose
			// clears it; Display runs first because the handlers use the adapter.
			if (drawer == null)
			{
				var activity = ApplicationContext.Activity;
				drawer = activity.FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

				leftMenu = activity.FindViewById<ViewGroup>(Resource.Id.leftMenu);
				listView = activity.FindViewById<ExpandableListView>(Resource.Id.cblegalFooterItems);

				Display();
				SetupEvents();
			}
		}

		private static void Display()
		{
            var header = ApplicationContext.Activity.FindViewById<ViewGroup>(Resource.Id.profileHeader);

			// A rebuilt adapter replaces and disposes the old one, then the group remembered in
			// groupPosition is expanded again.
			if (adapter != null)
				adapter.Dispose();

			adapter = new SettingsListAdapter(listView, header);
			adapter.SetupHeaderAndFooter();
			listView.SetAdapter(adapter);

			if(groupPosition >= 0)
				listView.ExpandGroup(groupPosition);
		}

		private static void SetupEvents()
		{
			var activity = ApplicationContext.Activity;
			var content = activity.FindViewById<FrameLayout>(Resource.Id.content);

			toggle = new CustomActionBarDrawerToggle(drawer, leftMenu, content, Resource.String.TogglePositionOpen, Resource.String.TogglePositionClose);
			toggle.DrawerOpened += (s, e) =>
			{
				// Opening hides the action bar's image buttons except the search cancel button;
				// closing shows them again.
				if(activity.ActionBar.CustomView != null)
					UpdateButtonVisibility(activity.ActionBar.CustomView as ViewGroup, false);
			};
			toggle.DrawerClosed += (s, e) =>
			{
				adapter.SaveSettings();
				activity.InvalidateOptionsMenu();
				if(activity.ActionBar.CustomView != null)
					UpdateButtonVisibility(activity.ActionBar.CustomView as ViewGroup, true);
				if (SettingsClosed != null)
					SettingsClosed(s, e);
			};
			drawer.AddDrawerListener(toggle);

			listView.GroupClick += (sender, e) =>
			{
				// The adapter sees the click first, and when it handles it, no group is tracked.
				// Otherwise clicking the tracked group clears it to -1, and clicking another (e.g.
				// group 2 while 0 is open) stores 2.
				adapter.GroupClick(sender, e);
				
				if (!e.Handled)
				{
					if (e.GroupPosition == groupPosition) // Reclick group being expanded is collapse
						groupPosition = -1;
					else
					{
						groupPosition = e.GroupPosition;
					}
				}
				else
					groupPosition = -1;
			};
			

			var button = drawer.FindViewById<Button>(Resource.Id.btnlogout);
			button.Click += (sender, e) =>
            {
                NavigationHelper.Logout();
            };
        }

		private static void UpdateButtonVisibility(ViewGroup view, bool visible)
		{
			for (var j = 0; j < view.ChildCount; j++)
			{
				var child = view.GetChildAt(j);
				if (child is ImageButton && child.Id != Resource.Id.btnSearchCancel)
					child.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public static void Open(UIEnums.SettingsGroupType? groupType = null, int? legalIndex = null)
		{
			if (ScreenHelper.IsTablet)
				return;

			// isOpen is set before Create so that SyncState recreates the drawer after a Dispose
			// while it was open.
			isOpen = true;
			Create();
			drawer.OpenDrawer(leftMenu);

			if (groupType.HasValue && adapter != null)
			{
				var groupIndex = adapter.Groups.FindIndex(g => g.Type == groupType.Value);
				if (groupIndex > -1)
				{
					// Jumping to a group collapses the open one, hands the legal index to the
					// adapter and simulates a click on the target group's row.
					if(groupPosition > -1)
						listView.CollapseGroup(groupPosition);
					adapter.SelectedLegalIndex = legalIndex;
					listView.PerformItemClick(listView.GetChildAt(groupIndex), groupIndex, listView.GetItemIdAtPosition(groupIndex));
				}
			}
		}

		public static void Close()
		{
			if (ScreenHelper.IsTablet)
				return;

			isOpen = false;
			drawer.CloseDrawer(leftMenu);
		}

		public static void Refresh()
		{
			if (adapter != null)
				adapter.Refresh();
		}

		public static void SyncState()
		{
			if (isOpen)
				Create();

			if (toggle != null)
				toggle.SyncState();
		}

		public static void OnConfigurationChanged(Configuration newConfig)
		{
			if (toggle != null)
				toggle.OnConfigurationChanged(newConfig);
		}

		public static bool IsOpen
		{
			get
			{
				// Asks the drawer itself rather than the isOpen flag, and reports false before
				// Create.
				return drawer != null && drawer.IsDrawerOpen(leftMenu);
			}
		}

		public static void Dispose()
		{
			if (adapter != null)
			{
				adapter.Dispose();
				adapter = null;
			}

			if (toggle != null)
			{
				toggle.Dispose();
				toggle = null;
			}

			drawer = null;
            leftMenu = null;
			listView = null;

			// Setting the event to null drops every subscriber.
			SettingsClosed = null;
		}
		#endregion

		public static ProfileViewBuilder ProfileViewBuilder
		{
			get
			{
				if (adapter == null)
					return null;

				return adapter.ProfileViewBuilder;
			}
		}

		/// <summary>
		/// True only while an adapter exists, between Create and Dispose.
		/// </summary>
		public static bool IsInitialized { get { return adapter != null; } }
	}
}
