/*
 * Builds the livability-index card shown among property details. It inflates a layout, loads a
 * server-rendered SVG sized to the screen width, and wires an external link button and a
 * collapsible about text. On a 404 while loading, the image area is hidden and a title view is
 * shown instead. Each card creation and each link tap records an analytics event tagged with the
 * property's ZIP and state.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class AarpLivabilityIndexBuilder
    {
        public static View Create(PropertyDetailsAdapterBundle bundle)
        {
            var details = bundle.Data;
            var containerWidth = ScreenHelper.GetDimensions().X;
            // Height is width × 1.3148, rounded: a 1080-pixel-wide screen gives 1419.98, so 1420.
            // Both sizes go into the query string so the server renders the image at that size.
            var aarpLayoutHeight = Convert.ToInt32(containerWidth * 1.3148);
            var imageUrl = $"{details.FullDetails.GetAARPLivabilityIndexImageUrl()}?width={containerWidth}&height={aarpLayoutHeight}";

            // Inflated with no parent view, so the caller places the returned view into its
            // container.
            var inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
            var view = inflater.Inflate(Resource.Layout.action_bar_dropdown_item, null);

            view.FindViewById<CachedImageView>(Resource.Id.action_bar_dropdown_text).SetSvgUrl(imageUrl, containerWidth, aarpLayoutHeight, true, exc =>
            {
                // Only failures whose message contains " 404 " swap the image for the title; other
                // errors leave the layout unchanged. The swap is posted through RunOnUi.
                if (exc.Message.Contains(" 404 "))
                {
                    ApplicationContext.Activity.RunOnUi(() =>
                    {
                        view.FindViewById<ViewGroup>(Resource.Id.action_bar_dropdown_subtitle).Visibility = ViewStates.Gone;
                        view.FindViewById<TextView>(Resource.Id.action_bar_title).Visibility = ViewStates.Visible;
                    });
                }
            });

            SetupEvents(view, details);
            LogAnalytics(details, "AARP Livability Index Viewed");

            return view;
        }

        private static void SetupEvents(View view, PropertyDetailsFragmentBundle data)
        {
            var aboutLink = view.FindViewById<DrawableButton>(Resource.Id.action_bar_dropdown);
            var aboutText = view.FindViewById<TextView>(Resource.Id.action_bar_dropdown_about);

            view.FindViewById<Button>(Resource.Id.secondary_action_two).Click += (sender, e) =>
            {
                var intent = new Intent(Intent.ActionView);
                // Opens the index site with the property's ZIP as the URL fragment, in whatever
                // app handles ACTION_VIEW.
                intent.SetData(Android.Net.Uri.Parse($"https://livabilityindex.aarp.org/search#{data.Property.Zip()}"));
                ApplicationContext.Activity.StartActivity(intent);

                LogAnalytics(data, "AARP Livability Index Link Viewed");
            };

            // The about text is HTML; clickable with LinkMovementMethod, its embedded anchor opens
            // on tap, and underlines are stripped from the link.
            aboutText.TextFormatted = "This score rates the overall livability of the property's ZIP Code on a scale from 0 to 100. It is based on the average score of seven livability categories—housing, neighborhood, transportation, environment, health, engagement, and opportunity—which also range from 0 to 100. AARP scores communities by comparing them to one another, so the average community gets a score of 50, while above-average communities score higher and below-average communities score lower. AARP Livability™ is a trademark of AARP Inc. For more information visit <a href='https://livabilityindex.aarp.org'>https://livabilityindex.aarp.org</a>. Source: AARP".ToHtml();
            aboutText.Clickable = true;
            aboutText.MovementMethod = LinkMovementMethod.Instance;
            aboutText.StripUnderlinesFromLinks();

            aboutLink.Click += (sender, e) =>
            {
                // Each tap toggles: hidden text becomes visible with an up chevron, and visible
                // text is hidden with a down chevron.
                var aboutMode = aboutText.Visibility == ViewStates.Gone;
                aboutText.Visibility = aboutMode ? ViewStates.Visible : ViewStates.Gone;
                aboutLink.DrawableRight = aboutMode ? Resource.Drawable.ic_up_chevron : Resource.Drawable.ic_down_chevron;
            };
        }

        private static void LogAnalytics(PropertyDetailsFragmentBundle data, string action)
        {
            // Events go through the analytics service from the service locator, with Zip and State
            // attributes.
            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent
            {
                Action = action,
                Attributes = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Zip", data.Property.Zip() },
                    { "State", data.Property.State() }
                }
            }, true);
        }

    }
}
