/*
 * Routes property searches from the UI to the data SDK and then to navigation. A typed query is
 * standardized near the device location, and the returned action decides the outcome: open
 * property details, show results on the map, offer a match picker, or warn that nothing was found.
 * An empty query instead searches around the current location. Other entry points re-run recent or
 * saved criteria, search market areas, small boxes or radii, and most of them hand the final
 * request to an IPropertySearchBehaviorCommand; the public overloads pass
 * RedirectPropertySearchCommand.Instance. Property details are filled in when missing and reach
 * PropertyDetailsFragment through the navigation context under a fixed key.
 */
using Android.Util;
using Android.Views;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid
{
    public static class PropertySearchHelper
    {
        /// <summary>
        /// Resolved once in the static constructor and used only by the ambient-indicator branch of
        /// ExecuteSearchByRadiusAsync to log an event.
        /// </summary>
        static readonly IAnalyticsService analytics;

        static PropertySearchHelper()
        {
            // Runs on first use of the class, so IAnalyticsService has to be registered with
            // ServiceLocator before any member here is touched.
            analytics = ServiceLocator.Get<IAnalyticsService>();
        }

        /// <summary>
        /// Searches properties based on a users query.
        /// The search behavior depends on data located by the search query,
        /// such as when a specific property has been identified (redirects to details)
        /// or multiple matches have been identified (dialog to select a match).
        /// </summary>
        /// <param name="args">Search arguments</param>
        public static async Task SearchAsync(PropertySearchQueryArgs args)
        {
            // The private overload below does the work, with
            // RedirectPropertySearchCommand.Instance as the command that presents results.
            await SearchAsync(RedirectPropertySearchCommand.Instance, args);
        }

        /// <summary>
        /// Searches properties based on a users query.
        /// The search behavior depends on data located by the search query,
        /// such as when a specific property has been identified (redirects to details)
        /// or multiple matches have been identified (dialog to select a match).
        /// </summary>
        /// <param name="command">A strategy for searching behavior (display in map, list, etc)</param>
        /// <param name="args">Search arguments</param>
        /// <returns></returns>
        private static async Task SearchAsync(IPropertySearchBehaviorCommand command, PropertySearchQueryArgs args)
        {
            // The current activity is captured once and reused for the keyboard, the UI-thread
            // callbacks and the warning dialogs below.
            var activity = ApplicationContext.Activity;

            activity.HideKeyboard();
            // Hides any earlier error message in the caller's layout before a new search starts;
            // the lookup runs on the UI thread, and a layout without that container is left as it
            // is.
            activity.RunOnUi(() =>
            {
                var errorMessageContainerView = args.LayoutView.FindViewById<View>(Resource.Id.LinearLayout_ErrorMessageContainer);
                if (errorMessageContainerView != null)
                { errorMessageContainerView.Visibility = ViewStates.Gone; }
            });

            var cts = new CancellationTokenSource();

            // An empty or null query skips standardization and searches around the current
            // location with the same command; the advanced fields in args are ignored on this
            // path.
            if (String.IsNullOrEmpty(args.SearchQuery))
            {
                await ExecuteSearchByRadiusAsync(command);
                return;
            }

            /* Advanced Search */
            var criteria = PropertySearchCriteriaBuilder.BuildForUserQuery(args.SearchQuery);
            // APNs or tax ids, owner or tenant names and keywords are merged into the criteria
            // built from the text query before validation.
            PropertySearchCriteriaBuilder.UpdateWithAdvancedCriteria(criteria, args.ApnsOrTaxIds, args.OwnerOrCommercialTenantNames, args.Keywords);

            // IncludeSearchArea is on and SaveCriteria is off; the ViewSearchResults branch reuses
            // these args and only replaces their criteria and recent location.
            var searchRequestArgs = new PropertySearchRequestArgs { Criteria = criteria, IncludeSearchArea = true, SaveCriteria = false };
            PropertySearchCriteriaUtilities.Validate(searchRequestArgs);

            // Standardization needs a reference point: the device location when one is returned,
            // otherwise the signed-in user's centroid.
            var location = GpsHelper.GetCurrentLocation(false) ?? AuthContext.SigninData.UserCentroid;
            var input = new PropertyAddressStandardizationInputModel
            {
                Criteria = criteria,
                Location = args.Suggestion
            };
            // The server interprets the query near that point, with args.Suggestion sent as the
            // input's location alongside the criteria.
            var standardizationResult = await DataSdk.PropertySearches.StandardizeUserQueryAsync(location.Latitude, location.Longitude, input, cts.Token);
            // A null result leads to the generic error dialog in the else branch.
            var result = PropertySearchCriteriaUtilities.UpdateSingleMatchSearchAreaPolygon(standardizationResult);
            if (result != null)
            {
                switch (result.Action)
                {
                    case LocationStandardizationAction.ViewProperty:
                        // Builds a sparse view from the match keys; the single match's own
                        // property mode wins over the account's, and missing zip or property ids
                        // become 0. FillPropertyDetailsAsync then loads the rest when the address
                        // is missing.
                        var property = await PropertySearchHelper.FillPropertyDetailsAsync(new PropertySearchResultView
                        {
                            PropertyMode = result.SingleMatch.PropertyMode ?? AuthContext.PropertyMode,
                            ZipPlaceId = result.ZipPlaceId.GetValueOrDefault(),
                            PropertyId = result.PropertyId.GetValueOrDefault(),
                            OrgId = result.OrgId,
                            ListingId = result.ListingId
                        });
                        // Navigation is posted to the UI thread once the details lookup above has
                        // finished.
                        activity.RunOnUi(() => PropertySearchHelper.RedirectToPropertyDetails(property, result.SingleMatch));
                        // A ClearDetailsBackStack refresh message is published after the redirect
                        // is queued; the returned task is not awaited.
                        ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new FragmentRefreshMessage(new Object(), CommonEnums.RefreshType.ClearDetailsBackStack));
                        break;

                    case LocationStandardizationAction.ViewSearchResults:                        
                        // The chained assignment replaces the query-built criteria with the
                        // standardized single-match criteria, both in the request and in the local
                        // variable.
                        searchRequestArgs.Criteria = criteria = result.SingleMatchCriteria;
                        searchRequestArgs.RecentSearchLocation = result.SingleMatch;
                        await command.SearchAsync(searchRequestArgs, CompositeFragmentType.Map);
                        ServiceLocator.Get<ITinyMessengerHub>().PublishAsync(new FragmentRefreshMessage(new Object(), CommonEnums.RefreshType.ClearResultsBackStack));
                        break;

                    case LocationStandardizationAction.ViewSeveralMatches:
                        // Several candidates: SearchMatchesHelper is given the command together
                        // with the layout, the original query and the result.
                        SearchMatchesHelper.Show(command, args.LayoutView, args.SearchQuery, result);
                        break;

                    case LocationStandardizationAction.NoResults:
                        // The ?. means no dialog is shown when no activity is current.
                        activity?.NotificationDialogBuilder().Warning("We were not able to find any matches. Please try another search.");
                        break;
                }
            }
            else
            {
                activity?.NotificationDialogBuilder().Warning("Error retrieving search results");
            }
        }

        /// <summary>
        /// Executes a search based on the selected <see cref="CombinedSearchResultView"/>.
        /// </summary>
        /// <param name="search">The selected search</param>
        public static async Task SearchAsync(CombinedSearchResultView search)
        {
            var activity = ApplicationContext.Activity;
            // The posted callback reads ApplicationContext.Activity again when it runs instead of
            // using the captured value.
            activity.RunOnUi(() => ApplicationContext.Activity.HideKeyboard());

            // Each suggestion type maps to a destination; fragment redirects are posted to the UI
            // thread, while searches and lookups are awaited here.
            switch (search.Type)
            {
                case SearchEnums.CombinedSearchResultType.MyListings:
                    activity.RunOnUi(() => NavigationHelper.Redirect<MyListingsFragment>());
                    break;
                case SearchEnums.CombinedSearchResultType.MarketArea:
                    await PropertySearchHelper.SearchMarketAreaAsync(search.MarketArea);
                    break;
                case SearchEnums.CombinedSearchResultType.OwnerName:
                    activity.RunOnUi(() => NavigationHelper.Redirect<SearchAdvancedOwnerNameFragment>());
                    break;
                case SearchEnums.CombinedSearchResultType.Keyword:
                    activity.RunOnUi(() => NavigationHelper.Redirect<SearchAdvancedKeywordFragment>());
                    break;
                case SearchEnums.CombinedSearchResultType.Schools:
                    activity.RunOnUi(() => NavigationHelper.Redirect<SearchAdvancedSchoolFragment>());
                    break;
                case SearchEnums.CombinedSearchResultType.Property:
                    // A property suggestion may lack its address, so FillPropertyDetailsAsync
                    // loads it before the details screen opens.
                    var property = await PropertySearchHelper.FillPropertyDetailsAsync(search.Property.ToPropertySearchResultView());
                    activity.RunOnUi(() => PropertySearchHelper.RedirectToPropertyDetails(property));
                    break;
                default:
                    // Types without their own case are handled as history entries: a recent search
                    // is re-run without saving, a saved one with saving, and anything else raises
                    // NotSupportedException naming the type.
                    if (search.RecentSearch != null)
                    {
                        await PropertySearchHelper.ReexecuteSearchAsync(search.RecentSearch.SearchCriteriaId.Value, false);
                    }
                    else if (search.SavedSearch != null)
                    {
                        await PropertySearchHelper.ReexecuteSearchAsync(search.SavedSearch.SearchCriteriaId, true);
                    }
                    else
                    {
                        throw new NotSupportedException($"This {search.Type} search is not supported");
                    }
                    break;
            }
        }

        /// <summary>
        /// Displays a message to the user, indicating the search results have been truncated.
        /// </summary>
        /// <param name="searchResponse">Search response</param>
        public static void WarnIfTooManyResults(this PropertySearchResponseView searchResponse)
        {
            // A null response or one without the flag does nothing, so callers can call this
            // before checking for null, as ExecuteThisPropertyResultsAsync does.
            if (searchResponse?.HasTooManyResults == true)
            {
                var activity = ApplicationContext.Activity;

                var args = new NotificationArgs
                {
                    Title = "Too many results",
                    Message = "Your search contains more than 5,000 results, try adjusting your search filters.",
                    ImageResourceId = Resource.Drawable.font_critical_alert,
                    PositiveButtonText = "Close",
                    HideNegativeButton = true
                };

                activity.CustomDialogBuilder().Show(args);
            }
        }

        /// <summary>
        /// Executes a property search on the current user location
        /// </summary>
        /// <returns></returns>
        public static async Task ExecuteSearchByRadiusAsync(string recentSearchDescription = null)
        {
            // No ambient indicator is passed, so this is always a plain radius search with the
            // recently-closed filter on, shown through the redirect command.
            await ExecuteSearchByRadiusAsync(RedirectPropertySearchCommand.Instance, null, recentSearchDescription);
        }

        /// <summary>
        /// With an ambient indicator, criteria come from its SearchId, the recently-closed-date
        /// filter is off, and an analytics event records the type after the search; without one,
        /// radius criteria are used with the filter on. When no location is returned nothing
        /// happens and no message is shown.
        /// </summary>
        public static async Task ExecuteSearchByRadiusAsync(IPropertySearchBehaviorCommand command, AmbientSearchIndicator searchIndicator = null, string recentSearchDescription = null)
        {
            var location = GpsHelper.GetCurrentLocation(true);

            if (location != null)
            {
                var searchArgs = new PropertySearchRequestArgs
                {
                    Criteria = (searchIndicator != null)
                        ? PropertySearchCriteriaBuilder.ForSearchByAmbientSearchIndicatorType(location, searchIndicator.SearchId)
                        : PropertySearchCriteriaBuilder.BuildForSearchByRadius(location),
                    FilterByRecentlyClosedDate = searchIndicator == null,
                    RecentSearchDescription = recentSearchDescription
                };

                await command.SearchAsync(searchArgs, CompositeFragmentType.Map);

                if (searchIndicator != null)
                { analytics.Event(new AnalyticsEvent { Action = "Ambient Properties Searched", Attributes = new Dictionary<string, string> { { "Type", $"{searchIndicator.SearchId}" } } }); }
            }
        }

        /// <summary>
        /// Executes a property search on the selected location
        /// </summary>
        /// <param name="location">The selected location to search properties</param>
        /// <returns></returns>
        public static async Task ExecuteSearchByLocationAsync(LocationModel location, IPropertySearchBehaviorCommand command, string recentSearchDescription = null)
        {
            // Default criteria plus the location's PlaceId define the search; the location itself
            // is kept as RecentSearchLocation along with the optional description.
            var criteria = PropertySearchCriteriaBuilder.GetDefaultCriteria();
            await command.SearchAsync(new PropertySearchRequestArgs { Criteria = criteria, PlaceId = location.PlaceId, RecentSearchLocation = location, RecentSearchDescription = recentSearchDescription }, CompositeFragmentType.Map);
        }

        /// <summary>
        /// Searches a small rectangle centered around the user's location.
        /// When 1 result is found, user is redirected to Property Details.
        /// Otherwise, user is redirected to Property List.
        /// </summary>
        /// <returns></returns>
        public static async Task ExecuteThisPropertyResultsAsync()
        {
            var cts = new CancellationTokenSource();
            // If no location is returned, the method ends without searching or informing the user.
            var location = GpsHelper.GetCurrentLocation(true);

            if (location != null)
            {
                // 0.001 degrees each way gives a box 0.002 degrees on a side; at latitude 34.0500
                // and longitude -118.2500 it spans 34.0490 to 34.0510 and -118.2510 to -118.2490.
                decimal searchDistance = 0.001M;
                var boundingBox = new GeoRectangleModel()
                {
                    NorthLatitude = location.Latitude + searchDistance,
                    SouthLatitude = location.Latitude - searchDistance,
                    EastLongitude = location.Longitude + searchDistance,
                    WestLongitude = location.Longitude - searchDistance
                };
                var searchArgs = new PropertySearchRequestArgs
                {
                    Criteria = PropertySearchCriteriaBuilder.BuildForSearchBySearchArea(boundingBox),
                };

                // Unlike the other entry points, this queries directly and picks the destination
                // from the result count.
                var searchResult = await PropertySearchUtilities.SearchForPropertiesAsync(searchArgs, cts.Token);

                searchResult.WarnIfTooManyResults();

                if (searchResult != null)
                {
                    // Zero results also go to the list, since only exactly one result opens
                    // details.
                    if (searchResult.Results.Count != 1)
                    {
                        // Redirect to Property List
                        var bundle = new PropertyResultsFragmentBundle { OriginalSearchCriteria = searchResult.Criteria };
                        // The bundle keeps the request's criteria as its original criteria and is
                        // then updated with the response before the redirect command gets it.
                        bundle.Update(searchResult);

                        await RedirectPropertySearchCommand.Instance.SearchAsync(bundle);
                    }
                    else
                    {
                        // Redirect to Property Details
                        var context = NavigationContext.Default();
                        // Uses the same fragment-data key as RedirectToPropertyDetails, but
                        // redirects without RunOnUi and without a recent location.
                        context.Data.PutObject("zendenix:fragment_data", new PropertyDetailsFragmentBundle { Property = searchResult.Results.First().ToPropertySearchResultView() });
                        NavigationHelper.Redirect<PropertyDetailsFragment>(context);
                    }
                }
                else
                {
                    // Reached only when the search returned null.
                    TaskActionsDroid.ToastError("Error retrieving properties");
                }
            }
        }

        public static async Task SearchMarketAreaAsync(MarketAreaModel marketArea)
        {
            var searchAction = RedirectPropertySearchCommand.Instance;
            // A market area is searched like a place: default criteria narrowed by the area's
            // PlaceId, shown on the map.
            var searchArgs = new PropertySearchRequestArgs { Criteria = PropertySearchCriteriaBuilder.GetDefaultCriteria(), PlaceId = marketArea.PlaceId };
            await searchAction.SearchAsync(searchArgs, CompositeFragmentType.Map);
        }

        /// <summary>
        /// Re-executes a search based on a <see cref="PropertySearchCriteriaModel"/> using its unique identifier.
        /// </summary>
        /// <param name="searchCriteriaId">Criteria unique identifier</param>
        /// <param name="saveCriteria">Value indicating if the search should be saved in history</param>
        public static async Task ReexecuteSearchAsync(long searchCriteriaId, bool saveCriteria)
        {
            await PropertySearchHelper.ReexecuteSearchAsync(searchCriteriaId, saveCriteria, RedirectPropertySearchCommand.Instance);
        }

        /// <summary>
        /// Re-executes a search based on a <see cref="PropertySearchCriteriaModel"/> using its unique identifier.
        /// </summary>
        /// <param name="searchCriteriaId">Criteria unique identifier</param>
        /// <param name="saveCriteria">Value indicating if the search should be saved in history</param>
        public static async Task ReexecuteSearchAsync(long searchCriteriaId, bool saveCriteria, IPropertySearchBehaviorCommand command)
        {
            // The stored criteria are loaded by id and run unchanged on the map, with saveCriteria
            // passed through as the request's SaveCriteria.
            var criteria = await DataSdk.PropertySearches.GetSearchCriteriaAsync(searchCriteriaId);

            var searchRequestArgs = new PropertySearchRequestArgs { Criteria = criteria, SaveCriteria = saveCriteria };
            await command.SearchAsync(searchRequestArgs, CompositeFragmentType.Map);
        }

        /// <summary>
        /// Returns details of a specific property.
        /// This may have been fulfilled by the standardization query, but if not, this serves
        /// as a backup plan to fill details of the property.
        /// </summary>
        /// <param name="property">Property search result</param>
        /// <returns></returns>
        public static async Task<PropertySearchResultView> FillPropertyDetailsAsync(PropertySearchResultView property)
        {
            // A non-empty street address is taken to mean the view is already complete, and the
            // same instance is returned without a network call.
            if (!String.IsNullOrEmpty(property.StreetAddress)) { return property; }

            var activity = ApplicationContext.Activity;

            var cts = new CancellationTokenSource();
            // The four key fields identify the property; the property mode is sent as a separate
            // argument.
            var key = new PropertyKeyInputModel
            {
                ZipPlaceId = property.ZipPlaceId,
                PropertyId = property.PropertyId,
                OrgId = property.OrgId,
                ListingId = property.ListingId
            };
            var detail = await DataSdk.PropertySearches.GetSearchResultByKeyAsync(key, property.PropertyMode, cts.Token);

            if (detail != null)
            {
                // The fetched detail is converted using the caller's property mode and replaces
                // the sparse view.
                property = detail.ToPropertySearchResultView(property.PropertyMode);
            }
            else
            {
                // On a failed lookup the user is warned, yet the original incomplete view is still
                // returned and callers go on to the details screen with it.
                activity.NotificationDialogBuilder().Warning("Error retrieving property details");
            }

            return property;
        }

        /// <summary>
        /// Redirects to the property details fragment
        /// </summary>
        public static void RedirectToPropertyDetails(PropertySearchResultView property, LocationModel recentPropertyLocation = null)
        {
            var context = NavigationContext.Default();
            // The bundle is stored under this key for PropertyDetailsFragment; both callers in
            // this class post this method to the UI thread with RunOnUi.
            context.Data.PutObject("zendenix:fragment_data", new PropertyDetailsFragmentBundle { Property = property, RecentPropertyLocation = recentPropertyLocation });
            NavigationHelper.Redirect<PropertyDetailsFragment>(context);
        }
    }
}
