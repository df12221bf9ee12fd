/*
 * Runs school and district searches behind a wait dialog and routes the outcome to the results
 * screen, a place or district chooser, or a no-results dialog. A nearby search resolves a location
 * and builds a radius request. An area search standardizes free text into a place, asks the user
 * to choose when several places match, and then looks up either schools or districts for that
 * place. SearchForSchools copies the level flags and school name from the args onto the request.
 * When it gets results, it stores a bundle in the navigation data and redirects to a phone or
 * tablet layout. Each operation creates its own cancellation source and passes it to both the wait
 * dialog and the SDK call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Task = System.Threading.Tasks.Task;

namespace ZENDENIX.Mobile.Droid
{
    public static class SchoolSearchHelper
    {
        /// <summary>
        /// Uses args.Location when set, else the current GPS fix; if neither exists, no search
        /// runs. RadiusInMiles must have a value, since .Value is read directly.
        /// </summary>
        public static void SearchNearby(SchoolSearchArgs args)
        {
            var cts = new System.Threading.CancellationTokenSource();
            // The work runs on a background task while the wait dialog shows the progress text and
            // receives the error text and the cancellation source.
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(() =>
            {
                var location = args.Location ?? GpsHelper.GetCurrentLocation(true);
                if (location != null)
                {
                    var request = SchoolSearchRequestUtilities.ForNearbySearch(location, args.RadiusInMiles.Value);

                    SearchForSchools(args, request);
                }
            })), "Getting location...", "Error getting location", cancellationTokenSource: cts);
        }


        public static void SearchInArea(SchoolSearchArgs args, bool isSchoolSearch)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var activity = ApplicationContext.Activity;
            // Called by the match chooser: the picked place runs the same place search that a
            // single automatic match would.
            Action<LocationModel> callback = (match) =>
            {
                var request = SchoolSearchRequestUtilities.ForSearchByPlace(args.SearchQuery, match.PlaceId.Value);
                SearchInArea(args, request, isSchoolSearch);
            };

            activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(
              async () =>
              {
                  // Coordinates are passed to query standardization; when GpsHelper returns no
                  // location, the signed-in user's centroid is used instead.
                  var currentLocation = GpsHelper.GetCurrentLocation(false) ??
                                        AuthContext.SigninData.UserCentroid;

                  var search = await DataSdk.SchoolSearches.StandardizeUserQueryForSchoolsAsync(
                      args.SearchQuery, currentLocation.Latitude,
                      currentLocation.Longitude, cts.Token);
                  if (search != null)
                  {
                      // Resolution order: a direct place id is used first. Otherwise exactly one
                      // candidate place is used as-is, zero shows a message, and two or more open
                      // the chooser listing each place's unambiguous description.
                      if (search.PlaceId.HasValue)
                      {
                          var request = SchoolSearchRequestUtilities.ForSearchByPlace(args.SearchQuery,
                                search.PlaceId.Value);
                          SearchInArea(args, request, isSchoolSearch);
                      }
                      else if (search.Places.Count == 1)
                      {
                          var request = SchoolSearchRequestUtilities.ForSearchByPlace(args.SearchQuery,
                                search.Places[0].PlaceId.Value);
                          SearchInArea(args, request, isSchoolSearch);
                      }
                      else if (search.Places.Count == 0)
                      {
                          activity.NotificationDialogBuilder().Ok(Resource.Drawable.icon_info, "No matches found for that geography. Please try another search.");
                      }
                      else
                      {
                          var results = new PropertyAddressStandardizationResultModel
                          {
                              Matches = search.Places.Select(p => new LocationModel
                              {
                                  Description = p.AsUnambiguousString,
                                  PlaceId = p.PlaceId,
                              }).ToList()
                          };

                          SearchMatchesHelper.Show(args.LayoutView,
                              args.SearchQuery,
                              results,
                              null,
                              callback);
                      }
                  }
                  else
                  {
                      TaskActionsDroid.ToastError("Failed to retrieve search results");
                  }
              }, cts.Token)), "Searching area...", "Error retrieving search results", cancellationTokenSource: cts);
        }

        /// <summary>
        /// Used when a resolved combined result is picked, skipping standardization; its
        /// description becomes the query text.
        /// </summary>
        public static void SearchInArea(SchoolSearchArgs args, CombinedSearchResultView search, bool isSchoolSearch)
        {
            var request = SchoolSearchRequestUtilities.ForSearchByPlace(search.Description, search.Location.PlaceId.Value);
            SearchInArea(args, request, isSchoolSearch);
        }

        /// <summary>
        /// The same place request goes either to the school search or to the district lookup,
        /// depending on isSchoolSearch.
        /// </summary>
        private static void SearchInArea(SchoolSearchArgs args, SchoolSearchInputModel request, bool isSchoolSearch)
        {
            if (isSchoolSearch)
            {
                SearchForSchools(args, request);
            }
            else
            {
                SearchForDistricts(args, request);
            }
        }

        public static void SearchForSchools(SchoolSearchArgs args, SchoolSearchInputModel request)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var activity = ApplicationContext.Activity;
            activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                // Criteria start from defaults when absent. The mode, level flags and school name
                // from the args then overwrite them on every call.
                if (request.UserEnteredCriteria == null) request.UserEnteredCriteria = SchoolSearchCriteriaUtilities.Default();

                request.UserEnteredCriteria.PropertyMode = AuthContext.PropertyMode;
                request.UserEnteredCriteria.IncludeElementarySchools = args.IncludeElementarySchools;
                request.UserEnteredCriteria.IncludeMiddleSchools = args.IncludeMiddleSchools;
                request.UserEnteredCriteria.IncludeHighSchools = args.IncludeHighSchools;
                request.UserEnteredCriteria.SchoolName = args.SchoolName;

                var result = await DataSdk.SchoolSearches.SearchForSchoolsAsync(request, cts.Token);
                // Navigation and dialogs run on the UI thread. A null response, a null list and an
                // empty list all lead to the no-schools dialog.
                activity.RunOnUi(() =>
                {
                    if (result != null && result.Results != null && result.Results.Any())
                    {
                        RedirectToSchoolMap(request, new PagingSchoolSearchResponse(new SchoolSearchResponseView(result)));
                    }
                    else
                    {
                        NoSchoolsFound(args, request);
                    }
                });
            }, cts.Token)), "Searching schools...", "Error retrieving schools", cancellationTokenSource: cts);
        }

        private static void NoSchoolsFound(SchoolSearchArgs args, SchoolSearchInputModel request)
        {
            var activity = ApplicationContext.Activity;
            var inflater = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);

            // True only when the search area's first address detail is a user-defined circle; any
            // other request gets radius 0 and the plain message.
            var isWithinRadius = request.UserEnteredCriteria != null &&
                                 request.UserEnteredCriteria.SearchArea != null &&
                                 request.UserEnteredCriteria.SearchArea.AddressDetails != null &&
                                 request.UserEnteredCriteria.SearchArea.AddressDetails.Any() &&
                                 request.UserEnteredCriteria.SearchArea.AddressDetails.First().AddressType ==
                                 AddressType.UserDefinedCircle;

            var radius = isWithinRadius
                ? request.UserEnteredCriteria.SearchArea.AddressDetails[0].RadiusInMiles.Value
                : 0m;

            // Expand options appear only for a 5-mile circle. For example, radius 5 offers 15 and
            // 25 miles, and each reruns SearchNearby with the same args and the larger radius. Any
            // other radius, or a place search, shows only a hint.
            if (isWithinRadius && radius == 5m)
            {
                var notificationArgs = new NotificationArgs
                {
                    ImageResourceId = Resource.Drawable.icon_info,
                    Title = "No schools found",
                    Message = "Expand search by:",
                    NegativeButtonText = "Cancel"
                };

                var layout = notificationArgs.PositiveActionsContentView = inflater.Inflate(Resource.Layout.notification_positive_content_button_row, null);

                layout.FindViewById<Button>(Resource.Id.notification_action_button_1).Click += (sender, e) =>
                {
                    args.RadiusInMiles = radius + 10;
                    SearchNearby(args);
                    // The dialog closes after the new search starts; the chosen radius stays on
                    // the shared args object.
                    notificationArgs.CustomDialogListener.Dismiss();
                };

                layout.FindViewById<Button>(Resource.Id.notification_action_button_2).Click += (sender, e) =>
                {
                    args.RadiusInMiles = radius + 20;
                    SearchNearby(args);
                    notificationArgs.CustomDialogListener.Dismiss();
                };

                activity.CustomDialogBuilder().Show(notificationArgs);
            }
            else
            {
                // If a school name was entered, the message suggests searching without it;
                // otherwise it suggests a different area.
                activity.CustomDialogBuilder().Show(new NotificationArgs
                {
                    ImageResourceId = Resource.Drawable.icon_info,
                    Title = "No schools found",
                    Message = args.SchoolName.Length == 0 ? "Please try a different area" : "Try your search without a School name",
                    HidePositiveButton = true,
                });
            }
        }

        private static void SearchForDistricts(SchoolSearchArgs args, SchoolSearchInputModel request)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var activity = ApplicationContext.Activity;
            activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                // Districts are looked up by the request's place id, which must have a value here.
                var result = await DataSdk.Schools.GetSchoolDistrictsAsync(request.PlaceId.Value, cts.Token);
                if (result != null && result.Any())
                {
                    // A single district replaces the request's place id and goes straight to the
                    // school search. Several districts go to the caller's DisplayDistricts
                    // callback; if that callback is not set, nothing is shown.
                    if (result.Count == 1)
                    {
                        request.PlaceId = result.First().PlaceId;
                        SearchForSchools(args, request);
                    }
                    else
                    {
                        activity.RunOnUi(() =>
                        {
                            if (args.DisplayDistricts != null)
                            {
                                args.DisplayDistricts(request, result);
                            }
                        });
                    }
                }
                else
                {
                    activity.CustomDialogBuilder().Show(new NotificationArgs
                    {
                        ImageResourceId = Resource.Drawable.icon_info,
                        Title = "No school districts found",
                        Message = "Please try a different area",
                        HidePositiveButton = true,
                        HideNegativeButton = true
                    });
                }
            }, cts.Token)), "Searching districts...", "Error retrieving school districts", cancellationTokenSource: cts);
        }

        private static void RedirectToSchoolMap(SchoolSearchInputModel request, PagingSchoolSearchResponse response)
        {
            // The response and the original request travel together in a bundle stored in the
            // navigation data under a fixed key before the redirect.
            var nav = NavigationContext.Default();

            var schoolResultBundle = new SchoolResultsFragmentBundle
            {
                SearchResponse = response,
                OriginalSearchCriteria = request
            };

            nav.Data.PutObject("zendenix:fragment_data", schoolResultBundle);

            // Phones get the single map fragment. Tablets get a composite layout with map, list,
            // school details and traffic count details fragments, each placed in its own
            // container.
            if (!ScreenHelper.IsTablet)
            {
                NavigationHelper.Redirect<SchoolMapFragment>(nav);
            }
            else
            {
                var layout = new CompositionContext(Resource.Layout.composite_school_results_fragment);

                layout.AddFragment<TabletSchoolMapFragment>(Resource.Id.fragment_map);
                layout.AddFragment<TabletSchoolListFragment>(Resource.Id.fragment_list);
                layout.AddFragment<TabletSchoolDetailsFragment>(Resource.Id.fragment_property_details);
                layout.AddFragment<TabletTrafficCountDetailsFragment>(Resource.Id.fragment_traffic_count_details);

                NavigationHelper.Redirect<TabletSchoolResultsCompositeFragment, SchoolResultsFragmentBundle>(layout, nav);
            }
        }

    }

    /// <summary>
    /// Inputs for one search flow: the query or location, the radius, the level flags and the
    /// school name, plus the view and the callback used to show place matches or district choices.
    /// </summary>
    public class SchoolSearchArgs
    {
        public View LayoutView { get; set; }

        public string SearchQuery { get; set; }

        public decimal? RadiusInMiles { get; set; }

        public GeoPointModel Location { get; set; }

        public bool IncludeElementarySchools { get; set; }

        public bool IncludeMiddleSchools { get; set; }

        public bool IncludeHighSchools { get; set; }

        public string SchoolName { get; set; }

        public Action<SchoolSearchInputModel, List<SchoolDistrictViewModel>> DisplayDistricts { get; set; }
    }
}
