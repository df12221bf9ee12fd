/*
 * Shows a list of candidate addresses when a search query matched more than one location, then
 * handles the user's choice. Show fills a match list inside the search view, and the first call
 * also attaches the item and cancel handlers. Choosing a match runs standardization again for that
 * match on a background task, then does one of three things: opens property details, runs a map
 * search through the command, or passes the match to a caller-supplied action. The panel is then
 * hidden. PositionSearchMatchesUnder offsets the panel below another view by setting its top
 * padding.
 */
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid
{
	public static class SearchMatchesHelper
	{
		public static void Show(View searchView, string originalQuery, PropertyAddressStandardizationResultModel response, Action searchCallback = null, Action<LocationModel> executeSearch = null)
		{
			// Uses RedirectPropertySearchCommand.Instance as the default search behavior.
			Show(RedirectPropertySearchCommand.Instance, searchView, originalQuery, response, searchCallback, executeSearch);
		}

		public static void Show(IPropertySearchBehaviorCommand command, View searchView, string originalQuery, PropertyAddressStandardizationResultModel response, Action searchCallback = null, Action<LocationModel> executeSearch = null)
		{
			var searchMatches = searchView.FindViewById(Resource.Id.search_matches);

			var searchMatchesListView = searchMatches.FindViewById<ListView>(Resource.Id.search_matches_list_view);
			var cancelButton = searchMatches.FindViewById<Button>(Resource.Id.search_matches_cancel_button);
			var descriptionText = searchMatches.FindViewById<TextView>(Resource.Id.search_matches_header_description);

			ApplicationContext.Activity.RunOnUi(() =>
			{
				// A null adapter marks the first Show on this list, so handlers are attached only
				// once. Later calls only replace the adapter.
				if (searchMatchesListView.Adapter == null)
				{
					searchMatchesListView.ItemClick += (sender, e) =>
					{
						// The adapter is read when the click happens, so the handler always
						// indexes the results from the most recent Show.
						var matchesAdapter = searchMatchesListView.Adapter as SearchMatchListAdapter;
						var match = matchesAdapter.Results[e.Position];

						var cts = new System.Threading.CancellationTokenSource();

						ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
						{
							var criteria = PropertySearchCriteriaBuilder.BuildForUserQuery(match.Description);

							var searchRequestArgs = new PropertySearchRequestArgs
							{
								Criteria = criteria,
								IncludeSearchArea = true,
								SaveCriteria = false
							};

							PropertySearchCriteriaUtilities.Validate(searchRequestArgs);

							// When no current GPS location is available, the signed-in user's
							// centroid is used instead.
							var geopoint = GpsHelper.GetCurrentLocation() ?? AuthContext.SigninData.UserCentroid;
																							 
							//Essentrially replaying the same standardization we did in the previous query
							var standardizedLocation = new PropertyAddressStandardizationInputModel() { Criteria = criteria, Location = match };

							var updatedStandardizationResult = await DataSdk.PropertySearches.StandardizeUserQueryAsync(geopoint.Latitude, geopoint.Longitude, standardizedLocation, cts.Token);

							var result = PropertySearchCriteriaUtilities.UpdateSingleMatchSearchAreaPolygon(updatedStandardizationResult);

							if (executeSearch == null)
							{
								// A match with a property id above zero goes straight to property
								// details; a null id fails this test and falls through to a
								// search.
								if (match.PropertyId > 0)
								{
									var property = new PropertySearchResultView
									{
										PropertyId = match.PropertyId.Value,
										OrgId = match.OrgId,
										ListingId = match.ListingId
									};
									ApplicationContext.Activity.RunOnUi(() => PropertySearchHelper.RedirectToPropertyDetails(property, result.SingleMatch));
								}
								else
								{
									// The single-match criteria replace the local criteria and the
									// request criteria before the map search runs.
									searchRequestArgs.Criteria = criteria = result.SingleMatchCriteria;
									searchRequestArgs.RecentSearchLocation = result.SingleMatch;
									await command.SearchAsync(searchRequestArgs, CompositeFragmentType.Map, false);
								}
							}
							else
							{
								// A caller-supplied executeSearch replaces both built-in paths;
								// the standardization above still runs first.
								executeSearch(match);
							}

							ApplicationContext.Activity.RunOnUi(() => searchMatches.Visibility = ViewStates.Gone);

							// The callback runs on the background task's thread, not through
							// RunOnUi.
							searchCallback?.Invoke();
						}, cts.Token)), "Executing property search...", "Error executing property search", null, null);
					};

					cancelButton.Click += (sender, e) =>
					{
						searchMatches.Visibility = ViewStates.Gone;
					};
				}

				// A new adapter is created on every Show, carrying the new response and the
				// original query.
				searchMatchesListView.Adapter = new SearchMatchListAdapter(Resource.Layout.SearchMatchListItem, response, originalQuery);

				searchMatches.Visibility = ViewStates.Visible;

				descriptionText.Text = $"Sorry, we found several matches. Select from the results below or try another search.";
			});
		}

		/// <summary>
		/// Sets searchMatches' top padding so its content starts below view, measured from view's
		/// top edge on screen.
		/// </summary>
		public static void PositionSearchMatchesUnder(View searchMatches, View view)
		{
			var parent = new int[2];
			view.GetLocationOnScreen(parent);
			var parentY = parent[1];

			view.Measure(int.MinValue, 0);
			// The height includes view's vertical padding plus a 16dp gap.
			var height = view.MeasuredHeight + view.PaddingTop + view.PaddingBottom;
			height += ScreenHelper.DpToPixels(16);

			// Example: with view's screen y at 200, a measured height of 100, 10 pixels of padding
			// on top and bottom, and 16dp equal to 32 pixels, the top padding is 352.
			searchMatches.SetPadding(0, parentY + height, 0, 0);
		}
	}
}
