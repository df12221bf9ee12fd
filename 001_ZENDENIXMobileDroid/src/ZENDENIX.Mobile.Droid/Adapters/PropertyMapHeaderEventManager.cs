/*
 * Header events for the property map. After the base header events, this wires the save/edit
 * button. It also sets up the broker opt-out overlay when the profile has broker opt-in votes and
 * that overlay is visible. The button saves the current search for normal results, and renames the
 * tour when the report is a buyer tour. After a save it refreshes the overlay results and
 * publishes a SavedSearchChanged message. CanShowOverlay allows the overlay only when plugin data
 * exists and results are not in list view.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyMapHeaderEventManager : MapHeaderEventManagerBase
    {
        public void AttachEvents(View layoutView, MapAdapter adapter, PropertyResultsFragmentBundle data)
        {
            AttachEvents(layoutView, adapter);
            // AttachSaveEditEvent reads the layoutView field, not the parameter, so it relies on
            // that field being set by the time it runs.
            AttachSaveEditEvent(data);

            if (AuthContext.Profile.HasMlsOfficeBrokerOptInVotes && BrokerOptOutHelper.IsOverlayVisible)
            {
                BrokerOptOutHelper.Initialize(layoutView);
            }
        }

        private void AttachSaveEditEvent(PropertyResultsFragmentBundle data)
        {
            var btn_editSave = layoutView.FindViewById<ImageButton>(Resource.Id.map_object_searchEdit);
            btn_editSave.Click += (sender, e) =>
            {
                // We need to explicitly refer to our variable because we change
                // the object below.
                var bundle = data.FilterSortingBundle;

                // A missing report config counts as not a buyer tour, so the search is saved.
                if (data.ReportConfig == null || !data.ReportConfig.State.IsBuyerTour)
                {
                    SavedHelper.AddSearch(data.SearchResponse.Criteria, true, bundle.UserDisplayName, result =>
                    {
                        bundle.IsSaved = result.IsSaved;
                        bundle.UserDisplayName = result.UserDisplayName;
                        // this.bundle is the adapter bundle from the base class, not the local
                        // filter bundle above.
                        this.bundle.Plugin.ShowOverlayResults();

                        var hub = ServiceLocator.Get<ITinyMessengerHub>();
                        var message = new FragmentRefreshMessage(this, CommonEnums.RefreshType.SavedSearchChanged)
                        {
                            SearchCriteriaId = data.FilterSortingBundle.SearchCriteriaId,
                            IsSaved = bundle.IsSaved,
                            CustomData = bundle.UserDisplayName
                        };
                        // Tells other fragments that the saved state or display name of this
                        // search has changed.
                        hub.PublishAsync(message);
                    });
                }
                else
                {
                    // Edit
                    var title = layoutView.FindViewById<TextView>(Resource.Id.map_object_searchTitle);
                    ReportHelper.ShowNameDialog(title.Text, name =>
                    {
                        // The new name goes to both the buyer tour and the filter bundle's display
                        // name, and then to the title view.
                        data.ReportConfig.State.BuyerTour.Name = data.FilterSortingBundle.UserDisplayName = name;
                        title.Text = name;
                    });
                }
            };
        }

        public override bool CanShowOverlay()
        {
            if (bundle == null || bundle.Plugin == null)
            {
                return false;
            }

            var data = (bundle.Plugin as PropertyMapPlugin).Data;

            return data != null && data.SearchResultsView != Fragments.CompositeFragmentType.List;
        }
    }
}
