/*
 * Turns launch-integration metadata into a search. Missing metadata does nothing; a Schools type
 * runs an area school search over all school levels, and any other type runs a property search on
 * a background task behind a progress dialog. The property path first saves the metadata's
 * property mode to the user profile when it differs, then standardizes the address near the device
 * or the user's centroid. Depending on the returned action it opens details, shows results in map
 * or list view, offers a disambiguation dialog, or warns.
 */
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Handles an incoming <see cref="SearchResultsIntegrationMetadata"/>, intented for application launch.
    /// </summary>
    public class SearchResultsIntentCommand : IIntegrationIntentCommand
    {
        /// <summary>
        /// Set only by the constructor and may be null, which Execute treats as nothing to do.
        /// </summary>
        public SearchResultsIntegrationMetadata Metadata { get; private set; }

        public SearchResultsIntentCommand(SearchResultsIntegrationMetadata metadata)
        {
            this.Metadata = metadata;
        }

        public void Execute()
        {
            if (this.Metadata == null) { return; }

            if (this.Metadata.SearchType != SearchType.Schools)
            { this.ExecutePropertySearch(); return; }

            this.ExecuteSchoolSearch();
        }

        private void ExecutePropertySearch()
        {
            var activity = ApplicationContext.Activity;
            var cts = new CancellationTokenSource();
            // The work runs through Task.Run, wrapped by LogExceptions and shown by WaitForTask
            // with a progress and an error message; the same CancellationTokenSource goes to
            // Task.Run, to WaitForTask and to the standardization call.
            activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
           {
               // The profile's property mode is updated and saved before the search begins.
               await this.CheckPropertyMode();

               var criteria = PropertySearchCriteriaBuilder.BuildForUserQuery(this.Metadata.Address);
               var location = GpsHelper.GetCurrentLocation(false) ?? AuthContext.SigninData.UserCentroid;

               var input = new PropertyAddressStandardizationInputModel
               { Criteria = criteria };

               var standardizationResult = await DataSdk.PropertySearches.StandardizeUserQueryAsync(location.Latitude, location.Longitude, input, cts.Token);
               var result = PropertySearchCriteriaUtilities.UpdateSingleMatchSearchAreaPolygon(standardizationResult);
               if (result != null)
               {
                   switch (result.Action)
                   {
                       case LocationStandardizationAction.ViewProperty:
                           // Unlike PropertySearchHelper, this uses the account's property mode
                           // rather than the match's, and no back-stack refresh message follows.
                           var property = await PropertySearchHelper.FillPropertyDetailsAsync(new PropertySearchResultView
                           {
                               PropertyMode = AuthContext.PropertyMode,
                               ZipPlaceId = result.ZipPlaceId.GetValueOrDefault(),
                               PropertyId = result.PropertyId.Value,
                               OrgId = result.OrgId,
                               ListingId = result.ListingId
                           });
                           // The redirect is posted to the UI thread because this code runs inside
                           // Task.Run.
                           activity.RunOnUi(() => this.RedirectToPropertyDetails(property, result.SingleMatch));
                           break;

                       case LocationStandardizationAction.ViewSearchResults:
                           var redirectSearchCommand = RedirectPropertySearchCommand.Instance;
                           // IsListView selects the list fragment; otherwise results open in the
                           // map.
                           var searchType = this.Metadata.IsListView ? CompositeFragmentType.List : CompositeFragmentType.Map;
                           await redirectSearchCommand.SearchAsync(new PropertySearchRequestArgs
                           {
                               Criteria = criteria = result.SingleMatchCriteria,
                               RecentSearchLocation = result.SingleMatch
                           }, searchType);
                           break;

                       case LocationStandardizationAction.ViewSeveralMatches:
                           this.ShowMatches(result);
                           break;

                       case LocationStandardizationAction.NoResults:
                           activity?.NotificationDialogBuilder().Warning("We were not able to find any search results");
                           break;
                   }
               }
               else
               {
                   activity?.NotificationDialogBuilder().Warning("Error searching properties");
               }
           }, cts.Token)), "Searching properties...", "Error searching properties", cancellationTokenSource: cts);
        }

        private void RedirectToPropertyDetails(PropertySearchResultView property, LocationModel recentPropertyLocation)
        {
            var context = NavigationContext.Default();
            context.Data.PutObject("zendenix:fragment_data", new PropertyDetailsFragmentBundle
            {
                Property = property,
                RecentPropertyLocation = recentPropertyLocation
            });

            NavigationHelper.Redirect<PropertyDetailsFragment>(context);
        }

        private void ShowMatches(PropertyAddressStandardizationResultModel result)
        {
            var activity = ApplicationContext.Activity;

            activity.RunOnUi(() =>
            {
                // The dialog content is built from the standardization result and the original
                // address.
                var message = new SearchDisambiguationDialog(ApplicationContext.Activity, result, this.Metadata.Address);

                // Both standard buttons are hidden, leaving the disambiguation content as the
                // dialog's only controls.
                var notification = new NotificationArgs
                {
                    MessageContentView = message.ContentView,
                    HideNegativeButton = true,
                    HidePositiveButton = true,
                    MaxWidth = Convert.ToInt32(ScreenHelper.GetDimensions().X * 0.80)
                };

                ApplicationContext.Activity.CustomDialogBuilder().Show(notification, message);
            });
        }

        private async Task CheckPropertyMode()
        {
            var activity = ApplicationContext.Activity;
            var profile = AuthContext.Profile;
            // Nothing is saved or published when the modes already match; otherwise the new mode
            // is saved and a PropertyModeRefreshMessage is published with this command as sender,
            // without awaiting it.
            if (this.Metadata.PropertyMode != profile.PreferredPropertyMode)
            {
                profile.PreferredPropertyMode = this.Metadata.PropertyMode;
                await AuthContext.SaveProfileAsync(profile);

                ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new PropertyModeRefreshMessage(this));
            }
        }

        private void ExecuteSchoolSearch()
        {
            // The metadata address is the query, and all three school levels are included.
            var arguments = new SchoolSearchArgs
            {
                SearchQuery = this.Metadata.Address,
                IncludeElementarySchools = true,
                IncludeMiddleSchools = true,
                IncludeHighSchools = true,
            };

            SchoolSearchHelper.SearchInArea(arguments, true);
        }
    }
}
