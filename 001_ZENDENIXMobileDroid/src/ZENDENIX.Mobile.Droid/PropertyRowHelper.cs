/*
 * Binds property search results into Android list rows and wires the row's actions. PopulateRow
 * caches a PropertyRowViewHolder on the view through the ViewHolderTag tag. It wires click
 * handlers only when that holder is first created, and it rewrites the PropertyTag tag with the
 * current property on every bind. Those handlers read PropertyTag when clicked, so a recycled view
 * acts on the property it now shows. UpdateRowContent and UpdateConfirmRowContent copy model
 * fields into the holder's views, and both share DisplayPrices. Dispose releases the photo, the
 * pager adapter and the holder of a view that was bound.
 */
using Android.Views;
using Java.Lang;
using System;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Static helpers that keep per-row state in view tags rather than in fields, so one helper
    /// serves every row of every list.
    /// </summary>
    public static class PropertyRowHelper
    {
        /// <summary>
        /// Returns null and does nothing when the view or the property is missing. Otherwise it
        /// reuses or creates the holder, records the property, then refreshes the content.
        /// </summary>
        public static PropertyRowViewHolder PopulateRow(PropertyRowArgs args)
        {
            if (args.View == null || args.Property == null)
                return null;

            // A missing holder means this view has not been bound yet, so this branch runs once
            // per view no matter how often the view is recycled.
            var viewHolder = args.View.GetTag(Resource.Id.ViewHolderTag).UnWrap<PropertyRowViewHolder>();
            if (viewHolder == null)
            {
                // First time showing the view, populate the view holder and cache it
                viewHolder = new PropertyRowViewHolder(args.View);
                // SetTag takes a Java object, so the managed holder is wrapped before it is
                // stored. Events are wired here and nowhere else, so repeated binds never stack
                // duplicate handlers on the same view.
                args.View.SetTag(Resource.Id.ViewHolderTag, JavaObjectWrapper<PropertyRowViewHolder>.Create(viewHolder));

                // Setup events once
                PropertyRowHelper.SetupEvents(viewHolder, args);
            }

            // Keep selected property in case recycled and updated later
            args.View.SetTag(Resource.Id.PropertyTag, JavaObjectWrapper<PropertySearchResultView>.Create(args.Property));

            // Update property data into view
            PropertyRowHelper.UpdateRowContent(viewHolder, args);
            // The handlers wired on first bind captured that bind's args. They take the property
            // from the freshly set PropertyTag, but Source, the callbacks and the other args
            // members stay those of the first bind.
            return viewHolder;
        }

        /// <summary>
        /// Rewrites every view in the full row from args.Property, including visibilities and
        /// transforms. This way a recycled row shows nothing left over from the property it showed
        /// before.
        /// </summary>
        public static void UpdateRowContent(PropertyRowViewHolder viewHolder, PropertyRowArgs args)
        {
            var property = args.Property;

            // Special mode for Happening Now and Just Listed
            var showPriceTag = property.FeaturedTagType == FeaturedTagType.JustUpdated ||
                property.FeaturedTagType == FeaturedTagType.New ||
                property.FeaturedTagType == FeaturedTagType.PricedReduced;

            // More than one image URL uses the swipeable pager. With zero or one URL the pager is
            // hidden and only ThumbnailPhotoUrl is loaded; for example, 3 URLs show the pager and
            // 1 URL shows a single thumbnail.
            if (property.ImageUrls.Count > 1)
            {
                // Use photo pager
                viewHolder.Photo.SetImageResource(Resource.Drawable.icon_default_photo);
                // Photo is set to the default drawable because the pager is shown in its place.
                viewHolder.PhotoPager.Visibility = ViewStates.Visible;

                // The adapter is created once per pager and updated on later binds. A newly
                // created adapter keeps this bind's PropertySelected callback.
                var adapter = viewHolder.PhotoPager.Adapter as PropertyListRowPhotoAdapter;
                if (adapter == null)
                    viewHolder.PhotoPager.Adapter = adapter = new PropertyListRowPhotoAdapter(viewHolder.PhotoPager, property, args.PropertySelected);
                else
                    adapter.Update(property);

                // Called for both new and reused adapters, so a reused pager is reset as well.
                adapter.SetDefaultItemPosition();
            }
            else
            {
                // Just use one main photo
                viewHolder.PhotoPager.Visibility = ViewStates.Gone;

                if (!string.IsNullOrEmpty(property.ThumbnailPhotoUrl))
                {
                    // The thumbnail size dimension is passed to GetMeasuredWidth, and the width
                    // that call returns fills the URL template.
                    var newWidth = Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.list_item_thumbnail_size));
                    var deviceWidth = viewHolder.Photo.GetMeasuredWidth(newWidth);
                    // The URL is a template: for a width of 240, "{width}" becomes "240" and
                    // "{height}" always becomes "0".
                    var photoUrl = property.ThumbnailPhotoUrl.Replace("{width}", deviceWidth.ToString()).Replace("{height}", "0");
                    // CleanUp runs before SetUrl because this view may still hold the photo of a
                    // previously bound property.
                    viewHolder.Photo.CleanUp();
                    viewHolder.Photo.SetUrl(photoUrl);
                }
                else
                    viewHolder.Photo.SetImageResource(Resource.Drawable.icon_default_photo);
            }

            // The status tag width is a multiple of one base dimension. JustUpdated, New and
            // PricedReduced use three times the base, so a 20px base gives 60px; every other tag
            // type gives 20px.
            var conversionFactor = ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.property_tag_base);
            viewHolder.Status.LayoutParameters.Width = Convert.ToInt32(conversionFactor * (showPriceTag ? 3d : 1d));
            viewHolder.Status.SetImageResource(property.PropertyStatusIcon.ToMapIconResource());
            viewHolder.StatusAndType.Text = property.StatusAsString;
            // Concatenating with an empty string turns a null ListingPhotoCount into "0".
            viewHolder.PhotoCount.Text = "" + property.ListingPhotoCount.GetValueOrDefault();

            // Pricing
            DisplayPrices(viewHolder, property);

            // More
            var stats = property.GetStats();
            // Stats are hidden when GetStats returns an empty string.
            viewHolder.Stats.TextFormatted = stats.ToHtml();
            viewHolder.Stats.Visibility = stats.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
            // A custom name takes precedence over the full address.
            viewHolder.Address.Text = !string.IsNullOrEmpty(property.CustomName) ? property.CustomName : property.FullAddress();
            viewHolder.APN.Text = $"APN#: {property.Apn}";
            // The APN text is always set but shown only when args.ShowApn is true and the property
            // has a non-empty Apn.
            viewHolder.APN.Visibility = args.ShowApn && !string.IsNullOrEmpty(property.Apn) ? ViewStates.Visible : ViewStates.Gone;
            // ShowingMoreContainer chooses which face of the card is visible. It lives on the
            // property, so a rebind restores the face the user last flipped to.
            viewHolder.DetailsContainer.Visibility = !property.ShowingMoreContainer ? ViewStates.Visible : ViewStates.Gone;
            // Rotation and scale are reset on both faces so the chosen face shows flat, whatever
            // transform a flip left on the reused view.
            viewHolder.DetailsContainer.RotationY = 0;
            viewHolder.DetailsContainer.ScaleX = viewHolder.DetailsContainer.ScaleY = 1;
            viewHolder.MoreContainer.Visibility = property.ShowingMoreContainer ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.MoreContainer.RotationY = 0;
            viewHolder.MoreContainer.ScaleX = viewHolder.MoreContainer.ScaleY = 1;
            // MoreAddress mirrors Address, so it also shows the custom name when one exists.
            viewHolder.MoreAddress.Text = viewHolder.Address.Text;
            viewHolder.SaveStatus.Visibility = property.IsSaved ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.Save.Text = !args.Property.IsSaved ? "Save Property" : "Remove Saved Property";
            // When the property is not saved, Invisible keeps the custom-name control's space in
            // the layout.
            viewHolder.SaveName.Visibility = args.Property.IsSaved ? ViewStates.Visible : ViewStates.Invisible;
            viewHolder.SaveName.Text = string.IsNullOrEmpty(args.Property.CustomName) ? "Add Custom Name" : "Edit Custom Name";

            // Only layouts that contain a comps button get comp or tour state.
            if (viewHolder.CompsButton != null)
            {
                UpdateCompsButton(viewHolder, args, property);
            }
        }

        /// <summary>
        /// Fills the compact row layout. It has no pager and no "more" face, and it splits stats
        /// and address over two lines each. The photo is reset to the default before any URL load.
        /// </summary>
        public static void UpdateConfirmRowContent(PropertyRowViewHolder viewHolder, PropertyRowArgs args)
        {
            var property = args.Property;

            viewHolder.Photo.SetImageResource(Resource.Drawable.icon_default_photo);
            if (!string.IsNullOrEmpty(property.ThumbnailPhotoUrl))
            {
                // Uses the list item height as the width value in the URL template. This is a
                // different dimension from the one the full row uses.
                var newWidth = Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.list_item_height));
                var photoUrl = property.ThumbnailPhotoUrl.Replace("{width}", newWidth.ToString()).Replace("{height}", "0");
                viewHolder.Photo.SetUrl(photoUrl);
            }
            else
                viewHolder.Photo.SetImageResource(Resource.Drawable.icon_default_photo);

            viewHolder.Status.SetImageResource(property.PropertyStatusIcon.ToMapIconResource());
            viewHolder.StatusAndType.Text = property.StatusAsString;

            // Pricing
            DisplayPrices(viewHolder, property);

            // GetStats(1) and GetStats(2) feed the two stats lines, and each line is hidden when
            // its text is empty.
            var stats = property.GetStats(1);
            viewHolder.Stats1.TextFormatted = stats.ToHtml();
            viewHolder.Stats1.Visibility = stats.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
            stats = property.GetStats(2);
            viewHolder.Stats2.TextFormatted = stats.ToHtml();
            viewHolder.Stats2.Visibility = stats.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
            // With a custom name the lines read name / street. Without one they read street /
            // city-state-zip.
            viewHolder.Address1.Text = !string.IsNullOrEmpty(property.CustomName) ? property.CustomName : property.StreetAddress;
            viewHolder.Address2.Text = !string.IsNullOrEmpty(property.CustomName) ? property.StreetAddress : property.CityStateZip;
        }

        /// <summary>
        /// Shows primary only, secondary only, both, or neither. Container visibility is set
        /// outside the if blocks, so a row reused from a priced property hides prices the new
        /// property lacks.
        /// </summary>
        private static void DisplayPrices(PropertyRowViewHolder viewHolder, PropertySearchResultView property)
        {
            // Supports primary price only, secondary price only, or both
            var showPrimaryPrice = !string.IsNullOrEmpty(property.PrimaryPrice);
            var showSecondaryPrice = !string.IsNullOrEmpty(property.SecondaryPrice);

            // For example, PrimaryPrice "500000" with an empty SecondaryPrice shows the primary
            // container and hides the secondary one.
            if (showPrimaryPrice)
                {
                // Primary
                if (viewHolder.PrimaryPrice.PriceChange != null)
                {
                    // The arrow is red for an increase and green for a decrease. It is hidden when
                    // the direction is unknown (null).
                    if (property.IsListPriceChangeIncrease.HasValue)
                        viewHolder.PrimaryPrice.PriceChange.SetImageResource(property.IsListPriceChangeIncrease.Value ? Resource.Drawable.icon_red_price_arrow : Resource.Drawable.icon_green_price_arrow);

                    // Only layouts whose price container has a PriceChange view show the arrow.
                    viewHolder.PrimaryPrice.PriceChange.Visibility = property.IsListPriceChangeIncrease.HasValue ? ViewStates.Visible : ViewStates.Gone;
                }

                viewHolder.PrimaryPrice.Price.Text = property.PrimaryPrice.FormatPrice();
                    viewHolder.PrimaryPrice.PriceSuffix.Text = property.PrimaryPriceSuffix.FormatPriceSuffix();
                }

            viewHolder.PrimaryPrice.Container.Visibility = showPrimaryPrice ? ViewStates.Visible : ViewStates.Gone;
            // Suffix visibility depends only on the suffix text, separate from whether the price
            // itself is shown.
            viewHolder.PrimaryPrice.PriceSuffix.Visibility = !string.IsNullOrEmpty(property.PrimaryPriceSuffix) ? ViewStates.Visible : ViewStates.Gone;

            if (showSecondaryPrice)
            {
                // Secondary
                    viewHolder.SecondaryPrice.Price.Text = property.SecondaryPrice.FormatPrice();
                    viewHolder.SecondaryPrice.PriceSuffix.Text = property.SecondaryPriceSuffix.FormatPriceSuffix();
                }

            viewHolder.SecondaryPrice.Container.Visibility = showSecondaryPrice ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.SecondaryPrice.PriceSuffix.Visibility = !string.IsNullOrEmpty(property.SecondaryPriceSuffix) ? ViewStates.Visible : ViewStates.Gone;
            }

        /// <summary>
        /// Runs once per holder. Every handler fetches the property from PropertyTag at click time
        /// instead of using args.Property, because args.Property is stale after recycling.
        /// </summary>
        public static void SetupEvents(PropertyRowViewHolder viewHolder, PropertyRowArgs args)
            {
            // MoreOpen gates all the "more" face handlers together. Layouts without it get none of
            // them, but they can still get the comps handlers below.
            if (viewHolder.MoreOpen != null)
            {
                // Tapping the photo selects the property only when the caller supplied a
                // PropertySelected callback.
                if (args.PropertySelected != null)
                    viewHolder.Photo.Click += (sender, e) =>
                    {
                        var property = args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>();
                        args.PropertySelected(property);
                    };

                viewHolder.MoreOpen.Click += (sender, e) =>
                {
                    // The flag is stored on the model before the flip, so UpdateRowContent shows
                    // the same face after a rebind.
                    args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>().ShowingMoreContainer = true;
                    AnimationHelper.CardFlip(viewHolder.DetailsContainer, viewHolder.MoreContainer, true);
                };

                viewHolder.MoreClose.Click += (sender, e) =>
                {
                    args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>().ShowingMoreContainer = false;
                    AnimationHelper.CardFlip(viewHolder.DetailsContainer, viewHolder.MoreContainer, false);
                };

                viewHolder.SaveName.Click += (sender, e) =>
                {
                    var property = args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>();
                    // The callback copies the returned display name onto the model first. The two
                    // labels are then refreshed through RunOnUi.
                    SavedHelper.AddProperty(property.PropertyId, property.PropertyMode, true, property.CustomName,
                        result =>
                        {
                            property.CustomName = result.UserDisplayName;

                            ApplicationContext.Activity.RunOnUi(() =>
                            {
                                viewHolder.SaveName.Text = string.IsNullOrEmpty(result.UserDisplayName) ? "Add Custom Name" : "Edit Custom Name";
                                viewHolder.Address.Text = !string.IsNullOrEmpty(property.CustomName) ? property.CustomName : property.FullAddress();
                            });
                        }
                    );
                };

                // The report, note and call actions get the Source captured on first bind.
                viewHolder.CreateReport.Click += (sender, e) => { PropertyActionHelper.CreateReport(args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>(), args.Source); };

                viewHolder.Save.Click += (sender, e) =>
                {
                    var property = args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>();
                    var source = args.Source;
                    // The callback syncs IsSaved and CustomName from the result. It refreshes the
                    // save controls through RunOnUi and then notifies PropertySaved outside
                    // RunOnUi.
                    SavedHelper.ToggleProperty(property, result =>
                    {
                        property.IsSaved = result.IsSaved;
                        property.CustomName = result.UserDisplayName;

                        ApplicationContext.Activity.RunOnUi(() =>
                        {
                            viewHolder.Save.Text = !result.IsSaved ? "Save Property" : "Remove Saved Property";
                            // After a toggle, an unsaved property's SaveName is set to Gone, while
                            // UpdateRowContent uses Invisible.
                            viewHolder.SaveStatus.Visibility = viewHolder.SaveName.Visibility = result.IsSaved ? ViewStates.Visible : ViewStates.Gone;
                        });

                        if (args.PropertySaved != null) args.PropertySaved(property);
                    }, default(System.Threading.CancellationTokenSource), default(Action), source);

                    // The analytics event is logged on every tap, before the save result arrives.
                    ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Row More Saved"));

                };

                viewHolder.AddNote.Click += (sender, e) => { PropertyActionHelper.AddNote(args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>(), args.Source); };
                viewHolder.CallAgent.Click += (sender, e) => { PropertyActionHelper.CallListingAgent(args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>(), args.Source); };
            }

            if (viewHolder.CompsButton != null)
            {
                // Toggles whether the property is selected for the report, refreshes the button
                // and publishes a change message for listening fragments.
                viewHolder.CompsButton.Click += (sender, e) =>
                {
                    var property = args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>();

                    // Allow remove, but reject add if already processed maximum
                    if (!property.IsSelectedForReport && args.AddCompIsValid != null && !args.AddCompIsValid())
                    {
                        TaskActionsDroid.ToastError("You can add a maximum of one hundred properties to Comp Analysis");
                        return;
                    }

                    // Toggle selected and update button text
                    property.IsSelectedForReport = !property.IsSelectedForReport;
                    // The button is refreshed right after the toggle so its label and colour match
                    // the new selection.
                    UpdateCompsButton(viewHolder, args, property);

                    // Send add/remove notification
                    ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new FragmentRefreshMessage(
                        args.AddCompsSource.GetValueOrDefault(), CommonEnums.RefreshType.ReportPropertyChanged) {CustomData = property});
                };
            }

            if (viewHolder.RemoveCompButton != null)
            {
                // Clears the selection and publishes the same change message as the comps button.
                // It does not touch the comps button's text.
                viewHolder.RemoveCompButton.Click += (sender, e) =>
                {
                    var property = args.View.GetTag(Resource.Id.PropertyTag).UnWrap<PropertySearchResultView>();
                    property.IsSelectedForReport = false;

                    ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new FragmentRefreshMessage(
                        args.AddCompsSource.GetValueOrDefault(), CommonEnums.RefreshType.ReportPropertyChanged) {CustomData = property});
                };
            }
        }

        /// <summary>
        /// Label and colour follow selection. For a comp analysis property the label reads "Add to
        /// Comps" and then "Remove Comp"; otherwise it reads "Add to Tour" and then "Remove from
        /// Tour". Add uses the blue background and remove the red one.
        /// </summary>
        private static void UpdateCompsButton(PropertyRowViewHolder viewHolder, PropertyRowArgs args, PropertySearchResultView property)
        {
            viewHolder.CompsButton.Text = !property.IsSelectedForReport ? $"Add to {(property.IsCompAnalysis ? "Comps" : "Tour")}" :
                $"Remove {(property.IsCompAnalysis ? "Comp" : "from Tour")}";
            viewHolder.CompsButton.SetBackgroundResource(!property.IsSelectedForReport ? Resource.Drawable.button_blue_rounded_selector : Resource.Drawable.button_red_rounded_selector);
            // Shown only for comp analysis or buyer tour properties, and then only if
            // ShowCompsButton is set or the device is not a tablet.
            viewHolder.CompsContainer.Visibility = (property.IsCompAnalysis || property.IsBuyerTour) && (args.ShowCompsButton || !ScreenHelper.IsTablet)
                ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Does nothing for a view that was never bound, since it has no cached holder.
        /// </summary>
        public static void Dispose(View view)
        {
            var viewHolder = view.GetTag(Resource.Id.ViewHolderTag).UnWrap<PropertyRowViewHolder>();
            if (viewHolder != null)
            {
                viewHolder.Photo.CleanUp();

                var adapter = viewHolder.PhotoPager.Adapter as PropertyListRowPhotoAdapter;
                if (adapter != null)
                {
                    // The pager adapter is destroyed and disposed before the holder itself is
                    // disposed.
                    adapter.Destroy(true);
                    adapter.Dispose();
                    adapter = null;
                }
                viewHolder.Dispose();
            }
        }
    }

    /// <summary>
    /// Looks up every subview once per view. Several layouts share this holder, and FindViewById
    /// returns null for ids a layout lacks, so callers null-check optional views such as MoreOpen,
    /// CompsButton and RemoveCompButton.
    /// </summary>
    public class PropertyRowViewHolder : RecyclerView.ViewHolder
    {
        public PropertyRowViewHolder(View view) : base(view)
        {
            Border = view.FindViewById<View>(Resource.Id.Border);
            DetailsContainer = view.FindViewById<ViewGroup>(Resource.Id.DetailsContainer);
            Highlight = view.FindViewById<ViewGroup>(Resource.Id.Highlight);
            Photo = view.FindViewById<CachedImageView>(Resource.Id.Photo);
            PhotoPager = view.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.PhotoPager);
            Status = view.FindViewById<CachedImageView>(Resource.Id.Status);
            StatusAndType = view.FindViewById<TextView>(Resource.Id.StatusAndType);
            PhotoCount = view.FindViewById<TextView>(Resource.Id.PhotoCount);
            PrimaryPrice = CreatePriceViewHolder(view, Resource.Id.PrimaryPrice);
            SecondaryPrice = CreatePriceViewHolder(view, Resource.Id.SecondaryPrice);
            Stats = view.FindViewById<TextView>(Resource.Id.Stats);
            Stats1 = view.FindViewById<TextView>(Resource.Id.Stats1);
            Stats2 = view.FindViewById<TextView>(Resource.Id.Stats2);
            Address = view.FindViewById<TextView>(Resource.Id.Address);
            Address1 = view.FindViewById<TextView>(Resource.Id.Address1);
            Address2 = view.FindViewById<TextView>(Resource.Id.Address2);
            APN = view.FindViewById<TextView>(Resource.Id.APN);
            MoreContainer = view.FindViewById<ViewGroup>(Resource.Id.MoreContainer);
            MoreOpen = view.FindViewById<CachedImageView>(Resource.Id.MoreOpen);
            MoreClose = view.FindViewById<CachedImageView>(Resource.Id.MoreClose);
            MoreAddress = view.FindViewById<TextView>(Resource.Id.MoreAddress);
            SaveStatus = view.FindViewById<CachedImageView>(Resource.Id.SaveStatus);
            SaveName = view.FindViewById<TextView>(Resource.Id.SaveName);
            CreateReport = view.FindViewById<TextView>(Resource.Id.CreateReport);
            Save = view.FindViewById<TextView>(Resource.Id.Save);
            AddNote = view.FindViewById<TextView>(Resource.Id.AddNote);
            CallAgent = view.FindViewById<TextView>(Resource.Id.CallAgent);
            CompsContainer = view.FindViewById<ViewGroup>(Resource.Id.CompsContainer);
            CompsButton = view.FindViewById<Button>(Resource.Id.CompsButton);
            RemoveCompButton = view.FindViewById<CachedImageView>(Resource.Id.RemoveCompButton);
        }

        public View Border { get; set; }
        public ViewGroup DetailsContainer { get; set; }
        public ViewGroup Highlight { get; set; }
        public CachedImageView Photo { get; set; }
        public AndroidX.ViewPager.Widget.ViewPager PhotoPager { get; set; }
        public CachedImageView Status { get; set; }
        public TextView StatusAndType { get; set; }
        public TextView PhotoCount { get; set; }
        public PropertyRowPriceViewHolder PrimaryPrice { get; set; }
        public PropertyRowPriceViewHolder SecondaryPrice { get; set; }
        public TextView Stats { get; set; }
        public TextView Stats1 { get; set; }
        public TextView Stats2 { get; set; }
        public TextView Address { get; set; }
        public TextView Address1 { get; set; }
        public TextView Address2 { get; set; }
        public TextView APN { get; set; }
        public ViewGroup MoreContainer { get; set; }
        public CachedImageView MoreOpen { get; set; }
        public CachedImageView MoreClose { get; set; }
        public TextView MoreAddress { get; set; }
        public CachedImageView SaveStatus { get; set; }
        public TextView SaveName { get; set; }
        public TextView CreateReport { get; set; }
        public TextView Save { get; set; }
        public TextView AddNote { get; set; }
        public TextView CallAgent { get; set; }
        public ViewGroup CompsContainer { get; set; }
        public Button CompsButton { get; set; }
        public CachedImageView RemoveCompButton { get; set; }

        /// <summary>
        /// Always returns a holder, even when the container id is absent. In that case Container
        /// and its child views all stay null.
        /// </summary>
        private static PropertyRowPriceViewHolder CreatePriceViewHolder(View view, int containerId)
        {
            var viewHolder = new PropertyRowPriceViewHolder { Container = view.FindViewById<View>(containerId) };
            if (viewHolder.Container != null)
            {
                viewHolder.PriceChange = viewHolder.Container.FindViewById<CachedImageView>(Resource.Id.PriceChange);
                viewHolder.Price = viewHolder.Container.FindViewById<TextView>(Resource.Id.Price);
                viewHolder.PriceSuffix = viewHolder.Container.FindViewById<TextView>(Resource.Id.PriceSuffix);
            }

            return viewHolder;
        }

        /// <summary>
        /// Groups the views of one price block so the primary and secondary prices can share code.
        /// </summary>
        public class PropertyRowPriceViewHolder
        {
            public View Container { get; set; }
            public CachedImageView PriceChange { get; set; }
            public TextView Price { get; set; }
            public TextView PriceSuffix { get; set; }
        }
    }

    /// <summary>
    /// Inputs for one bind. SetupEvents keeps the first instance, so only View, Property and the
    /// content flags take effect on later binds.
    /// </summary>
    public class PropertyRowArgs
    {
        public View View { get; set; }
        public PropertySearchResultView Property { get; set; }
        public bool ShowApn { get; set; }
        /// <summary>
        /// Optional. When it is null, the photo tap is not wired and a new pager adapter is given a
        /// null callback.
        /// </summary>
        public Action<PropertySearchResultView> PropertySelected { get; set; }
        public Action<PropertySearchResultView> PropertySaved { get; set; }
        public string Source { get; set; }
        public bool ShowCompsButton { get; set; }
        /// <summary>
        /// When null, published messages carry the enum's default value.
        /// </summary>
        public CompositeFragmentType? AddCompsSource { get; set; }
        /// <summary>
        /// Consulted only when adding a property to the selection, never when removing one.
        /// </summary>
        public Func<bool> AddCompIsValid { get; set; }
    }
}
