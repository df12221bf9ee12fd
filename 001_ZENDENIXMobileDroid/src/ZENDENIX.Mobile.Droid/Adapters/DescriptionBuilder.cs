/*
 * Builds the property description section: it inflates the layout, shows the public remarks cut to
 * MAX_LENGTH characters with an HTML View More suffix, and shows the virtual tour button only when
 * a tour link exists. Create fills the views. SetupEvents then adds a click that toggles between
 * the cut and full remarks, and a tour click that opens the link in a WebFragment and logs an
 * analytics event.
 */
using Android.Content;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class DescriptionBuilder
    {
        const int MAX_LENGTH = 250;
        const string ViewMore = "... <font color='#3876bf'><b><small>View More</small></b></font>";
        const string ViewLess = " <font color='#3876bf'><b><small>View Less</small></b></font>";

        public static View Create(PropertyDetailsAdapterBundle bundle)
        {
            PropertyDetailsFragmentBundle data = bundle.Data;
            View view = ((LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.fragment_property_details_description, null);
            TextView description = view.FindViewById<TextView>(Resource.Id.text);
            // PublicRemarks must be non-null. A 300-character remark shows its first 250
            // characters plus ViewMore, while a 200-character one is shown whole with no link.
            description.TextFormatted = (data.HeaderDetails.PublicRemarks.Length <= MAX_LENGTH ? data.HeaderDetails.PublicRemarks : data.HeaderDetails.PublicRemarks.Substring(0, MAX_LENGTH) + ViewMore).ToHtml();
            Button virtualTour = view.FindViewById<Button>(Resource.Id.virtual_tour);
            virtualTour.Visibility = !string.IsNullOrEmpty(data.HeaderDetails.VirtualTourLink) ? ViewStates.Visible : ViewStates.Gone;

            SetupEvents(data, description, virtualTour);

            return view;
        }

        static void SetupEvents(PropertyDetailsFragmentBundle data, TextView description, Button virtualTour)
        {
            // Remarks of MAX_LENGTH or fewer characters get no click handler, since they are never
            // cut.
            if (data.HeaderDetails.PublicRemarks.Length > MAX_LENGTH)
            {
                description.Click += (sender, e) =>
                {
                    // Text no longer than MAX_LENGTH plus the raw ViewMore length counts as
                    // collapsed and expands to the full remarks plus ViewLess. Longer text is cut
                    // back to MAX_LENGTH characters plus ViewMore.
                    description.TextFormatted = (description.Text.Length <= MAX_LENGTH + ViewMore.Length ? data.HeaderDetails.PublicRemarks + ViewLess : data.HeaderDetails.PublicRemarks.Substring(0, MAX_LENGTH) + ViewMore).ToHtml();
                };
            }

            if (!string.IsNullOrEmpty(data.HeaderDetails.VirtualTourLink))
            {
                virtualTour.Click += (sender, e) =>
                {
                    NavigationContext context = NavigationContext.Default();
                    WebBundle args = new WebBundle() { Title = "Virtual Tour", Url = data.HeaderDetails.VirtualTourLink };
                    context.Data.PutObject("zendenix:fragment_data", args);
                    NavigationHelper.Redirect<WebFragment>(context);
                    ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Virtual Tour Viewed"), true);
                };
            }
        }
    }
}
