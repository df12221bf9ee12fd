/*
 * Shows one property's details in one of two layouts: on a phone in landscape the photos fill the
 * screen, otherwise an expandable list with a header holding a small map, and a footer. Initialize
 * picks the layout and builds the adapter over the shared data bundle. BuildDataTasks starts the
 * photo, header and full detail requests and logs the view as recent, and each Success callback
 * writes its result into the bundle and sets a populated flag. Display then pushes the bundle into
 * the adapter. Refresh messages clear those flags so that RefreshRequired reports true.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    /// <summary>
    /// All loaded details, flags and saved view state live on the inherited data bundle; the fields
    /// below hold only views and the adapter, and OnDestroy clears them.
    /// </summary>
    public class PropertyDetailsFragment : DataFragmentBase<PropertyDetailsFragmentBundle>
    {
        private ExpandableListView listView;
        private View headerView;
        private View footerView;
        /// <summary>
        /// Stays null when the layout has no list view outside full-screen mode; Display and
        /// OnPause allow for that.
        /// </summary>
        private PropertyDetailsListAdapter adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            layoutResourceId = Resource.Layout.FragmentPropertyDetails;
            analyticsView = "Property Details";
        }

        public override void SubscribeToMessages()
        {
            base.SubscribeToMessages();

            // Only fragments below the top one react. They mark their data stale so
            // RefreshRequired reports true and the details are fetched again.
            Subscriptions.Add<FragmentRefreshMessage>(m =>
            {
                if (!IsTopFragment)
                {
                    switch (m.Content)
                    {
                        case Shared.CommonEnums.RefreshType.MyBackYardDetails:
                        case Shared.CommonEnums.RefreshType.ForModalFragment:
                            data.FullDetailsIsPopulated = false;
                            break;
                        case Shared.CommonEnums.RefreshType.HeaderDetails:
                            data.HeaderDetailsIsPopulated = false;
                            break;
                        // A mode switch also clears HomeFacts because UpdateLists only rebuilds
                        // its lists while HomeownerFacts or HomeFacts is null; otherwise the lists
                        // from the old mode would be kept.
                        case Shared.CommonEnums.RefreshType.PropertyModeSwitch:
                            data.FullDetailsIsPopulated = false;
                            data.HomeFacts = null;
                            break;
                    }
                }
            });
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            listView = layoutView.FindViewById<ExpandableListView>(Resource.Id.listView);
            // There are three outcomes: the list layout, full-screen photos, or, when the layout
            // has no list view outside full-screen mode, neither, which leaves adapter null.
            if (!ShowFullScreenPhotos && listView != null)
            {
                InitializeHeaderView();
                InitializeFooterView();

                // The small map sits in the list header in this branch but in the main layout in
                // full-screen mode, so each branch registers its own map view.
                LifetimeListeners.Add(new MapViewLifetimeListener(headerView.FindViewById<MapViewSafe>(Resource.Id.smallMapView)));

                adapter = new PropertyDetailsListAdapter(data, listView, headerView, footerView);
                listView.SetAdapter(adapter);

                listView.MakeHeadersSticky(layoutView.FindViewById<LinearLayout>(Resource.Id.stickyHeader));
            }
            else if (ShowFullScreenPhotos)
            {
                LifetimeListeners.Add(new MapViewLifetimeListener(layoutView.FindViewById<MapViewSafe>(Resource.Id.smallMapView)));

                adapter = new PropertyDetailsListAdapter(data, layoutView);
                // The full-screen adapter gets only the root layout, with no list, header or
                // footer.
                ScreenHelper.SetFullScreen();
            }

            this.OnViewInitialize(savedInstanceState);
        }

        private void InitializeHeaderView()
        {
            // Inflated without a parent because AddHeaderView attaches it to the list.
            headerView = layoutInflater.Inflate(Resource.Layout.PropertyDetailsHeaderView, null);
            listView.AddHeaderView(headerView);
        }

        private void InitializeFooterView()
        {
            footerView = layoutView.FindViewById<View>(Resource.Id.footerView);
        }

        /// <summary>
        /// Each request method is called while the list is built, so all requests start at once.
        /// Every TaskFactory returns the task that is already running, and Success reads that
        /// task's Result.
        /// </summary>
        protected override List<DataTask> BuildDataTasks()
        {
            var propertySearchResult = data.Property;

            var tasks = new List<DataTask>();

            // Photos are fetched again on each build until a full set has been stored, because the
            // flag below is set only on success.
            if (!propertySearchResult.LoadedAllImageUrls)
            {
                var propertyPhotoUrlsTask = DataSdk.Properties.GetPropertyPhotosAsync(propertySearchResult.PropertyId, propertySearchResult.OrgId, propertySearchResult.ListingId, cts.Token);
                tasks.Add(new DataTask
                {
                    TaskFactory = () => propertyPhotoUrlsTask,
                    Success = () =>
                    {
                        // A null result leaves LoadedAllImageUrls false, so the photos are
                        // requested again on the next build.
                        if (propertyPhotoUrlsTask.Result != null)
                        {
                            propertySearchResult.ImageUrls = propertyPhotoUrlsTask.Result;
                            propertySearchResult.LoadedAllImageUrls = true;
                            // The property's own mode replaces the bundle's current mode unless it
                            // is NotAssigned.
                            if (propertySearchResult.PropertyMode != Shared.Sdk.PropertyMode.NotAssigned)
                            {
                                data.CurrentPropertyMode = propertySearchResult.PropertyMode;
                            }

                            // On the first successful load only, the photo position is reset and
                            // any mode mismatch triggers the theme switch.
                            if (data.FirstLoad)
                            {
                                data.FirstLoad = false;
                                propertySearchResult.PhotoPosition = null;
                                DisplayPropertyModeSwitch();
                            }
                        }
                    }
                });
            }

            // Header and full details are not requested in full-screen mode, which shows only
            // photos.
            if (!ShowFullScreenPhotos)
            {
                var propertyHeaderDetailsTask = DataSdk.Properties.GetPropertyHeaderDetailsAsync(propertySearchResult.PropertyId, propertySearchResult.OrgId, propertySearchResult.ListingId, propertySearchResult.PropertyMode, cts.Token);
                tasks.Add(new DataTask
                {
                    TaskFactory = () => propertyHeaderDetailsTask,
                    Success = () =>
                    {
                        // A null result leaves the populated flag false, which keeps
                        // RefreshRequired true.
                        if (propertyHeaderDetailsTask.Result != null)
                        {
                            data.HeaderDetails = propertyHeaderDetailsTask.Result;
                            data.HeaderDetailsIsPopulated = true;
                        }
                    }
                });
                var propertyFullDetailsTask = DataSdk.Properties.GetPropertyFullDetailsAsync(propertySearchResult.PropertyId, propertySearchResult.OrgId, propertySearchResult.ListingId, propertySearchResult.PropertyMode, cts.Token);
                tasks.Add(new DataTask
                {
                    TaskFactory = () => propertyFullDetailsTask,
                    Success = () =>
                    {
                        if (propertyFullDetailsTask.Result != null)
                        {
                            data.FullDetails = propertyFullDetailsTask.Result;
                            data.FullDetailsIsPopulated = true;
                            // Builds the section lists from the new full details; UpdateLists
                            // decides whether it actually rebuilds them.
                            data.UpdateLists();
                        }
                    }
                });
            }

            // The view is logged as recent by location when the bundle has one, otherwise by ids
            // and address. This task has no Success because nothing in the bundle changes.
            Task recentTask = data.RecentPropertyLocation != null
                ? DataSdk.Recent.LogPropertyByLocationAsync(data.RecentPropertyLocation, cts.Token)
                : DataSdk.Recent.LogPropertyAsync(propertySearchResult.PropertyMode, Shared.Sdk.DeviceMode.MobileApi, propertySearchResult.PropertyId, propertySearchResult.OrgId, propertySearchResult.ListingId, propertySearchResult.FullAddress(), cts.Token);
            tasks.Add(new DataTask
            {
                TaskFactory = () => recentTask
            });

            return tasks;
        }

        protected override void Display()
        {
            // Adapter is null when Initialize found no list view outside full-screen mode.
            if (adapter == null)
            {
                return;
            }

            UpdateActionBarView();

            // Header, footer, photo pager and the map check are built only while the adapter
            // reports it is not initialized; later calls just refresh the footer.
            if (!adapter.Initialized)
            {
                if (!ShowFullScreenPhotos)
                {
                    adapter.CreateHeader();
                    adapter.CreateFooter();
                }

                // The photo position is adjusted for the display mode before the pager is created
                // from it. The PhotoViewType saved in OnPause restores the view the user chose.
                var photoPagerDisplay = ShowFullScreenPhotos ? PropertyDetailsEnums.PhotoPagerDisplay.FullScreen : PhotoPagerAdapter.DEFAULT_PHOTO_DISPLAY;
                data.Property.UpdatePhotoPosition(photoPagerDisplay);
                adapter.CreatePhotoPager(photoPagerDisplay, ShowFullScreenPhotos, data.PhotoViewType);

                adapter.CheckMapViewAvailability(cts);
            }
            else
            {
                adapter.UpdateFooter();
            }

            if (ScreenHelper.IsTablet)
            {
                // On tablets the header overlay refresh is started from a background task that
                // posts the update back to the UI thread.
                Task.Run(delegate
                {
                    RunOnUi(() => adapter.UpdateHeaderOverlay());
                }, cts.Token).LogExceptions();
            }

            if (!ShowFullScreenPhotos)
            {
                // The list is redrawn as soon as either half of the details has arrived, so header
                // data can show before the full details do.
                if (data.HeaderDetailsIsPopulated || data.FullDetailsIsPopulated)
                {
                    adapter.NotifyDataSetChanged();
                    adapter.ExpandOrCollapseGroups();
                    // Only a positive property id makes the footer visible; otherwise its
                    // visibility is left as it was.
                    if (data.Property.PropertyId > 0)
                    {
                        footerView.Visibility = ViewStates.Visible;
                    }

                    RestoreListState(listView);

                    // The jump to a requested section is delayed by 100 ms and tied to the
                    // fragment's cancellation token.
                    if (data.VisibleSection.HasValue)
                    {
                        var groupIndex = adapter.GetGroupIndex(data.VisibleSection.Value);
                        Activity.RunOnUiAfterDelay(() => listView.SetSelectedGroup(groupIndex), 100, cts.Token);
                    }
                }
            }

            // Sent on every Display call. The listing office name stays null until the full
            // details include listing details, and Method falls back to Direct when there is no
            // referrer.
            Analytics.Event(new AnalyticsEvent
            {
                Action = "Property Details Viewed",
                Attributes = new Dictionary<string, string>
                {
                    { "Mode", PropertyMode.ToString() },
                    { "Type", data.Property.PropertyTypeDescription },
                    { "Address", data.Property.FullAddress() },
                    { "Listing Office Name", data.FullDetails.ListingDetails?.ListingAgencyName },
                    { "Listing Source", data.Property.OrgId },
                    { "Method", Analytics.Referrer ?? "Direct" }
                }
            }, true);
        }

        private void DisplayPropertyModeSwitch()
        {
            // Runs from the photo task's Success callback; the theme update is posted to the UI
            // thread.
            if (PropertyModeMismatch)
            {
                RunOnUi(UpdateTheme);
                PropertyModeHelper.NotifySwitch(PropertyMode);
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The integration feature dialog is requested only when the arguments carry this key
            // with that dialog value.
            if (Arguments != null && Arguments.ContainsKey("zendenix:feature_notification_request") && Arguments.GetEnum<DialogKey>("zendenix:feature_notification_request") == DialogKey.SentriLockIntegration)
            {
                Activity.FeatureDialogBuilder().ShowOnce(DialogKey.SentriLockIntegration);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            this.OnViewResume();
        }

        public override void OnLowMemory()
        {
            this.OnViewLowMemory();
            base.OnLowMemory();
        }

        public override void OnPause()
        {
            // List scroll state is saved only in list mode; Display restores it through
            // RestoreListState.
            if (listView != null)
            {
                SaveListState(listView);
            }

            // Without an adapter the saved type falls back to PhotoView.
            data.PhotoViewType = adapter?.PhotoViewType ?? PhotoViewType.PhotoView;

            // The view helper callbacks run before base on pause, low memory and destroy, and
            // after base on resume.
            this.OnViewPause();
            base.OnPause();
        }

        public override void OnDestroy()
        {
            // Pairs with DisplayPropertyModeSwitch: if the mode still mismatches, the switch back
            // is announced for this property.
            if (PropertyModeMismatch)
            {
                PropertyModeHelper.NotifySwitchBack(data.Property);
            }

            listView = null;
            headerView = null;
            footerView = null;
            // The adapter gets its own OnDestroy before it is dropped.
            if (adapter != null)
            {
                adapter.OnDestroy();
                adapter = null;
            }

            this.OnViewDestroy();
            base.OnDestroy();
        }

        public void UpdateActionBarView()
        {
            UpdateActionBarView(ApplicationContext.Activity.ActionBar);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            if (actionBar == null)
            {
                return;
            }

            if (!ShowFullScreenPhotos)
            {
                // The current custom view is reused when it already has a save button; otherwise
                // the primary action bar layout is set first.
                var saveButton = actionBar.CustomView?.FindViewById<ImageButton>(Resource.Id.saveButton);
                if (saveButton == null)
                {
                    actionBar.SetCustomView(Resource.Layout.ActionBarPrimary);
                    saveButton = actionBar.CustomView.FindViewById<ImageButton>(Resource.Id.saveButton);
                }

                SetActionBarTitle();

                // The save button is shown only for saved properties.
                saveButton.Visibility = data.Property.IsSaved ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                // Full-screen photos hide the action bar entirely.
                actionBar.Hide();
            }
        }

        private void SetActionBarTitle()
        {
            // For example, a saved property with the custom name Home shows Home over its full
            // address. Other properties show street over city, state and zip on a phone, and the
            // full address alone on a tablet.
            if (data.Property.IsSaved && !string.IsNullOrEmpty(data.Property.CustomName))
            {
                SetTitle(data.Property.CustomName, data.Property.FullAddress());
            }
            else if (!ScreenHelper.IsTablet)
            {
                SetTitle(data.Property.StreetAddress, data.Property.CityStateZip);
            }
            else
            {
                SetTitle(data.Property.FullAddress());
            }
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            if (actionBar == null || actionBar.CustomView == null)
            {
                return;
            }

            if (!ShowFullScreenPhotos)
            {
                var saveButton = actionBar.CustomView.FindViewById<ImageButton>(Resource.Id.saveButton);

                // The Tag marks a button that already has the handler, so repeated setup on a
                // reused custom view attaches Click only once.
                if (saveButton.Tag == null)
                {
                    saveButton.Tag = "set";

                    saveButton.Click += (sender, e) =>
                    {
                        var property = data.Property;

                        SavedHelper.AddProperty(property.PropertyId, property.PropertyMode, true, property.CustomName, result =>
                        {
                            // Both the captured property and the bundle's current property are
                            // updated; they differ if data.Property was replaced after the click.
                            // The action bar is then rebuilt on the UI thread.
                            property.IsSaved = data.Property.IsSaved = result.IsSaved;
                            property.CustomName = data.Property.CustomName = result.UserDisplayName;

                            ApplicationContext.Activity.RunOnUi(() => UpdateActionBarView());
                        }, null, null, null);
                    };
                }
            }
        }

        /// <summary>
        /// True only on a phone in landscape. This one flag selects the full-screen photo layout
        /// throughout the fragment.
        /// </summary>
        private bool ShowFullScreenPhotos => IsLandscape && !ScreenHelper.IsTablet;
        /// <summary>
        /// A reload is needed when there is no bundle, the property id is 0, or either half of the
        /// details is missing.
        /// </summary>
        protected override bool RefreshRequired => data == null || data.Property.PropertyId == 0 || !data.HeaderDetailsIsPopulated || !data.FullDetailsIsPopulated;
    }
}
