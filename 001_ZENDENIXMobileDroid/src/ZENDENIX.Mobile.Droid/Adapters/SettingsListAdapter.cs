/*
 * Drives the expandable settings list, where each group header maps to one child view made by a
 * lazily created builder or a static layout and then filled in. It runs in two layouts. With a
 * details ScrollView, a group click highlights the header and renders that group's content into
 * the pane instead of expanding it. Without one, groups expand inline, and some groups open their
 * own activities. The header switch only changes a pending property mode. SaveSettings writes that
 * mode to the profile first, then saves dirty user and test settings.
 */
#region Using Directives
using Android.App;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Android.Resource;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Shared;
using Android.Graphics.Drawables;
using Android.Views;
using static ZENDENIX.Mobile.Droid.UIEnums;
using System.Dynamic;
using Android.Net;
using Android.OS;
using Android.Content;
using AndroidX.ViewPager.Widget;
using Android.Content.Res;
using ZENDENIX.Mobile.Droid.Activities;
using Java.IO;
using System.Text;
using Java.Text;
using Android.Gms.Location;
using Android.Gms.Common.Apis;
using AndroidX.AppCompat.Widget;
using Android.Graphics;
using Android.Locations;
using ZENDENIX.Mobile.Droid.Fragments;
using Android.Runtime;
using AndroidX.Fragment.App;
using File = System.IO.File;
using Android.Text;
using Android.Text.Method;
using static AndroidX.ViewPager.Widget.ViewPager;
using AndroidX.RecyclerView.Widget;
using Object = Java.Lang.Object;
using Android.Graphics.Drawables.Shapes;
using AndroidX.Core.Content;

#endregion

namespace ZENDENIX.Mobile.Droid.Adapters
{
	public class SettingsListAdapter : BaseListExpandableAdapter<SettingsGroupType>
	{
		#region Private member variables

		private IAnalyticsService analytics;
		private CustomToggleSwitch propertyModeSwitch;
		private ExpandableListView listView;
		private ViewGroup headerView;
		private ScrollView detailsView;
		private ViewPager welcomePager;

		/// <summary>
		/// Pending mode shown by the switch; it can differ from the saved profile value until
		/// SaveProfile writes it back.
		/// </summary>
		private PropertyMode propertyMode;
		/// <summary>
		/// Group expanded inline, -1 before any expansion; OnGroupExpanded collapses it when
		/// another group opens.
		/// </summary>
		private int lastExpandedGroupPosition = -1;
		/// <summary>
		/// Group shown in the details pane, -1 for none; it drives header highlighting and decides
		/// whether CloseLastGroup tears down the welcome pager.
		/// </summary>
		private int selectedGroupPosition = -1;

		/// <summary>
		/// Set when the contact footer raises ShowTestSettings; once true, the Testing group is
		/// listed even if the profile cannot override testing settings.
		/// </summary>
		private bool showTestSettings;

		/// <summary>
		/// Builders are created on first use and kept, so a group's view, its dirty state and
		/// SaveSettings all work through the same instance.
		/// </summary>
		private ProfileViewBuilder profileViewBuilder;
		private UserSettingsViewBuilder userSettingsViewBuilder;
		private AccessViewBuilder accessViewBuilder;
		private ListingSourcesViewBuilder listingSourcesViewBuilder;
		private LegalViewBuilder legalViewBuilder;
		private TestSettingsViewBuilder testSettingsViewBuilder;

		#endregion

		#region Constructors

		/// <summary>
		/// Runtime constructor for re-wrapping an existing Java object; it sets none of the fields.
		/// </summary>
		protected SettingsListAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Passing detailsView selects the details-pane layout, while null selects inline
		/// expansion; the starting mode is read from AuthContext.PropertyMode.
		/// </summary>
		public SettingsListAdapter(ExpandableListView listView, ViewGroup headerView, ScrollView detailsView = null)
		{
			this.analytics = ServiceLocator.Get<IAnalyticsService>();
			this.propertyMode = AuthContext.PropertyMode;

			this.listView = listView;
			this.headerView = headerView;
			this.detailsView = detailsView;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Must run once before Refresh, which uses the switch bound here; each call adds another
		/// footer to the list.
		/// </summary>
		public void SetupHeaderAndFooter()
		{
			this.propertyModeSwitch = headerView.FindViewById<CustomToggleSwitch>(Resource.Id.switchPropertyMode);
			this.propertyModeSwitch.Checked = propertyMode == PropertyMode.Commercial;
			headerView.SetBackgroundColor(this.propertyModeSwitch.Checked ? Resource.Color.zendenix_red_bright : Resource.Color.zendenix_teal2);
			// Toggling only updates the pending mode and header colour; nothing is saved until
			// SaveSettings.
			this.propertyModeSwitch.CheckedChange += (sender, e) =>
			{
				this.propertyMode = e ? PropertyMode.Commercial : PropertyMode.Residential;
				headerView.SetBackgroundColor(e ? Resource.Color.zendenix_red_bright : Resource.Color.zendenix_teal2);
			};

			var footerView = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.view_settings_footer, null);
			this.listView.AddFooterView(footerView);
			var contactViewBuilder = new ContactViewBuilder();
			contactViewBuilder.Create(footerView);
			contactViewBuilder.ShowTestSettings += (sender, e) =>
			{
				ShowTestSettings();
			};
		}

		#endregion

		#region BaseListExpandableAdapter Override Methods

		/// <summary>
		/// The order fixes positions used elsewhere: 0 is Welcome Guide, which gets distinct
		/// highlight colours, and 7 is Testing when it is present.
		/// </summary>
		protected override List<GroupHeader<SettingsGroupType>> CreateGroups()
		{
			var profile = AuthContext.Profile;
			var list = new List<GroupHeader<SettingsGroupType>>();
			list.Add(new GroupHeader<SettingsGroupType>(SettingsGroupType.Welcome_Guide, "Welcome Guide", 1));
			list.Add(new GroupHeader<SettingsGroupType>(SettingsGroupType.Profile, "Profile", 1));
			list.Add(new GroupHeader<SettingsGroupType>(SettingsGroupType.User_Settings, "User Settings", 1));
			list.Add(new GroupHeader<SettingsGroupType>(SettingsGroupType.Access_To_ZENDENIX, "Access to ZENDENIX", 1));
			list.Add(new GroupHeader<SettingsGroupType>(SettingsGroupType.MLS_CIE_Sources, "MLS / CIE Sources", 1));
			list.Add(new GroupHeader<SettingsGroupType>(SettingsGroupType.FAQs, "FAQs", 1));
			list.Add(new GroupHeader<SettingsGroupType>(SettingsGroupType.Legal, "Legal", 1));
			
			// Appended last, so Testing always lands at position 7.
			if (profile.CanOverrideTestingSettings() || showTestSettings)
			{
				list.Add(new GroupHeader<SettingsGroupType>(SettingsGroupType.Testing, "Testing", 1));
			}

			return list;
		}

		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			var group = GetGroupAt(groupPosition);
			// A fresh header is inflated on every call and convertView is ignored; in details mode
			// only this header's colours are set, from selectedGroupPosition.
			var view = InflateGroupView(new GroupHeaderArgs { Title = group.Title, IsExpanded = isExpanded, ExpandedHeaderIsBlue = true });

			if (this.detailsView != null)
			{
				HighlightGroup(groupPosition, view, false);
			}

			return view;
		}

		public override void OnGroupExpanded(int groupPosition)
		{
			// Collapsing the previous group leaves only the newest expansion open; expanding the
			// same group again skips the collapse.
			if (groupPosition != lastExpandedGroupPosition)
			{
				this.listView.CollapseGroup(lastExpandedGroupPosition);
			}

			base.OnGroupExpanded(groupPosition);

			lastExpandedGroupPosition = groupPosition;
			// Scrolls the list so the expanded group sits at the top.
			this.listView.SetSelection(groupPosition);
		}

		protected override bool ReuseChildView(View convertView, int groupPosition, int childPosition)
		{
			// A recycled child is reused only when its tag, set in CreateChildView, names the same
			// group type, because each group uses a different layout.
			return GetGroupAt(groupPosition).Type.ToString() == convertView.GetTag(Resource.Id.row_data).ToString();
		}

		protected override View CreateChildView(int groupPosition, int childPosition)
		{
			var group = GetGroupAt(groupPosition);
			View view = null;

			// Builder-backed groups create their builder on first need, while Welcome Guide and
			// FAQs inflate layouts that UpdateChildView fills in.
			switch (group.Type)
			{
				case SettingsGroupType.Welcome_Guide:
					view = LayoutInflater.Inflate(Resource.Layout.view_settings_welcome, null);
					break;

				case SettingsGroupType.Profile:
					if (this.profileViewBuilder == null)
					{
						this.profileViewBuilder = new ProfileViewBuilder();
					}

					view = this.profileViewBuilder.Create();
					break;

				case SettingsGroupType.User_Settings:
					if (this.userSettingsViewBuilder == null)
					{
						userSettingsViewBuilder = new UserSettingsViewBuilder();
					}

					// Tells the builder whether it is rendering into the details pane.
					view = userSettingsViewBuilder.Create(detailsView != null);
					break;

				case SettingsGroupType.Access_To_ZENDENIX:
					if (this.accessViewBuilder == null)
					{
						this.accessViewBuilder = new AccessViewBuilder();
					}

					view = this.accessViewBuilder.Create();
					break;

				case SettingsGroupType.MLS_CIE_Sources:
					if (this.listingSourcesViewBuilder == null)
					{
						this.listingSourcesViewBuilder = new ListingSourcesViewBuilder();
					}

					view = this.listingSourcesViewBuilder.Create();
					break;

				case SettingsGroupType.FAQs:
					view = LayoutInflater.Inflate(Resource.Layout.view_settings_faqs, null);
					break;

				case SettingsGroupType.Legal:
					if (this.legalViewBuilder == null)
					{
						this.legalViewBuilder = new LegalViewBuilder();
					}
					view = this.legalViewBuilder.Create(null, false);
					break;

				case SettingsGroupType.Testing:
					if (this.testSettingsViewBuilder == null)
					{
						this.testSettingsViewBuilder = new TestSettingsViewBuilder();
					}
					view = this.testSettingsViewBuilder.Create();
					break;
			}

			// Records the group type for ReuseChildView.
			view.SetTag(Resource.Id.row_data, group.Type.ToString());

			return view;
		}

		protected override void UpdateChildView(View view, int groupPosition, int childPosition)
		{
			// Expects a view made by CreateChildView for the same group; builder fields are used
			// without null checks because that call already created them.
			var group = GetGroupAt(groupPosition);

			switch (group.Type)
			{
				case SettingsGroupType.Welcome_Guide:
					this.welcomePager = view.FindViewById<ViewPager>(Resource.Id.pager);
					// Every Welcome Guide population builds a new pager adapter that cannot close
					// the wizard; CloseLastGroup later releases it.
					this.welcomePager.Adapter = new WelcomePagerAdapter((Activity)ApplicationContext.Activity, this.welcomePager, canCloseWizard: false, source: "Settings");
					var welcomePagerIndicator = view.FindViewById<CirclePageIndicator>(Resource.Id.welcomePagerIndicator);
					welcomePagerIndicator.SetViewPager(this.welcomePager);
					break;
				case SettingsGroupType.Profile:
					profileViewBuilder.Populate(view, true);
					break;

				case SettingsGroupType.User_Settings:
					userSettingsViewBuilder.Populate(view);
					break;

				case SettingsGroupType.Access_To_ZENDENIX:
					this.accessViewBuilder.Populate(view);
					break;

				case SettingsGroupType.MLS_CIE_Sources:
					this.listingSourcesViewBuilder.Populate(view);
					break;

				case SettingsGroupType.FAQs:
					var faqs = GetFaqs();
					this.UpdateTextView(view, faqs);
					break;

				case SettingsGroupType.Legal:
					// Legal populates through its builder using the pending tab index, not the
					// passed view.
					legalViewBuilder.Populate(SelectedLegalIndex);
					break;

				case SettingsGroupType.Testing:
					testSettingsViewBuilder.Populate(view);
					break;
			}
		}

		private void UpdateTextView(View view, string text)
		{
			var textView = view.FindViewById<TextView>(Resource.Id.text);
			// Renders the text as HTML with clickable links and hides the view's header strip.
			textView.TextFormatted = text.ToHtml();
			textView.MovementMethod = LinkMovementMethod.Instance;

			view.FindViewById<ViewGroup>(Resource.Id.header).Visibility = ViewStates.Gone;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// In details mode every click is consumed and sent to SelectGroup, so groups never expand
		/// inline. Otherwise Welcome Guide, Legal and FAQs open activities and are consumed, while
		/// other groups keep Handled false and expand normally.
		/// </summary>
		public void GroupClick(object sender, ExpandableListView.GroupClickEventArgs e)
		{
			e.Handled = false;
			var group = GetGroupAt(e.GroupPosition);

			if (this.detailsView != null)
			{
				SelectGroup(e.GroupPosition, e.ClickedView);
				e.Handled = true;
				return;
			}
			else
			{
				switch (group.Type)
				{
					//Welcome Guide opens activity host
					case SettingsGroupType.Welcome_Guide:
						var welcomeIntent = new Intent(ApplicationContext.Activity, typeof(WelcomeActivity));
						welcomeIntent.PutExtra("zendenix:source", "Settings");
						ApplicationContext.Activity.StartActivity(welcomeIntent);
						e.Handled = true;
						break;

					//Legal opens activity host
					case SettingsGroupType.Legal:
						OpenLegalActivity(SelectedLegalIndex);
						e.Handled = true;
						break;

					//FAQs opens SettingsTextActivity
					case SettingsGroupType.FAQs:
						var faqs = GetFaqs();
						OpenTextFragment("FAQs", faqs);
						e.Handled = true;
						break;
				}
			}
			// Reached only in inline mode; a group that opened an activity clears the pane
			// selection.
			if (e.Handled)
			{
				this.selectedGroupPosition = -1;
			}
		}

		public void OpenLegalActivity(int? legalIndex = null)
		{
			// The activity is started inside a wrapped background task that shows a loading
			// message.
			ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(() =>
			{
				var intent = new Intent(ApplicationContext.Activity, typeof(SettingsLegalActivity));

				if (legalIndex != null)
				{
					intent.PutExtra(SettingsLegalActivity.EXTRA_VISIBLE_TAB, legalIndex.Value);
				}

				ApplicationContext.Activity.StartActivity(intent);
			})), "Loading...", "Error loading legal screen");

			// legalIndex is a parameter, so clearing the property here does not change the tab
			// already passed to the task.
			SelectedLegalIndex = null;
		}
		private void OpenTextFragment(string title, string text)
		{
			ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(() =>
			{
				var intent = new Intent(ApplicationContext.Activity, typeof(SettingsTextActivity));
				intent.PutExtra(SettingsTextActivity.EXTRA_TITLE, title);
				intent.PutExtra(SettingsTextActivity.EXTRA_TEXT, text);
				ApplicationContext.Activity.StartActivity(intent);
			})), "Loading...", $"Error loading {title} screen");
		}

		/// <summary>
		/// Chooses one of four strings: tablet or phone by ScreenHelper.IsTablet, then the public
		/// variant in Residential mode. It reads AuthContext.PropertyMode, not the unsaved switch
		/// value.
		/// </summary>
		private string GetFaqs()
		{
			var resourceId = 0;

			if (ScreenHelper.IsTablet)
			{
				if (AuthContext.PropertyMode == PropertyMode.Residential)
				{
					resourceId = Resource.String.faq_tablet_public;
				}
				else
				{
					resourceId = Resource.String.faq_tablet;
				}
			}
			else
			{
				if (AuthContext.PropertyMode == PropertyMode.Residential)
				{
					resourceId = Resource.String.faq_phone_public;
				}
				else
				{
					resourceId = Resource.String.faq_phone;
				}
			}

			return Application.Context.Resources.GetString(resourceId);
		}

		public void SelectGroup(int groupPosition, View groupHeadView = null)
		{
			// Without a header view, this falls back to listView.GetChildAt, which indexes visible
			// rows rather than groups.
			groupHeadView = groupHeadView ?? listView.GetChildAt(groupPosition);

			// Runs before selectedGroupPosition changes, so CloseLastGroup still sees the previous
			// group.
			CloseLastGroup();

			this.selectedGroupPosition = groupPosition;
			if (groupHeadView != null)
			{
				HighlightGroup(groupPosition, groupHeadView, true);
			}
			OpenInContentView(groupPosition, 0);
		}

		/// <summary>
		/// Builds the group's child through the same create-and-update path as inline children,
		/// hides its header, and places it alone in detailsView.
		/// </summary>
		private void OpenInContentView(int groupPosition, int childPosition)
		{
			var view = CreateChildView(groupPosition, childPosition);
			var header = view.FindViewById<View>(Resource.Id.header);
			if (header != null)
			{
				header.Visibility = ViewStates.Gone;
			}

			UpdateChildView(view, groupPosition, childPosition);
			// Positions 0 (Welcome Guide) and 7 (Testing, when listed) get no top padding; every
			// other group gets ScreenHelper.DefaultPadding.
			var addPadding = groupPosition == 0 || groupPosition == 7;
			var defaultPadding = ScreenHelper.DefaultPadding;
			this.detailsView.SetPadding(0, addPadding ? 0 : defaultPadding, 0, 0);
			this.detailsView.RemoveAllViews();
			this.detailsView.AddView(view);
			// Posted so the scroll to the top runs after the new content is laid out.
			this.detailsView.Post(() => detailsView.FullScroll(FocusSearchDirection.Up));
		}

		private void HighlightGroup(int groupPosition, View groupHeadView, bool updateOtherGroupHeaderViews)
		{
			var isSelected = groupPosition == selectedGroupPosition;

			// When asked, the loop first resets the list's visible rows to the unselected style,
			// and then this header is styled.
			if (updateOtherGroupHeaderViews)
			{
				for (int i = 0; i < this.listView.ChildCount - 1; i++)
				{
					var otherGroupHeader = this.listView.GetChildAt(i);
					otherGroupHeader.SetBackgroundColor(Resource.Color.zendenix_grey_accent2);
					otherGroupHeader.FindViewById<CachedImageView>(Resource.Id.imgRowIndicator).Visibility = ViewStates.Visible;
					otherGroupHeader.FindViewById<TextView>(Resource.Id.lblGroupHeader).SetTextColor(Resource.Color.zendenix_grey_dark);
				}
			}

			if (!isSelected)
			{
				groupHeadView.SetBackgroundColor(Resource.Color.zendenix_grey_accent2);
				groupHeadView.FindViewById<CachedImageView>(Resource.Id.imgRowIndicator).Visibility = ViewStates.Visible;
				groupHeadView.FindViewById<TextView>(Resource.Id.lblGroupHeader).SetTextColor(Resource.Color.zendenix_grey_dark);
			}
			else
			{
				// Selected style: blue background with teal text at position 0, and teal
				// background with red text everywhere else.
				groupHeadView.SetBackgroundColor(groupPosition == 0 ? Resource.Color.zendenix_blue : Resource.Color.zendenix_teal1);
				groupHeadView.FindViewById<CachedImageView>(Resource.Id.imgRowIndicator).Visibility = ViewStates.Invisible;
				groupHeadView.FindViewById<TextView>(Resource.Id.lblGroupHeader).SetTextColor(groupPosition == 0 ? Resource.Color.zendenix_teal1 : Resource.Color.zendenix_red_bright);
			}
		}

		public void SaveSettings()
		{
			// Dirty user and test settings are saved only from the success callback, so a failed
			// profile save leaves them unsaved.
			SaveProfile(() =>
			{
				if (userSettingsViewBuilder != null && userSettingsViewBuilder.IsDirty)
				{
					userSettingsViewBuilder.Save();
				}
				if (testSettingsViewBuilder != null && testSettingsViewBuilder.IsDirty)
				{
					testSettingsViewBuilder.Save();
				}
			});
		}

		private void SaveProfile(Action success)
		{
			var activity = ApplicationContext.Activity;

			var profile = AuthContext.Profile;

			// An unchanged mode skips the server call and runs success at once on the calling
			// thread.
			if (this.propertyMode != profile.PreferredPropertyMode)
			{
				profile.PreferredPropertyMode = this.propertyMode;
				AuthContext.Profile = profile;

				// Refresh re-reads the mode just placed in AuthContext.Profile, so the UI shows it
				// before the save completes.
				this.Refresh();

				activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
				{
					try
					{
						await AuthContext.SaveProfileAsync(profile);
						// After the save, a refresh message is published and success is marshalled
						// to the UI thread; analytics is told last.
						ServiceLocator.Get<ITinyMessengerHub>().PublishAsync<PropertyModeRefreshMessage>(new PropertyModeRefreshMessage(this, true));
						activity.RunOnUi(() => success());
						this.analytics.ChangeApplicationMode(this.propertyMode);
					}
					catch (Exception ex)
					{
						// On failure the error is processed and toasted, and success is not run.
						TaskActionsDroid.ProcessError(ex);
						TaskActionsDroid.ToastError("Error saving profile");
					}
				})), "Saving profile...", "Error saving profile");
			}
			else
			{
				success();
			}
		}

		public void ShowTestSettings()
		{
			this.showTestSettings = true;
			this.NotifyDataSetChanged();
		}

		public void Refresh()
		{
			// Requires SetupHeaderAndFooter to have run and PreferredPropertyMode to have a value;
			// any unsaved switch change is discarded.
			this.propertyMode = AuthContext.Profile.PreferredPropertyMode.Value;
			this.propertyModeSwitch.Checked = this.propertyMode == PropertyMode.Commercial;
			this.headerView.SetBackgroundColor(this.propertyModeSwitch.Checked ? Resource.Color.zendenix_red_bright : Resource.Color.zendenix_teal2);

			if (this.userSettingsViewBuilder != null)
			{
				this.userSettingsViewBuilder.Refresh();
			}

			this.NotifyDataSetChanged();
		}
		#endregion

		#region Protected Methods
		protected override void Dispose(bool disposing)
		{
			// Only the listing sources builder is disposed here.
			if (this.listingSourcesViewBuilder != null)
				this.listingSourcesViewBuilder.Dispose();
			base.Dispose(disposing);
		}

		public void CloseLastGroup()
		{
			// Acts only when Welcome Guide is the group in the details pane. Pages from the last
			// index down to 1 are destroyed, then the adapter and pager are disposed, cleared and
			// a collection is forced.
			if (selectedGroupPosition == 0 && this.welcomePager != null)
			{
				for (int i = this.welcomePager.Adapter.Count - 1; i > 0; i--)
				{
					var pagerSubview = this.welcomePager.GetChildAt(i);
					if (pagerSubview != null)
						this.welcomePager.Adapter.DestroyItem(this.welcomePager, i, pagerSubview);
				}
				this.welcomePager.Adapter.Dispose();
				this.welcomePager.Adapter = null;
				this.welcomePager.Dispose();
				this.welcomePager = null;
				System.GC.Collect();
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Lazy getter returning the same instance CreateChildView uses.
		/// </summary>
		public ProfileViewBuilder ProfileViewBuilder
		{
			get
			{
				if (this.profileViewBuilder == null)
				{
					this.profileViewBuilder = new ProfileViewBuilder();
				}

				return this.profileViewBuilder;
			}
		}

		public UserSettingsViewBuilder UserSettingsViewBuilder
		{
			get
			{
				if (this.userSettingsViewBuilder == null)
				{
					this.userSettingsViewBuilder = new UserSettingsViewBuilder();
				}
				return this.userSettingsViewBuilder;
			}
		}

		/// <summary>
		/// Legal tab to open next; OpenLegalActivity consumes it and resets it to null.
		/// </summary>
		public int? SelectedLegalIndex { get; set; }

		#endregion
	}
}
