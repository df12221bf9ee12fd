/*
 * Builds the estimated home value section. It takes the chart URL from FullDetails, appends a
 * width and height based on half the screen width, and loads the chart as an SVG into a
 * CachedImageView. The property's zip code fills the footer. SetupEvents sets the legend text and
 * wires a link that shows or hides the legend photo and text together, flipping the link's arrow
 * icon.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class EstimatedHomeValuesBuilder
    {
        public static View Create(PropertyDetailsAdapterBundle bundle)
        {
            PropertyDetailsFragmentBundle data = bundle.Data;
            string imageUrl = data.FullDetails.GetEstimatedHomeValuesChartUrl();
            View view = ((LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.fragment_property_details_estimated_home_value, null);
            CachedImageView image = view.FindViewById<CachedImageView>(Resource.Id.value_image);
            int imageWidth = ScreenHelper.GetDimensions().X / 2;
            int imageHeight = GetHeight(imageWidth);

            // Uses '?' when the URL has no query yet and '&' otherwise. On a 1080 px wide phone a
            // bare URL gets '?width=540&height=432'.
            string url = string.Format("{0}{1}width={2}&height={3}", imageUrl, !imageUrl.Contains("?") ? "?" : "&", imageWidth, imageHeight);

            image.SetSvgUrl(url, imageWidth, imageHeight, true);

            TextView zip = view.FindViewById<TextView>(Resource.Id.text_value_footer);
            zip.Text = data.Property.Zip();

            SetupEvents(view);

            return view;
        }

        /// <summary>
        /// Scales the width by 0.8 on phones, 0.5 on tablets in portrait and 0.3 in landscape,
        /// rounding with Convert.ToInt32. A width of 540 gives 432, 270 or 162.
        /// </summary>
        static int GetHeight(int width)
        {
            int height = Convert.ToInt32((double)width);
            height = !ScreenHelper.IsTablet ? Convert.ToInt32(height * 0.8) 
                                            : ScreenHelper.IsPortrait ? Convert.ToInt32(height * 0.5) 
                                                                      : Convert.ToInt32(height * 0.3);

            return height;
        }

        static void SetupEvents(View view)
        {
            CachedImageView legendPhoto = view.FindViewById<CachedImageView>(Resource.Id.legend_photo);
            TextView legendText = view.FindViewById<TextView>(Resource.Id.legend_description);
            DrawableButton legendLink = view.FindViewById<DrawableButton>(Resource.Id.legend_link);
            legendText.Text = "This chart shows a property's sales and financing history. It can be used to compare the value of the property as seen by public records, such as deeds and tax records, with the estimated home value. Actions taken against the owner, such as the issuance of a Notice of Default, are noted. Sales activity, such as listing date and price reductions, are highlighted.";
            
            legendLink.Click += (sender, e) =>
            {
                // Both legend views follow the photo's current visibility, so they stay in step.
                // The arrow points up while the legend is shown.
                bool isGone = legendPhoto.Visibility == ViewStates.Gone;
                legendPhoto.Visibility = isGone ? ViewStates.Visible : ViewStates.Gone;
                legendText.Visibility = isGone ? ViewStates.Visible : ViewStates.Gone;
                legendLink.DrawableRight = isGone ? Resource.Drawable.icon_arrow_up_darkblue : Resource.Drawable.icon_arrow_down_darkblue;
            };
        }
    }
}
