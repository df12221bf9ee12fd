/*
 * Supplies a ViewPager with a property's photos, padded so paging can wrap around. UpdatePhotoUrls
 * fills each URL template with a width. When there are two or more photos, it also copies the last
 * photo to the front and the first photo to the end. Pager events keep the property's
 * PhotoPosition in step and jump from a padded end page to its real twin once scrolling settles.
 * The first scroll-state change starts a background fetch of the full photo list, then rebuilds
 * the URLs and refreshes on the UI thread. Subclasses create the page views, while DestroyItem
 * cleans them up and schedules a delayed garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class BasePropertyPhotoAdapter : PagerAdapter
    {
        protected ILoggingService logService;
        protected LayoutInflater layoutInflater;
        Context context;
        protected ViewPager pager;
        protected PropertySearchResultView property;

        /// <summary>
        /// Padded URL list that backs Count, GetItemPosition and SupportInfiniteScrolling. It is
        /// null until UpdatePhotoUrls runs and after Destroy, which makes Count zero.
        /// </summary>
        protected List<string> photoUrls;
        /// <summary>
        /// Non-null while a full-photo fetch is in flight, so repeated scroll-state changes start
        /// at most one fetch at a time; Update cancels it.
        /// </summary>
        private CancellationTokenSource lazyLoadCts;
        private CancellationTokenSource gcCts;

        /// <summary>
        /// When true, page selections stop writing PhotoPosition back to the property; nothing in
        /// this class sets it.
        /// </summary>
        protected bool disablePageSelected = false;

        /// <summary>
        /// Java-interop constructor for rebuilding the managed peer of an existing Java object; it
        /// skips SetupEvents and leaves every field unset.
        /// </summary>
        protected BasePropertyPhotoAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public BasePropertyPhotoAdapter(ViewPager pager, PropertySearchResultView property)
        {
            logService = ServiceLocator.Get<ILoggingService>();

            this.property = property;
            context = pager.Context;
            layoutInflater = context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            this.pager = pager;

            // The handlers are attached once and read the property field when each event fires, so
            // a property swapped in by Update is the one they update.
            SetupEvents();
        }

        protected virtual void SetupEvents()
        {
            pager.PageSelected += (sender, e) =>
            {
                if(disablePageSelected == false)
                {
                    property.PhotoPosition = e.Position;
                }
            };

            pager.PageScrollStateChanged += (sender, e) =>
            {
                // State 0 is the idle state. With padding, page 0 shows the last real photo and
                // page Count-1 shows the first. For example, three photos give Count 5: settling
                // on page 0 jumps to page 3, settling on page 4 jumps to page 1, and neither jump
                // is animated.
                if(e.State == 0 && SupportInfiniteScrolling)
                {
                    var pos = pager.CurrentItem;
                    if(pos == 0)
                    {
                        logService.Log(CommonEnums.LogLevel.Trace, "PageScrollStateChanged, resetting position to: " + (Count - 2));
                        pager.SetCurrentItem(Count - 2, false);
                    }
                    else if(pos == Count - 1)
                    {
                        logService.Log(CommonEnums.LogLevel.Trace, "PageScrollStateChanged, resetting position to: 1");
                        pager.SetCurrentItem(1, false);
                    }
                }

                // This check runs on every scroll-state change until the full list has arrived,
                // not only when scrolling goes idle.
                if (property.LoadedAllImageUrls == false)
                {
                    //request all the image urls
                    if (lazyLoadCts == null)
                    {
                        lazyLoadCts = new CancellationTokenSource();
                        // The fetch runs off the UI thread, and the adapter refresh is sent back
                        // through RunOnUi because notifying the pager and setting its item touch
                        // views.
                        Task.Run(async () =>
                        {
                            var result = await DataSdk.Properties.GetPropertyPhotosAsync(property.PropertyId, property.OrgId, property.ListingId, lazyLoadCts.Token);
                            // On a null result LoadedAllImageUrls stays false, so once lazyLoadCts
                            // is cleared below a later scroll starts another fetch.
                            if (result != null)
                            {
                                property.ImageUrls = result;
                                property.LoadedAllImageUrls = true;
                                ApplicationContext.Activity.RunOnUi(() =>
                                {
                                    UpdatePhotoUrls();
                                    // Skips the refresh if the adapter's Java peer is no longer
                                    // valid or the fetched list is empty.
                                    if (Handle.IsValid() && property.ImageUrls.Any())
                                    {
                                        NotifyDataSetChanged();
                                        // Once the list has grown, the pager returns to the stored
                                        // PhotoPosition, or to the default page.
                                        SetDefaultItemPosition();
                                    }
                                });
                            }

                            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Row More Photos Viewed"), true);
                            lazyLoadCts = null;
                        }, lazyLoadCts.Token);
                    }
                }

            };
        }

        /// <summary>
        /// Cancels any in-flight full-photo fetch first. It rebinds only when the property id
        /// differs, so a new object carrying the same id is ignored and its URLs are not rebuilt.
        /// </summary>
        public void Update(PropertySearchResultView property)
        {
            if(lazyLoadCts != null && !lazyLoadCts.IsCancellationRequested)
            {
                lazyLoadCts.Cancel();
                lazyLoadCts = null;
            }
            if(this.property.PropertyId != property.PropertyId)
            {
                this.property = property;
                ApplicationContext.Activity.RunOnUi(() =>
                {
                    UpdatePhotoUrls();
                    NotifyDataSetChanged();
                });
            }
        }

        /// <summary>
        /// Replaces {width} with the measured width and {height} with 0 in each URL, then pads the
        /// list. For example, photos A, B, C become C, A, B, C, A. A single photo stays unpadded,
        /// so infinite scrolling stays off.
        /// </summary>
        protected virtual void UpdatePhotoUrls()
        {
            // calculate the width
            var width = GetMeasuredWidth();

            List<string> temp = new List<string>();

            // Replace width and height
            foreach (var item in property.ImageUrls)
            {
                temp.Add(item.Replace("{width}", width.ToString()).Replace("{height}", "0"));
            }

            if (temp != null && temp.Count >= 2)
            {
                var first = temp.First();
                var last = temp.Last();

                temp.Insert(0, last);
                temp.Add(first);
            }

            photoUrls = temp;
        }

        /// <summary>
        /// Defaults to the screen width; subclasses override this to use the pager's own size.
        /// </summary>
        protected virtual int GetMeasuredWidth()
        {
            return ScreenHelper.GetDimensions().X;
        }

        public void SetDefaultItemPosition()
        {
            // A stored PhotoPosition takes priority. Otherwise the pager opens on page 1, the
            // first real photo when padded, or on page 0 when it is not.
            pager.SetCurrentItem(property.PhotoPosition ?? (SupportInfiniteScrolling ? 1 : 0), false);
        }

        #region PagerAdapter implementation

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        /// <summary>
        /// Finds the page's URL, stored under the sixDpMarginId tag, in the current list. A URL
        /// that is no longer present returns PositionNone, so the pager drops that page on
        /// NotifyDataSetChanged. IndexOf returns the first match, so the trailing copy of the first
        /// photo reports position 1.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            var tag = (@object as View).GetTag(Resource.Id.sixDpMarginId).ToString();
            var temp = photoUrls.IndexOf(tag);

            return temp < 0 ? PagerAdapter.PositionNone : temp;
        }

        /// <summary>
        /// True only when padding was applied, which means two or more entries.
        /// </summary>
        protected bool SupportInfiniteScrolling
        {
            get
            {
                if (photoUrls == null)
                    return false;

                return photoUrls.Count >= 2;
            }
        }

        public override int Count
        {
            get
            {
                if (photoUrls == null)
                {
                    return 0;
                }
                return photoUrls.Count;
            }
        }

        /// <summary>
        /// DestroyItems reads pager, so it must run before the pager is disposed. The URL list is
        /// then dropped, which makes Count zero.
        /// </summary>
        public virtual void Destroy(bool disposeViewPager)
        {
            DestroyItems();
            if (disposeViewPager && pager != null && pager.Handle.IsValid())
            {
                pager.Dispose();
                pager = null;
            }

            if (photoUrls != null)
            {
                photoUrls.Clear();
                photoUrls = null;
            }
        }

        protected void DestroyItems()
        {
            // Walks the children from the end so that removing a view does not shift the indexes
            // still to be visited; the child index is passed on as the position.
            for (int i = pager.ChildCount - 1; i > 0; i--)
            {
                var view = pager.GetChildAt(i);
                if (view != null)
                    DestroyItem(pager, i, view);
            }
        }

        /// <summary>
        /// Expects the page object to be a CachedImageView, as the subclasses create; any other
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var imageView = (CachedImageView)@object;

            imageView.CleanUp();
            container.RemoveView(imageView);
            imageView = null;

            CollectGc();
        }

        /// <summary>
        /// Debounces garbage collection. Each call cancels the pending request and starts a new
        /// five-second delay, so a burst of page removals leads to a single GC.Collect after the
        /// last one.
        /// </summary>
        protected void CollectGc()
        {
            if (gcCts != null && !gcCts.IsCancellationRequested)
            {
                gcCts.Cancel();
                gcCts = null;
            }

            gcCts = new CancellationTokenSource();
            Task.Run(async () =>
            {
                if (gcCts != null)
                {
                    await Task.Delay(5000, gcCts.Token);
                    logService.Log(CommonEnums.LogLevel.Trace, "Garbage collection initiated...");
                    System.GC.Collect();
                    gcCts = null;
                }
            }, gcCts.Token).LogExceptions();
        }

        /// <summary>
        /// Disposes the image view. If disposeImageView is false manually disposes of views cached so they fully garbage collect
        /// </summary>
        /// <param name="imageView">Image view.</param>
        /// <param name="disposeImageView">If set to <c>true</c> dispose image view.</param>
        protected virtual void DisposeImageView(CachedImageView imageView, bool disposeImageView = false)
        {
            imageView.CleanUp();
            if (disposeImageView)
            {
                imageView.Dispose();
                imageView = null;
            }
        }

        #endregion
    }
}
