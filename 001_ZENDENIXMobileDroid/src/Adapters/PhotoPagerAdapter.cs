using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content.PM;
using Android.Content.Res;
using Orientation = Android.Content.Res.Orientation;
using Android.Views;
using Android.Widget;

using AndroidX.ViewPager.Widget;

using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using static ZENDENIX.Mobile.Shared.PropertyDetailsEnums;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Represents a custom adapter photo pager with two states, detail and mosaic.
    /// </summary>
    public class PhotoPagerAdapter : BasePropertyPhotoAdapter
    {
        private List<List<string>> groupedPhotoUrls;

        private bool isMiniDetails;

        // Handles the conter.
        private TextView counter;

        // Current display style.
        public static PhotoPagerDisplay DEFAULT_PHOTO_DISPLAY = PhotoPagerDisplay.FourWay;

        private CachedImageView toggleOnePhotoButton;
        private CachedImageView toggleFourPhotosButton;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="layoutView">Layout view.</param>
        /// <param name="pager">The pager.</param>
        /// <param name="property">Property.</param>
        /// <param name="defaultDisplay">Default display.</param>
        /// <param name="isMiniDetails">State.</param>
        public PhotoPagerAdapter(View layoutView, ViewPager pager, PropertySearchResultView property, PhotoPagerDisplay defaultDisplay, bool isMiniDetails)
            : base(pager, property)
        {
            counter = layoutView.FindViewById<TextView>(Resource.Id.photo_pager_counter);

            toggleOnePhotoButton = layoutView.FindViewById<CachedImageView>(Resource.Id.photo_pager_fullscreen_button);
            toggleFourPhotosButton = layoutView.FindViewById<CachedImageView>(Resource.Id.photo_pager_multiscreen_button);

            this.isMiniDetails = isMiniDetails;

            UpdatePhotoUrls();

            // If we have 2 photos or less, we show the single display.
            property.PhotoPagerDisplay = photoUrls.Count <= 2 ? PhotoPagerDisplay.Single : defaultDisplay;

            UpdateDisplayButtons();
            UpdatePosition(property.PhotoPosition ?? 0);
            UpdatePagerVisibility(photoUrls.Any());
        }


        protected override void SetupEvents()
        {
            base.SetupEvents();

            // Update the counter when page is selected.
            pager.PageSelected += (object sender, AndroidX.ViewPager.Widget.ViewPager.PageSelectedEventArgs e) => {
                UpdatePagerText();
            };
        }


        protected override void UpdatePhotoUrls()
        {
            base.UpdatePhotoUrls();

            var measuredWidth = GetMeasuredWidth() / 2;

            // Since we don't have photo URLs for mulitple collections, we need to create an 
            // aggregated list to support multi-collections.
            var groupedUrls = new List<List<string>>();

            // A count so we match four photos.
            var count = 0;

            // For purpose of readability, when we create a group we use a generic object and then add it to group.
            var groupUrls = new List<string>();

            foreach(var photoUrl in property.ImageUrls) {
                // When the count reach 4, we create a new collection.
                if(count % 4 == 0) {
                    groupedUrls.Add(groupUrls = new List<string>());
                }

                groupUrls.Add(photoUrl.Replace("{width}", measuredWidth.ToString()).Replace("{height}", "0"));

                count++;
            }

            // If we support infinite scrolling, we need to add the last and first items.
            if(SupportInfiniteScrolling) {
                var first = groupedUrls.First();
                var last = groupedUrls.Last();

                groupedUrls.Insert(0, last);
                groupedUrls.Add(first);
            }

            groupedPhotoUrls = groupedUrls;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var view = (property.PhotoPagerDisplay ?? 0) == PhotoPagerDisplay.Single ? CreateSingleView(position) : CreateMultiView(position);

            container.AddView(view);

            return view;
        }

        private View CreateSingleView(int position)
        {
            var orientation = ApplicationContext.Activity.Resources.Configuration.Orientation;
            var isHorizontal = orientation == Orientation.Landscape;
            var photoView = ScreenHelper.IsTablet || isHorizontal ? new TouchImageView(pager.Context) : new CachedImageView(pager.Context);

            photoView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            photoView.SetScaleType(ImageView.ScaleType.CenterCrop);

            photoView.SetImageResource(Resource.Drawable.NoPhotoAvailable);

            // Load the photo async using the Glide API http://bumptech.github.io/glide/.
            var photoUrl = photoUrls[position];
            photoView.SetUrl(photoUrl, Resource.Drawable.NoPhotoAvailable);

            // Set a tag to know if the photo has been loaded.
            photoView.SetTag(Resource.Id.photo_pager_index, photoUrl);

            return photoView;
        }

        private View CreateMultiView(int position)
        {
            var inflater = ApplicationContext.Activity.LayoutInflater;
            var container = inflater.Inflate(Resource.Layout.photo_mosaic_fragment, null);

            var photoView1 = container.FindViewById<CachedImageView>(Resource.Id.photo_mosaic_fragment_photo_1);
            var photoView2 = container.FindViewById<CachedImageView>(Resource.Id.photo_mosaic_fragment_photo_2);
            var photoView3 = container.FindViewById<CachedImageView>(Resource.Id.photo_mosaic_fragment_photo_3);
            var photoView4 = container.FindViewById<CachedImageView>(Resource.Id.photo_mosaic_fragment_photo_4);

            // Get the URLs.
            var urls = groupedPhotoUrls[position];

            var photoUrl1 = urls[0];
            var photoUrl2 = urls.Count >= 2 ? urls[1] : string.Empty;
            var photoUrl3 = urls.Count >= 3 ? urls[2] : string.Empty;
            var photoUrl4 = urls.Count >= 4 ? urls[3] : string.Empty;


            // Load the photo async using the Glide API http://bumptech.github.io/glide/.
            photoView1.SetUrl(photoUrl1, Resource.Drawable.NoPhotoAvailable);

            // Set a tag to know the index so we can toggle the view type by tapping.
            // Since we are creating a group, we need to calculate the current index.
            var itemPosition = ((position - 1) * 4) + 1;
            photoView1.SetTag(Resource.Id.photo_pager_index, itemPosition);
            photoView1.Click += ToggleViewStyle;

            // Only set the imageview if we have url.
            if(!string.IsNullOrEmpty(photoUrl2)) {
                photoView2.SetUrl(photoUrl2, Resource.Drawable.NoPhotoAvailable);
                photoView2.SetTag(Resource.Id.photo_pager_index, itemPosition + 1);
                photoView2.Click += ToggleViewStyle;
            } else {
                photoView2.Visibility = ViewStates.Invisible;
            }

            // Only set the imageview if we have url.
            if(!string.IsNullOrEmpty(photoUrl3)) {
                photoView3.SetUrl(photoUrl3, Resource.Drawable.NoPhotoAvailable);
                photoView3.SetTag(Resource.Id.photo_pager_index, itemPosition + 2);
                photoView3.Click += ToggleViewStyle;
            } else {
                photoView3.Visibility = ViewStates.Invisible;
            }

            // Only set the imageview if we have url.
            if(!string.IsNullOrEmpty(photoUrl4)) {
                photoView4.SetUrl(photoUrl4, Resource.Drawable.NoPhotoAvailable);
                photoView4.SetTag(Resource.Id.photo_pager_index, itemPosition + 3);
                photoView4.Click += ToggleViewStyle;
            } else {
                photoView4.Visibility = ViewStates.Invisible;
            }

            // Set a tag to know if the photo has been loaded. This helps multiple layouts management and
            // avoids load the same photo again.
            container.SetTag(Resource.Id.photo_pager_index, photoUrl1);

            return container;
        }

        protected override int GetMeasuredWidth()
        {
            // Since pager is being created in a custom layout, first we need to try via pager. When user is
            // on landscape mode, we need to use an accurate screen with against the visible mockup.
            if(pager.Width > 0) {
                return pager.Width;
            }

            if(pager.MeasuredWidth > 0) {
                return pager.MeasuredWidth;
            }

            if(isMiniDetails) {
                return Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.MiniDetailsPhotoPagerWidth));
            }

            return base.GetMeasuredWidth();
        }


        private void ToggleViewStyle(object sender, EventArgs e)
        {
            var photoView = sender as View;

            if(photoView != null && photoView.Handle.IsValid()) {
                var index = (int)photoView.GetTag(Resource.Id.photo_pager_index);
                var display = (property.PhotoPagerDisplay ?? 0) == PhotoPagerDisplay.FourWay ? PhotoPagerDisplay.Single : PhotoPagerDisplay.FourWay;

                ToggleDisplay(display, index);
            }
        }

        /// <summary>
        /// Updates the display.
        /// </summary>
        /// <param name="display">Display mode.</param>
        /// <param name="index">Index position.</param>
        public void ToggleDisplay(PhotoPagerDisplay display, int? index = null)
        {
            var previousPosition = property.PhotoPosition ?? 0;

            // If a new index is specified, we update the position.
            if(index != null) {
                property.PhotoPosition = index;
            } else {
                property.UpdatePhotoPosition(display);
            }
            logService.Log(LogLevel.Trace, "ToggleDisplay, updated position from: " + previousPosition + " to: " + property.PhotoPosition);

            UpdateDisplay(display);
        }

        private void UpdateDisplay(PhotoPagerDisplay display)
        {
            property.PhotoPagerDisplay = DEFAULT_PHOTO_DISPLAY = display;

            UpdateDisplayButtons();

            // Finally, we notify the change so the layout is refreshed.
            // NOTE: We have to disable page selection since it's triggered by "NotifyDataSetChanged()"
            // and therefore it's not updating the property position.
            DestroyItems();
            disablePageSelected = true;
            NotifyDataSetChanged();
            pager.SetCurrentItem(property.PhotoPosition ?? 0, false);
            disablePageSelected = false;
            UpdatePagerText();
        }

        /// <summary>
        /// Updates the display buttons.
        /// </summary>
        public void UpdateDisplayButtons()
        {
            // Only update the buttons when they are visible.
            if(toggleOnePhotoButton.Visibility == ViewStates.Visible) {
                toggleOnePhotoButton.SetImageResource(property.PhotoPagerDisplay == PhotoPagerDisplay.Single ? Resource.Drawable.layout_one_photo_active : Resource.Drawable.layout_one_photo);
                toggleFourPhotosButton.SetImageResource(property.PhotoPagerDisplay == PhotoPagerDisplay.FourWay ? Resource.Drawable.layout_four_mosaic_active : Resource.Drawable.layout_four_mosaic);
            }
        }

        /// <summary>
        /// Updates the pager counter.
        /// </summary>
        private void UpdatePosition(int position)
        {
            // When view is created, we force the current item without animation because is out of range.
            disablePageSelected = true;
            pager.SetCurrentItem(position, false);
            disablePageSelected = false;

            UpdatePagerText();
        }


        private void UpdatePagerText()
        {
            var position = property.PhotoPosition ?? 0;
            var max = Count - 2;

            // If we reach the max counter (which is different from count), we reset the counter.
            // In other hand, if the minimum value is reached we update for max value.
            if(position > max) {
                position = 1;
            } else if(position == 0) {
                position = max;
            }

            // One photo we use count and four using group count.
            counter.Text = string.Format("{0}/{1}", position, max);
        }

        public void UpdatePagerVisibility(bool visible)
        {
            counter.IfValid(v => v.Visibility = visible ? ViewStates.Visible : ViewStates.Gone);
        }


        /// <summary>
        /// Returns the display to show multi view.
        /// </summary>
        public PhotoPagerDisplay Display {
            get {
                return property.PhotoPagerDisplay ?? PhotoPagerDisplay.FourWay;
            }
        }

        /// <summary>
        /// Acts as a callback on each item to force an item to refresh.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionNone;
        }

        /// <summary>
        /// Represents the count of views.
        /// </summary>
        /// <value>Count.</value>
        public override int Count {
            get {
                if((property.PhotoPagerDisplay ?? 0) == PhotoPagerDisplay.Single) {
                    return photoUrls?.Count ?? 0;
                }

                return groupedPhotoUrls?.Count ?? 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing) {
                Destroy(true);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes all the content, defining to dispose the view pager.
        /// </summary>
        public override void Destroy(bool disposeViewPager)
        {
            base.Destroy(disposeViewPager);

            if(groupedPhotoUrls != null) {
                groupedPhotoUrls.Clear();
                groupedPhotoUrls = null;
            }
        }


        /// <summary>
        /// Destroys a single view.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var view = (View)@object;
            var imageView = view as CachedImageView;

            // If the view is a single image, we only destroy it.
            if(imageView != null) {
                DisposeImageView(imageView);
            } else {
                // Dispose all images.
                DisposeImageView(view.FindViewById<CachedImageView>(Resource.Id.photo_mosaic_fragment_photo_1));
                DisposeImageView(view.FindViewById<CachedImageView>(Resource.Id.photo_mosaic_fragment_photo_2));
                DisposeImageView(view.FindViewById<CachedImageView>(Resource.Id.photo_mosaic_fragment_photo_3));
                DisposeImageView(view.FindViewById<CachedImageView>(Resource.Id.photo_mosaic_fragment_photo_4));
            }

            container.RemoveView(view);
            view.Dispose();
            view = null;

            // Finally, we clear the memory.
            CollectGc();
        }

        protected override void DisposeImageView(CachedImageView imageView, bool disposeImageView = false)
        {
            // Clean listener pointer.
            imageView.Click -= ToggleViewStyle;

            base.DisposeImageView(imageView, disposeImageView);
        }
    }
}
