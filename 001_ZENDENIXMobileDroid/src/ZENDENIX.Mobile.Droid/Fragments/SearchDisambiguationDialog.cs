/*
 * Dialog that lists several address matches for a search so the user can pick one. The constructor
 * inflates the layout, and Show binds a SearchMatchListAdapter over the matches and wires
 * handlers. Picking a match with a positive property id redirects to property details; when the
 * launching intent carries SentriLock integration metadata, it also adds a SentriLock
 * feature-notification key. Other matches get a warning toast. The dialog closes in both cases.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.Content;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class SearchDisambiguationDialog : DialogBase
    {
        private readonly PropertyAddressStandardizationResultModel data;
        private readonly string originalQuery;
        /// <summary>
        /// Inflated once in the constructor and reused on every Show.
        /// </summary>
        public View ContentView { get; private set; }

        public SearchDisambiguationDialog(Context context, PropertyAddressStandardizationResultModel data, string originalQuery)
            : base(context, new DialogLifetimeListener())
        {
            // A null result set is rejected at construction; originalQuery is stored without a
            // null check.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            this.data = data;
            this.originalQuery = originalQuery;

            var layoutInflater = (LayoutInflater)(ApplicationContext.Activity).GetSystemService(Context.LayoutInflaterService);
            this.ContentView = layoutInflater.Inflate(Resource.Layout.dialog_search_disambiguation, null);
        }

        public override void Show()
        {
            var listView = this.ContentView.FindViewById<ListView>(Resource.Id.ListView);
            var button = this.ContentView.FindViewById<Button>(Resource.Id.Button);
            var textView = this.ContentView.FindViewById<TextView>(Resource.Id.TextView);

            var search = RedirectPropertySearchCommand.Instance;

            var adapter = new SearchMatchListAdapter(Resource.Layout.widget_search_match_row, this.data, this.originalQuery);

            // The adapter is null only before the first Show, so the row and button handlers
            // attach once even if Show is called again; the adapter itself is replaced each time.
            if (listView.Adapter == null)
            {
                listView.ItemClick += (sender, e) =>
                {
                    // e.Position indexes data.Matches directly, so the adapter must list rows in
                    // the same order as Matches.
                    var location = this.data.Matches[e.Position];
                    // GetValueOrDefault turns a missing id into 0, so null, zero and negative ids
                    // all take the warning branch.
                    if (location.PropertyId.GetValueOrDefault() > 0)
                    {
                        var searchResult = new PropertySearchResultView
                        {
                            PropertyId = location.PropertyId.Value,
                            OrgId = location.OrgId,
                            ListingId = location.ListingId
                        };

                        var navigationContext = NavigationContext.Default();
                        navigationContext.Data.PutObject("zendenix:fragment_data", new PropertyDetailsFragmentBundle
                        {
                            Property = searchResult
                        });

                        var intent = ApplicationContext.Activity.Intent;

                        // The partner is checked only when the current activity's intent carries
                        // integration metadata; without it the redirect proceeds with no extra
                        // key.
                        if (IntegrationIntentMetadataFactory.ContainsIntegrationMetadata(intent))
                        {
                            var metadata = intent.GetObject<IntegrationIntentMetadata>("zendenix:intent_metadata");

                            if (metadata.PropertyDetailsMetadata != null &&
                                metadata.PropertyDetailsMetadata.Partner == ZENDENIX.Mobile.Shared.CommonEnums.IntegrationPartner.SentriLock)
                            {
                                navigationContext.Data.PutEnum("zendenix:feature_notification_request", DialogKey.SentriLockIntegration);
                            }
                        }

                        NavigationHelper.Redirect<PropertyDetailsFragment>(navigationContext);
                        this.Dismiss();
                    }
                    else
                    {
                        var notificationBuilder = ApplicationContext.Activity.NotificationDialogBuilder();
                        notificationBuilder.Warning("Sorry, we're unable to perform this search.", ToastLength.Short);
                        this.Dismiss();
                    }
                };

                button.Click += (sender, e) =>
                {
                    this.Dismiss();
                };
            }

            listView.Adapter = adapter;
            textView.Text = "We found several matches. Select from the results below or try another search.";

            base.Show();
        }
    }
}
