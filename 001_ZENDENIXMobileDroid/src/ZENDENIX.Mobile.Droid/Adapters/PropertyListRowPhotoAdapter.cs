/*
 * Photo pager for a property list row. It builds one center-cropped CachedImageView per padded URL
 * and tags each with its URL so the base adapter can find its position. Taps go to the
 * property-selected callback. URLs are filled in right away, with the width measured from the
 * pager or, before layout, from a forced measure or a fixed dimension.
 */
using System;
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
    public class PropertyListRowPhotoAdapter : BasePropertyPhotoAdapter
    {
        private Action<PropertySearchResultView> propertySelected;

        public PropertyListRowPhotoAdapter(ViewPager pager, PropertySearchResultView property, Action<PropertySearchResultView> propertySelected) : base(pager, property)
        {
            this.propertySelected = propertySelected;

            UpdatePhotoUrls();
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var imageView = new CachedImageView(pager.Context);
            imageView.LayoutParameters = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);
            imageView.SetScaleType(ImageView.ScaleType.CenterCrop);

            // Every page except position 1, which is the first real photo when the list is padded,
            // gets a background set from rootBackground.
            if(position != 1)
            {
                imageView.SetBackgroundColor(Resource.Color.rootBackground);
            }
            var url = photoUrls[position];
            imageView.SetUrl(url);

            if (propertySelected != null)
            {
                imageView.Click += (o, e) =>
                {
                    // The click reads the property field when tapped, so it reports whichever
                    // property was set last by Update.
                    propertySelected(property);
                };
            }

            imageView.SetTag(Resource.Id.sixDpMarginId, url);

            container.AddView(imageView);

            return imageView;
        }
        
        /// <summary>
        /// Width is taken in this order: laid-out width, then measured width. On phones, a measure
        /// pass with the row image height comes next, falling back to the screen width. Tablets use
        /// the tablet image-height dimension as the width.
        /// </summary>
        protected override int GetMeasuredWidth()
        {
            if(pager.Width > 0)
            {
                return pager.Width;
            }
            else if(pager.MeasuredWidth > 0)
            {
                return pager.MeasuredWidth;
            }
            else if(ScreenHelper.IsTablet == false)
            {
                var height = Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.listPropertyImageHeight));
                pager.Measure(0, height);
                if (pager.MeasuredWidth > 0)
                {
                    return pager.MeasuredWidth;
                }
                else
                    return base.GetMeasuredWidth();
            }
            else
                return Convert.ToInt32(ApplicationContext.Activity.Resources.GetDimension(Resource.Dimension.listPropertyImageHeight_Tablet));
        }
    }
}
