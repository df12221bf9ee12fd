/*
 * Builds the home facts section of property details and saves the user's fact overrides. Create
 * stores the property and facts and keeps a clone as the baseline for IsDirty. It then inflates or
 * reuses the layout and, when a property is given, sets up phone tabs, list adapters and the save
 * button, trimming the layout for off-market properties. Save sends the override records through
 * DataSdk and then publishes a HomeFactsChanged refresh. It can also show a toast, then runs the
 * callback and logs analytics, all inside WaitForTask with a cancellable token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using AUri = Android.Net.Uri;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class HomeFactsBuilder
    {
        PropertySearchResultView property;
        HomeFactsList homeFacts;
        /// <summary>
        /// Copy taken in Create from homeFacts?.Clone(). IsDirty compares the live overrides
        /// against it.
        /// </summary>
        HomeFactsList originalHomeFacts;
        View layoutView;
        ListView publicList;
        ListView listingList;
        ListView yourChangesList;
        Button saveButton;

        public View Create(PropertySearchResultView property, HomeFactsList homeFacts, View view = null)
        {
            this.property = property;
            this.homeFacts = homeFacts;
            this.originalHomeFacts = homeFacts?.Clone();

            LayoutInflater layoutInflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
            this.layoutView = view ?? layoutInflater.Inflate(Resource.Layout.fragment_property_details_home_facts, null);

            // With no property only the bare layout is returned. No tabs, lists or save handler
            // are set up, and the list and button fields stay unset.
            if (property == null)
                return this.layoutView;

            this.publicList = this.layoutView.FindViewById<ListView>(Resource.Id.public_list);
            this.listingList = this.layoutView.FindViewById<ListView>(Resource.Id.listing_list);
            this.yourChangesList = this.layoutView.FindViewById<ListView>(Resource.Id.your_changes_list);
            this.saveButton = this.layoutView.FindViewById<Button>(Resource.Id.save_button);

            // Tabs exist only on phones. On tablets SetupLists fills only the custom list.
            if (!ScreenHelper.IsTablet)
                SetupTabs();
            SetupLists();
            SetupEvents();

            // Off-market properties hide the edit tab button on phones. On tablets they hide the
            // updates header and subheader and give the buttons container a layout weight of 2.
            if (property.PropertyMode == PropertyMode.OffMarket)
            {
                if (!ScreenHelper.IsTablet)
                    this.layoutView.FindViewById<Button>(Resource.Id.edit_button).Visibility = ViewStates.Gone;
                else
                {
                    this.layoutView.FindViewById<TextView>(Resource.Id.header_updates).Visibility = this.layoutView.FindViewById<ViewGroup>(Resource.Id.subheader_updates).Visibility = ViewStates.Gone;
                    View buttonsContainer = this.layoutView.FindViewById<LinearLayout>(Resource.Id.buttons_container);
                    LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)buttonsContainer.LayoutParameters;
                    layoutParams.Weight = 2;
                    buttonsContainer.LayoutParameters = layoutParams;
                }
            }

            return this.layoutView;
        }

        /// <summary>
        /// Adds tabs in the order public, listing, your changes, each only if it applies, and picks
        /// the one to open. Listing beats public unless the property is off market, and your
        /// changes win when overrides exist. A residential on-market property with public and
        /// listing records and no overrides opens on tab 1; with overrides it opens on tab 2. If no
        /// tab qualifies, the index stays -1 and none is selected.
        /// </summary>
        void SetupTabs()
        {
            // On every tab switch the main scroll view, if present, scrolls back to the top.
            TabManager tabManager = new TabManager(new Action<int, CommonEnums.TabType>((arg1, arg2) =>
            {
                ScrollView scrollViewMain = layoutView.FindViewById<ScrollView>(Resource.Id.scroll_view_main);
                if (scrollViewMain != null)
                    scrollViewMain.SmoothScrollTo(0, 0);
            }), true);
            int visibleIndex = -1;
            if (homeFacts.HasPublicRecords)
            {
                tabManager.AddTab(new Tab() { Type = CommonEnums.TabType.HomeFactsPublic, ButtonView = this.layoutView.FindViewById<Button>(Resource.Id.public_button), ContainerView = this.layoutView.FindViewById<View>(Resource.Id.public_list) });
                visibleIndex = 0;
            }

            if (homeFacts.HasListingRecords)
            {
                tabManager.AddTab(new Tab() { Type = CommonEnums.TabType.HomeFactsListing, ButtonView = this.layoutView.FindViewById<Button>(Resource.Id.listing_button), ContainerView = this.layoutView.FindViewById<View>(Resource.Id.listing_list) });
                if (!PropertyUtilities.IsOffMarket(this.property))
                {
                    visibleIndex = tabManager.Tabs.Count - 1;
                }
            }

            if (this.property.PropertyMode == PropertyMode.Residential)
            {
                tabManager.AddTab(new Tab() { Type = CommonEnums.TabType.HomeFactsYourChanges, ButtonView = this.layoutView.FindViewById<Button>(Resource.Id.edit_button), ContainerView = this.layoutView.FindViewById<View>(Resource.Id.your_changes_container) });
                if (homeFacts.HasOverrideRecords)
                {
                    visibleIndex = tabManager.Tabs.Count - 1;
                }
            }

            if (visibleIndex > -1)
            {
                tabManager.UpdateVisibleTab(visibleIndex);
            }

            layoutView.FindViewById<ViewGroup>(Resource.Id.top).Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// On phones the public and listing lists get key/value adapters and are sized to their
        /// rows. The your-changes adapter is built on phones only for residential properties but
        /// always on tablets, where it goes into custom_list.
        /// </summary>
        void SetupLists()
        {
            if (!ScreenHelper.IsTablet)
            {
                if (homeFacts.HasPublicRecords)
                {
                    List<KeyValuePair<string, string>> publicRecords = homeFacts.PublicRecordsToKeyValuePairList();
                    this.publicList.Adapter = new PropertyDetailsPagerListAdapter(Resource.Layout.fragment_property_details_home_facts_item, publicRecords, true);
                    publicList.SetHeightBasedOnChildren();
                }

                if (homeFacts.HasListingRecords)
                {
                    List<KeyValuePair<string, string>> listingRecords = homeFacts.ListingRecordsToKeyValuePairList();
                    this.listingList.Adapter = new PropertyDetailsPagerListAdapter(Resource.Layout.fragment_property_details_home_facts_item, listingRecords, true);
                    listingList.SetHeightBasedOnChildren();
                }
            }

            if (this.property.PropertyMode == PropertyMode.Residential || ScreenHelper.IsTablet)
            {
                ListView list = this.layoutView.FindViewById<ListView>(!ScreenHelper.IsTablet ? Resource.Id.your_changes_list : Resource.Id.custom_list);
                list.Adapter = new HomeFactsListAdapter(Resource.Layout.fragment_property_details_home_facts_your_changes_item, homeFacts, this.property, !ScreenHelper.IsTablet);
                list.SetHeightBasedOnChildren();
            }
        }

        void SetupEvents()
        {
            this.saveButton.Click += (sender, e) =>
            {
                Save(true);
            };
        }

        /// <summary>
        /// Saves when a toast is requested or the overrides differ from the snapshot; otherwise
        /// only the callback runs. The same CancellationTokenSource is given to WaitForTask and to
        /// the SDK call. The work runs in Task.Run, so the callback runs off the UI thread. An
        /// exception from the save skips the refresh, toast, callback and analytics.
        /// </summary>
        public void Save(bool showToast, Action callback = null)
        {
            if (showToast || this.IsDirty)
            {
                CancellationTokenSource cts = new CancellationTokenSource();

                ApplicationContext.Activity.WaitForTask(Task.Run(async () =>
                {
                    // Only override records are sent, each as its fact type id and override value.
                    HomeFactsInputModel input = new HomeFactsInputModel()
                    {
                        HomeFacts = this.homeFacts.OverrideRecords.Select(r => new PropertyFactOverrideValueInputModel()
                        {
                            FactTypeId = r.FactTypeId,
                            Value = r.OverrideValue
                        }).ToList()
                    };

                    await DataSdk.Properties.SavePropertyHomeFactsAsync(property.PropertyId, input, property.PropertyMode, cts.Token);

                    // Publishes the HomeFactsChanged refresh without awaiting it, with a new
                    // object as the sender.
                    ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new FragmentRefreshMessage(new object(), CommonEnums.RefreshType.HomeFactsChanged));

                    if (showToast)
                        ApplicationContext.Activity.NotificationDialogBuilder().Ok("Your home facts changes have been saved", ToastLength.Short);

                    callback?.Invoke();

                    ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Home Facts Updated"), true);
                }, cts.Token).LogExceptions(), "Saving home facts...", "Error saving home facts", cancellationTokenSource: cts);
            }
            else
            {
                // Nothing to save, so the callback runs at once on the caller's thread.
                callback?.Invoke();
            }
        }

        /// <summary>
        /// True when the current overrides don't match those of the snapshot taken in Create.
        /// </summary>
        bool IsDirty => !this.homeFacts.OverridesMatch(this.originalHomeFacts);
    }
}
