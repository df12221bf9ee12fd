/*
 * Shows one property's details in the tablet layout: address lines, basic facts, a photo pager, a
 * map, public remarks and a button that adds the property to or removes it from comps or a tour.
 * Display(PropertySearchResultView) swaps in a property and calls Refresh. BuildDataTasks supplies
 * the fetches, loading photo URLs when not all are loaded and header details every time, and
 * Display() renders through a reused BasicFactsBuilder. The photo view type is stored in the
 * bundle on pause and when the property changes, and lifecycle callbacks are forwarded through the
 * OnView* extension calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

using static ZENDENIX.Mobile.Droid.Resource.Styleable;

namespace ZENDENIX.Mobile.Droid.Fragments;

public class TabletPropertyDetailsFragmentBundle : FragmentBundle
{
    public PropertySearchResultView Property { get; set; }
    public PropertyHeaderDetailsViewModel HeaderDetails { get; set; }
    public PhotoViewType PhotoViewType { get; set; }
}

public class TabletPropertyDetailsFragment : DataFragmentBase<TabletPropertyDetailsFragmentBundle>
{
    /// <summary>
    /// The builder is created on the first render and updated afterwards, so later properties reuse
    /// the same views. SavePhotoState reads its PhotoViewType.
    /// </summary>
    BasicFactsBuilder builder;

    /// <summary>
    /// A load is needed until both the property and its header details are present.
    /// </summary>
    protected override bool RefreshRequired
    {
        get => data?.Property == null || data?.HeaderDetails == null;
    }

    /// <summary>
    /// The back arrow raises this event with a null property. OnPropertySelected reports whether a
    /// handler set Handled.
    /// </summary>
    public event EventHandler<PropertySelectedEventArgs> PropertySelected;

    public override void OnCreate(Bundle savedInstanceState)
    {
        // The bundle is created before base.OnCreate, so later code can dereference data without a
        // null check.
        if (data == null)
        {
            data = new TabletPropertyDetailsFragmentBundle();
        }

        base.OnCreate(savedInstanceState);

        SetHasOptionsMenu(false);

        layoutResourceId = Resource.Layout.TabletPropertyDetailsFragment;
    }

    public override void SubscribeToMessages()
    {
        base.SubscribeToMessages();

        Subscriptions.Add<FragmentRefreshMessage>((m) =>
        {
            // Only a saved-state change for the property on screen is applied. It updates the
            // saved flag and the custom name in place and re-renders on the UI thread; a null
            // CustomData clears the name to an empty string.
            if (m.Content == CommonEnums.RefreshType.SavedPropertyChanged
                && data.Property?.PropertyId == m.PropertyId)
            {
                data.Property.IsSaved = m.IsSaved;
                data.Property.CustomName = m.CustomData?.ToString() ?? "";

                RunOnUi(Display);
            }
        });
    }

    protected override void Initialize(Bundle savedInstanceState)
    {
        UpdateTheme();

        var map = layoutView.FindViewById<MapView>(Resource.Id.map);

        LifetimeListeners.Add(new MapViewLifetimeListener(map));

        this.OnViewInitialize(savedInstanceState);
        SetupEvents();
    }

    void SetupEvents()
    {
        var compsButton = layoutView.FindViewById<Button>(Resource.Id.btnComps);
        compsButton.Click += (sender, e) =>
        {
            // Toggles report selection locally, redraws the button, then publishes a
            // ReportPropertyChanged refresh carrying the property to the Details composite.
            data.Property.IsSelectedForReport = !data.Property.IsSelectedForReport;
            UpdateCompsButton();
            MessageHub.PublishAsync(new FragmentRefreshMessage(CompositeFragmentType.Details, CommonEnums.RefreshType.ReportPropertyChanged) { CustomData = data.Property });
        };

        var viewDetailsButton = layoutView.FindViewById<DrawableButton>(Resource.Id.viewDetailsBtn);
        viewDetailsButton.Click += (sender, e) =>
        {
            var context = NavigationContext.Default();
            context.Data.PutObject(EXTRA_DATA, new PropertyDetailsFragmentBundle { Property = data.Property });

            NavigationHelper.Redirect<PropertyDetailsFragment>(context);
        };

        var backButton = layoutView.FindViewById<ImageButton>(Resource.Id.tabletBackArrow);
        backButton.Click += (sender, e) =>
        {
            OnPropertySelected(this, new PropertySelectedEventArgs(null, ItemSelectedEventArgs<PropertySearchResultView>.ItemSelectedSourceContext.Row));
        };
    }

    protected override List<DataTask> BuildDataTasks()
    {
        var tasks = new List<DataTask>();

        if(data.Property != null)
        {
            // Photo URLs are fetched at most once per property: after a successful fetch
            // LoadedAllImageUrls stays true, so later refreshes skip this call.
            if (!data.Property.LoadedAllImageUrls)
            {
                // Calling the async method starts the request here, while the list is being built.
                // TaskFactory just returns the running task, so Success can read its Result.
                var imageUrlFetchTask = DataSdk.Properties.GetPropertyPhotosAsync(data.Property.PropertyId, data.Property.OrgId, data.Property.ListingId, cts.Token);
                tasks.Add(new DataTask
                {
                    TaskFactory = () => imageUrlFetchTask,
                    Success = () =>
                    {
                        data.Property.ImageUrls = imageUrlFetchTask.Result;
                        data.Property.LoadedAllImageUrls = true;
                    }
                });
            }

            var headerDetailsTask = DataSdk.Properties.GetPropertyHeaderDetailsAsync(data.Property.PropertyId, data.Property.OrgId, data.Property.ListingId, PropertyMode, cts.Token);
            tasks.Add(new DataTask
            {
                TaskFactory = () => headerDetailsTask,
                Success = () =>
                {
                    data.HeaderDetails = headerDetailsTask.Result;
                }
            });
        }

        return tasks;
    }

    protected override void Display()
    {
        if (data.Property != null)
        {
            data.Property.PhotoPosition = null;

            // With a custom name, line one shows the name and line two the full address. Without
            // one, line one shows the street address and line two the city, state and zip.
            layoutView.FindViewById<TextView>(Resource.Id.tabletSnapstLine1)
                .Text = string.IsNullOrEmpty(data.Property.CustomName) ? data.Property.StreetAddress : data.Property.CustomName;

            layoutView.FindViewById<TextView>(Resource.Id.tabletSnapstLine2)
                .Text = string.IsNullOrEmpty(data.Property.CustomName) ? data.Property.CityStateZip : data.Property.FullAddress();

            if (builder == null)
            {
                builder = new BasicFactsBuilder(data.Property, data.HeaderDetails, layoutView, "Search Results - Property Details", false);
            }
            else
            {
                builder.Update(data.Property, data.HeaderDetails);
            }

            builder.BuildForTabletSearchResultDetails();
            builder.BuildPhotoPager(PhotoPagerAdapter.DEFAULT_PHOTO_DISPLAY, false, data.PhotoViewType, true);
            builder.CheckMapViewAvailability(cts);

            var publicRemarksText = layoutView.FindViewById<TextView>(Resource.Id.tvPropertyDescription);
            var publicRemarksView = layoutView.FindViewById<CachedImageView>(Resource.Id.publicRemarksIcon);

            // The chained assignment gives the remarks icon, header and text one shared
            // visibility: they are shown only when header details exist and carry non-empty public
            // remarks.
            var summaryVisibility = publicRemarksView.Visibility = 
                layoutView.FindViewById<TextView>(Resource.Id.publicRemarksHeader).Visibility = 
                    !string.IsNullOrEmpty(data.HeaderDetails?.PublicRemarks) ? ViewStates.Visible : ViewStates.Gone;

            publicRemarksText.Visibility = summaryVisibility;

            layoutView.FindViewById<TextView>(Resource.Id.tvPropertyDescription).Text = data.HeaderDetails?.PublicRemarks;

            UpdateCompsButton();

            layoutView.Visibility = ViewStates.Visible;
        }
    }

    public void Display(PropertySearchResultView property)
    {
        // changed is true only when a property was already shown and the new one has a different
        // PropertyId. The first property, or the same id again, keeps the current photo view type;
        // a different id resets it to PhotoView before Refresh.
        var changed = data.Property != null && data.Property.PropertyId != property.PropertyId;

        data.Property = property;

        if(changed)
        {
            SavePhotoState();
            data.PhotoViewType = PhotoViewType.PhotoView;
        }

        Refresh();
    }

    public void UpdateCompsButton()
    {
        var btn = layoutView.FindViewById<Button>(Resource.Id.btnComps);

        // Text and colours follow the selection state and the analysis type. An unselected comp
        // analysis reads "Add to Comps" in blue, and a selected tour reads "Remove from Tour" in
        // red.
        btn.Text = !data.Property.IsSelectedForReport ? $"Add to {(data.Property.IsCompAnalysis ? "Comps" : "Tour")}" : $"Remove {(data.Property.IsCompAnalysis ? "Comp" : "from Tour")}";
        btn.SetBackgroundResource(!data.Property.IsSelectedForReport ? Resource.Drawable.blue_button_selector : Resource.Drawable.red_pill_button_selector);
        btn.SetTextColorSelector(!data.Property.IsSelectedForReport ? Resource.Color.zendenix_blue : Resource.Color.zendenix_red);

        // The button is shown only for comp analyses or buyer tours.
        btn.Visibility = data.Property.IsCompAnalysis || data.Property.IsBuyerTour ? ViewStates.Visible : ViewStates.Gone;
    }

    /// <summary>
    /// Returns true only when at least one handler is attached and one of them set args.Handled.
    /// </summary>
    protected bool OnPropertySelected(object sender, PropertySelectedEventArgs args)
    {
        if (PropertySelected != null)
        {
            PropertySelected(sender, args);

            if (args.Handled)
            {
                return true;
            }
        }

        return false;
    }

    protected override void UpdateTheme()
    {
        base.UpdateTheme();

        layoutView.FindViewById<ViewGroup>(Resource.Id.tabletBackArrowButton).SetBackgroundColor(Theme.ActionBarBackgroundColorId);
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
        // The photo state is captured before the views pause, so the bundle keeps it.
        SavePhotoState();

        this.OnViewPause();

        base.OnPause();
    }

    public override void OnDestroy()
    {
        this.OnViewDestroy();

        base.OnDestroy();
    }

    void SavePhotoState()
    {
        if(data != null)
        {
            // Without a builder, PhotoView is stored.
            data.PhotoViewType = builder != null ? builder.PhotoViewType : PhotoViewType.PhotoView;
        }
    }

    /// <summary>
    /// The empty override leaves this fragment without a tag.
    /// </summary>
    protected override void SetFragmentTag() {}
}
