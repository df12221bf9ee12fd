/*
 * Builds and caches a property's location-details view. The layout is inflated once, its buttons
 * are wired, its text fields and walkability scores are filled, and a fixed map is set up with a
 * marker and a parcel-boundary overlay. Create must run first, because every other member reads
 * the bundle and view fields it sets. The nearby-listings and nearby-comps buttons run background
 * searches that either open a results map or offer to step the radius up a fixed ladder. Dispose
 * tears down the marker manager, map view and map, and drops the cached view so a later Create
 * inflates a new one.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class LocationDetailsBuilder
    {
        private PropertyDetailsAdapterBundle bundle;

        private View view;

        /// <summary>
        /// Stays null until the map-ready callback builds it, and Dispose sets it back to null, so
        /// code that runs later must check it before use.
        /// </summary>
        private PropertyMapMarkerManager markerManager;

        private TouchMapView mapView;

        private GoogleMap map;

        /// <summary>
        /// A second call returns the cached view and ignores the new bundle, so the view always
        /// shows the data from the first call.
        /// </summary>
        public View Create(PropertyDetailsAdapterBundle bundle)
        {
            if (view != null)
                return view;

            var inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);

            // Inflated with no parent, so no layout parameters from a container are applied here.
            view = inflater.Inflate(Resource.Layout.LocationDetailsDataView, null);

            // Must be set before SetupEvents and Populate, which both read it.
            this.bundle = bundle;

            SetupEvents();

            Populate();

            return view;
        }

        private void SetupEvents()
        {
            // Captured once: the directions handler uses this copy, while the other handlers read
            // bundle.Data.Property when they are clicked.
            var property = bundle.Data.Property;

            view.FindViewById<TextView>(Resource.Id.txtDirections).Click += (sender, e) =>
            {
                // When no location is returned, navigation is skipped, but the analytics event
                // below is still logged.
                var user = GpsHelper.GetCurrentLocation(true);

                if (user != null)
                    PropertyActionHelper.Navigate(user, property.Centroid, property.StreetAddress);

                ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Directions Viewed"), true);
            };

            view.FindViewById<TextView>(Resource.Id.txtVisitMap).Click += (sender, e) =>
            {
                var context = NavigationContext.Default();

                // Hands the property to the map fragment under this key, with traffic counts
                // turned on.
                context.Data.PutObject("zendenix:fragment_data", new PropertyDetailsMapFragmentBundle
                {
                    Property = bundle.Data.Property,
                    TrafficCountsEnabled = true
                });

                NavigationHelper.Redirect<PropertyDetailsMapFragment>(context);
            };

            view.FindViewById<DrawableButton>(Resource.Id.btnListingsForSale).Click += (sender, e) =>
            {
                // Runs the search only after the app's property mode matches the property's mode;
                // see CheckPropertyMode.
                CheckPropertyMode(bundle.Data.Property, () =>
                {
                    GetNearbyListings();
                });
            };

            var lblNearbyComps = view.FindViewById<DrawableButton>(Resource.Id.btnNearbyComps);

            // Shown only for residential properties that have at least one of bedrooms, bathrooms
            // or living area; a residential property with 0 bedrooms, 0 bathrooms and an empty
            // living area hides the button.
            lblNearbyComps.Visibility = property.PropertyMode == PropertyMode.Residential &&
                (property.Bedrooms > 0 || property.Bathrooms > 0 || !string.IsNullOrEmpty(property.LivingArea))
                ? ViewStates.Visible
                : ViewStates.Gone;

            lblNearbyComps.Click += (sender, e) =>
            {
                CheckPropertyMode(bundle.Data.Property, () =>
                {
                    GetNearbyComps();
                });
            };

            var btnHomeFacts = view.FindViewById<DrawableButton>(Resource.Id.btnHomeFacts);

            // Shown only for residential properties whose bundle carries HomeFacts, since the
            // report is built from that object.
            btnHomeFacts.Visibility = property.PropertyMode == PropertyMode.Residential && bundle.Data.HomeFacts != null ? ViewStates.Visible : ViewStates.Gone;

            btnHomeFacts.Click += (sender, e) =>
            {
                ReportHelper.CreateReport(bundle.Data.Property, reportType: ReportType.HomeFacts, homeFacts: bundle.Data.HomeFacts);
            };

            var legendLink = view.FindViewById<DrawableButton>(Resource.Id.btnWalkabilityLegend);

            var legendText = view.FindViewById<TextView>(Resource.Id.txtWalkabilityLegend);

            legendText.Text =
                    "This neighborhood or ZIP code is rated for walking access to general points of interest, reflected in the overall score, plus amenities (such as retail stores) and leisure (such as restaurants and parks). Other factors considered in the scores are street types, weather, public transportation and population density.";

            legendLink.Click += (sender, e) =>
            {
                // The toggle state comes from the current visibility, so each click flips it:
                // hidden text becomes visible with the expand drawable, and visible text is hidden
                // with the contract drawable.
                bool expand = legendText.Visibility == ViewStates.Gone;

                legendText.Visibility = expand ? ViewStates.Visible : ViewStates.Gone;

                legendLink.DrawableRight = expand ? Resource.Drawable.expand : Resource.Drawable.contract;
            };
        }

        /// <summary>
        /// When the app's current mode differs from the property's mode, the callback is handed to
        /// PropertyModeHelper.NotifyUpdate, so whether and when it runs depends on that helper;
        /// otherwise it runs at once.
        /// </summary>
        private void CheckPropertyMode(PropertySearchResultView property, Action callback)
        {
            if (AuthContext.PropertyMode != property.PropertyMode)
                PropertyModeHelper.NotifyUpdate(property.PropertyMode, callback);
            else
            {
                callback();
            }
        }

        private void Populate()
        {
            var locationDetails = bundle.Data.FullDetails.LocationDetails;

            // Starts the asynchronous map setup; the text fields below are filled without waiting
            // for the map.
            SetupMap();

            view.FindViewById<TextView>(Resource.Id.txtLocationFeatures).SetKeyValue("Location Features:", locationDetails.LocationFeatures);

            view.FindViewById<TextView>(Resource.Id.txtCommunityFeatures).SetKeyValue("Community Features:", locationDetails.CommunityFeatures);

            view.FindViewById<TextView>(Resource.Id.txtBuilderName).SetKeyValue("Builder Name:", locationDetails.BuilderName);

            view.FindViewById<TextView>(Resource.Id.txtDirectionsToProperty).SetKeyValue("Directions to Property:", locationDetails.DirectionsToProperty);

            view.FindViewById<TextView>(Resource.Id.txtSubdivision).SetKeyValue("Subdivision:", locationDetails.Neighborhood);

            view.FindViewById<TextView>(Resource.Id.txtAreaDescriptions).SetKeyValue("Area Description:", locationDetails.Area);

            view.FindViewById<TextView>(Resource.Id.txtFloodZone).SetKeyValue("Flood Zone:", locationDetails.FloodZoneCode);

            // The walkability block appears only when all three scores have values; with format
            // "0.#" a score of 72.46 shows as 72.5 and 80 shows as 80.
            var hasWalkabilityScores = locationDetails.WalkabilityOverallScore.HasValue &&
                locationDetails.WalkabilityAmenityScore.HasValue &&
                locationDetails.WalkabilityLeisureScore.HasValue;

            var lnoWalkability = view.FindViewById<LinearLayout>(Resource.Id.lnoWalkability);

            var txtWalkambilityValues = view.FindViewById<TextView>(Resource.Id.txtWalkabilityValues);

            lnoWalkability.Visibility = hasWalkabilityScores ? ViewStates.Visible : ViewStates.Gone;

            if (hasWalkabilityScores)
            {
                txtWalkambilityValues.Text =
                    $"Overall: {locationDetails.WalkabilityOverallScore.Value.ToString("0.#")} | Amenities: {locationDetails.WalkabilityAmenityScore.Value.ToString("0.#")} | Leisure: {locationDetails.WalkabilityLeisureScore.Value.ToString("0.#")}";
            }
        }

        private void SetupMap()
        {
            var property = bundle.Data.Property;

            var propertyLocation = property.Centroid;

            // Initializes the Maps SDK before the map view or camera factories are used.
            MapsInitializer.Initialize(ApplicationContext.Activity);

            mapView = view.FindViewById<TouchMapView>(Resource.Id.mapProperty);

            var readyListener = new MapReadyListener();

            readyListener.MapReady += (sender, map) =>
            {
                // If Dispose has already cleared mapView before the map arrives, the callback does
                // nothing.
                if (mapView == null)
                    return;

                // The listener is used for this one callback only, so it is released once the map
                // arrives.
                readyListener.Dispose();

                this.map = map;

                // With the toolbar, scrolling and zooming disabled, the camera stays fixed on the
                // property, and the parcel overlay computed once for that view stays lined up.
                map.UiSettings.MapToolbarEnabled = false;
                map.UiSettings.ScrollGesturesEnabled = false;
                map.UiSettings.ZoomGesturesEnabled = false;

                markerManager = new PropertyMapMarkerManager(new MapAdapterBundle
                {
                    Map = map,
                    MapView = mapView
                });

                // Centers on the property's centroid at zoom level 16.
                var camera = CameraUpdateFactory.NewLatLngZoom(propertyLocation.ToLatLng(), 16);

                map.MoveCamera(camera);

                camera.Dispose();

                mapView.OnResume();

                var mapIcon = MapIconFactory.Create();
                Marker marker = null;

                // Places the property's marker with the icon from MapIconFactory; only the managed
                // marker reference is disposed afterwards.
                map.TryPlaceMarker(property, false, mapIcon, false, out marker);

                marker.Dispose();

                // Must run after MoveCamera, because it reads the visible region the camera
                // produces.
                UpdateParcelBoundaries();
            };

            // The map view's OnCreate runs before GetMapAsync; the MapReady handler above fires
            // later, once the map is available.
            mapView.OnCreate(null);

            mapView.GetMapAsync(readyListener);
        }

        /// <summary>
        /// Requests a parcel-boundary image that covers exactly the visible map and plots it
        /// through the marker manager.
        /// </summary>
        private void UpdateParcelBoundaries()
        {
            // The visible bounds and pixel size are read before entering Task.Run, so the
            // background work uses only these captured values.
            var extent = map.Projection.VisibleRegion.LatLngBounds;

            var width = mapView.Width;

            var height = mapView.Height;

            TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                try
                {
                    var bounds = extent.ToGeoRectangleModel();

                    var center = extent.Center.ToGeoPointModel();

                    // Edges come from the corners: left and upper from the north-west corner,
                    // right and lower from the south-east corner.
                    var url = await ParcelBoundaryUtilities.GetImageUrl(
                        width: width,
                        height: height,
                        leftMapLongitude: bounds.NorthWestCorner().Longitude,
                        lowerMapLatitude: bounds.SouthEastCorner().Latitude,
                        rightMapLongitude: bounds.SouthEastCorner().Longitude,
                        upperMapLatitude: bounds.NorthWestCorner().Latitude,
                        ParcelBoundaryColor.BLUE);

                    // The marker manager is checked again here because Dispose may null it while
                    // the request is in flight; an empty URL plots nothing.
                    if (markerManager != null && !string.IsNullOrEmpty(url))
                        markerManager.PlotParcelBoundaries(center, url);
                }
                catch (Exception ex)
                {
                    // Errors inside the task are sent to ProcessError here rather than being
                    // thrown into LogExceptions.
                    TaskActionsDroid.ProcessError(ex);
                }
            }));
        }


        /// <summary>
        /// A null radius means the user's default search radius from settings; a retry passes the
        /// next step of the ladder.
        /// </summary>
        private void GetNearbyListings(decimal? radiusInMiles = null)
        {
            if (bundle == null)
                return;

            var property = bundle.Data.Property;

            // The same source goes to Task.Run and WaitForTask, so cancelling the loading wait
            // also cancels the search token.
            var cts = new System.Threading.CancellationTokenSource();

            async Task SearchNearbyListingsAsync()
            {
                var center = property.Centroid;

                // Writes the resolved value back into the captured parameter, so the fallback
                // below steps up from the radius actually searched.
                radiusInMiles = radiusInMiles ?? AuthContext.Settings.SearchRadiusInMiles;

                var filter = AmbientEnums.AmbientSearchIndicatorType.ForSale;

                var args = new PropertySearchRequestArgs
                {
                    Criteria = PropertySearchCriteriaBuilder.ForSearchByAmbientSearchIndicatorType(center, filter, radiusInMiles)
                };

                // Lease listings are included alongside the for-sale indicator.
                args.Criteria.IncludeTransactionTypeForLease = true;

                var response = await PropertySearchUtilities.SearchForPropertiesAsync(args, cts.Token);

                PropertySearchHelper.WarnIfTooManyResults(response);

                if (response != null && response.Results?.Any() == true)
                {
                    await RedirectToMapAsync(response, property, isCompSearch: false);
                }
                else
                {
                    // Example: a search at 2 miles with no results offers 3, and Yes calls this
                    // method again with a new search and token. At 10 miles, or any radius off the
                    // ladder such as 4, a warning is shown instead.
                    radiusInMiles = GetBiggerRadius(radiusInMiles.Value);

                    if (radiusInMiles != null)
                    {
                        var message = $"Do you want to increase your search radius to {radiusInMiles} miles?";

                        ApplicationContext.Activity.CustomDialogBuilder().Show(new NotificationArgs
                        {
                            Title = "Sorry, no properties were found",
                            Message = message,
                            PositiveButtonText = "Yes",
                            PositiveAction = () => GetNearbyListings(radiusInMiles),
                            NegativeButtonText = "No"
                        });
                    }
                    else
                    {
                        ApplicationContext.Activity.NotificationDialogBuilder().Warning(@"No nearby listings found", ToastLength.Short);
                    }
                }
            }

            // The analytics event below is logged as soon as the search starts, not when it
            // finishes.
            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(SearchNearbyListingsAsync, cts.Token)),
                "Loading nearby listings...",
                "Error retrieving nearby listings", cancellationTokenSource: cts);

            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Nearby Properties for Sale Searched"), true);
        }

        /// <summary>
        /// Same flow as GetNearbyListings, but using the comp-search endpoint with the property's
        /// IDs.
        /// </summary>
        private void GetNearbyComps(decimal? radiusInMiles = null)
        {
            var property = bundle.Data.Property;

            var cts = new System.Threading.CancellationTokenSource();

            async Task SearchNearbyCompsAsync()
            {
                var settings = AuthContext.Settings;

                radiusInMiles = radiusInMiles ?? settings.SearchRadiusInMiles;

                // Passes the app's current property mode and the settings page size, not the
                // property's own mode.
                var compSearch = await DataSdk.PropertySearches.GetCompSearchResultsAsync(property.PropertyId,
                    property.OrgId, property.ListingId, radiusInMiles.Value, settings.SearchResultsPageSize,
                    AuthContext.PropertyMode, cts.Token);

                if (compSearch != null && compSearch.Results?.Any() == true)
                {
                    // Wraps the comp result and its criteria in a search response so
                    // RedirectToMapAsync can treat both searches the same way.
                    await RedirectToMapAsync(new PropertySearchResponseView(compSearch?.Criteria, compSearch),
                        property, isCompSearch: true);
                }
                else
                {
                    radiusInMiles = GetBiggerRadius(radiusInMiles.Value);

                    if (radiusInMiles != null)
                    {
                        var message = $"Do you want to increase your search radius to {radiusInMiles} miles?";

                        ApplicationContext.Activity.CustomDialogBuilder().Show(new NotificationArgs
                        {
                            Title = "Sorry, no properties were found",
                            Message = message,
                            PositiveButtonText = "Yes",
                            PositiveAction = () => GetNearbyComps(radiusInMiles),
                            NegativeButtonText = "No"
                        });
                    }
                    else
                    {
                        ApplicationContext.Activity.NotificationDialogBuilder().Warning(@"No nearby comps found", ToastLength.Short);
                    }
                }
            }

            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(SearchNearbyCompsAsync, cts.Token)),
                "Loading nearby comps...",
                "Error retrieving nearby comps", cancellationTokenSource: cts);

            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Nearby Comps Searched"), true);
        }

        /// <summary>
        /// Ladder 0.5 → 1 → 2 → 3 → 5 → 10 miles. Decimal equality compares values, so 1.0 matches
        /// 1; 10 or any other value returns null, which ends the retry offers.
        /// </summary>
        private decimal? GetBiggerRadius(decimal radiusInMiles)
        {
            if (radiusInMiles == (decimal)0.5)
            {
                return 1;
            }
            else if (radiusInMiles == 1)
            {
                return 2;
            }
            else if (radiusInMiles == 2)
            {
                return 3;
            }
            else if (radiusInMiles == 3)
            {
                return 5;
            }
            else if (radiusInMiles == 5)
            {
                return 10;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The subject property is pinned as a sticky result, and the search's own criteria are
        /// kept so the results screen knows how they were found.
        /// </summary>
        private async Task RedirectToMapAsync(PropertySearchResponseView response, PropertySearchResultView property, bool isCompSearch)
        {
            var bundle = new PropertyResultsFragmentBundle
            {
                StickyResults = new List<SearchResultView>() { new SearchResultView(property) },
                OriginalSearchCriteria = response.Criteria,
                IsCompSearch = isCompSearch
            };

            //Update with already fetched results
            bundle.Update(response);

            // Opens the results screen with the prepared bundle.
            await RedirectPropertySearchCommand.Instance.SearchAsync(bundle);
        }

        /// <summary>
        /// Can run before the map is ready: clearing mapView here makes a later MapReady callback
        /// return early, and clearing markerManager stops a pending parcel overlay from being
        /// plotted.
        /// </summary>
        public void Dispose()
        {
            if (markerManager != null)
            {
                markerManager.Dispose();

                markerManager = null;
            }

            // Handle.IsValid skips Java objects whose native peer is already gone; OnPause and
            // OnDestroy close the map view's lifecycle before its wrapper is disposed.
            if (mapView != null && ((Java.Lang.Object)mapView).Handle.IsValid())
            {
                mapView.OnPause();
                mapView.OnDestroy();
                mapView.Dispose();
                mapView = null;
            }

            if (map != null && ((Java.Lang.Object)map).Handle.IsValid())
            {
                // Removes the marker and overlays from the map before its wrapper is released.
                map.Clear();
                map.Dispose();
                map = null;
            }

            bundle = null;

            // Clearing the cached view makes the next Create inflate and wire a new one.
            view = null;
        }
    }
}
