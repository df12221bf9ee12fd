/*
 * Handles taps on the property map and shows the matching details. A marker tap is checked against
 * traffic count markers first, then sticky markers (a property or a school), then regular markers
 * (a single property or a group). Each choice highlights the item through the plugin's marker
 * manager and fills a details panel or the group list in the layout. Property and group choices
 * first raise PropertySelected or PropertyGroupSelected. Data that must be fetched is loaded on a
 * background task behind a cancellable wait dialog, and the views are updated on the UI thread.
 * Opening a group saves the camera position, and closing the group list moves the camera back to
 * it and clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyMapEventManager : MapEventManagerBase
    {
        /// <summary>
        /// Subscribe to this if you want to handle the property selected event. Set the Handled property
        /// of the event argument if you want to override default behavior.
        /// </summary>
        public event EventHandler<PropertySelectedEventArgs> PropertySelected;

        /// <summary>
        /// Subscribe to this if you want to handle the property group selected event. Set the Handled property
        /// of the event argument if you want to override default behavior.
        /// </summary>
        public event EventHandler<PropertyGroupSelectedEventArgs> PropertyGroupSelected;

        /// <summary>
        /// Camera position saved just before the camera moves to a group. While it is not null the
        /// group list counts as open, and DismissGroupListOverlay moves the camera back here.
        /// </summary>
        private CameraPosition preGroupSelectedPosition;

        public PropertyMapEventManager(MapHeaderEventManagerBase header, MapFooterEventManagerBase footer) : base(header, footer)
        {
        }

        public override void AttachEvents(View layoutView, IMapPlugin plugin)
        {
            // The base events are attached before the marker handler is added here.
            base.AttachEvents(layoutView, plugin);
            AttachMarkerEvent(layoutView);
        }

        private void AttachMarkerEvent(View layoutView)
        {
            // Each call adds another subscription. Inside the handler, traffic count markers are
            // matched first, then sticky markers, then regular markers.
            plugin.AdapterBundle.Map.MarkerClick += (sender, e) =>
            {
                if (plugin == null)
                    return;

                var markerManager = plugin.MarkerManager as PropertyMapMarkerManager;

				// When no marker id matches, FirstOrDefault returns a default pair whose Key is
				// null, so the null check below means "not a traffic count marker".
				var trafficCountMarker = markerManager.TrafficCountMarkers.FirstOrDefault(m => m.Value.Id == e.Marker.Id);
                if (trafficCountMarker.Key != null)
                {
                    var trafficPoint = trafficCountMarker.Key;
                    SelectTrafficCount(layoutView, trafficPoint);
                }
                else
                {
                    //if traffic counts are enabled, dont allow other markers to be clicked
                    if ((plugin as PropertyMapPlugin).Data.TrafficCountsEnabled)
                        return;

                    // The loop does not stop at a match. Control then goes on to the regular
                    // marker lookup below, which returns early when the id is not in Markers.
                    foreach (var stickyResult in markerManager.StickyMarkers)
                    {
                        if (stickyResult.Value.Id == e.Marker.Id)
                        {
                            if (stickyResult.Key.IsProperty)
                            {
                                var sticky = stickyResult.Key.Property;
                                var point = sticky.Centroid;
                                // A zero-size rectangle at the centroid serves as the group's
                                // area. For example, a centroid at latitude 40.1 and longitude
                                // -75.2 gives West = East = -75.2 and North = South = 40.1.
                                var area = new GeoRectangleModel
                                {
                                    WestLongitude = point.Longitude,
                                    EastLongitude = point.Longitude,
                                    NorthLatitude = point.Latitude,
                                    SouthLatitude = point.Latitude
                                };

                                SelectProperty(layoutView, PropertyGroup.WithProperty(sticky, area), sticky);
                            }
                            else
                            {
                                var school = stickyResult.Key.School;
                                SelectSchool(layoutView, school);
                            }
                        }
                    }


                    // As above, a null Key means no regular marker has this id.
                    var itemMarker = markerManager.Markers.FirstOrDefault(m => m.Value.Id == e.Marker.Id);
                    if (itemMarker.Key == null)
                    {
                        return;
                    }

                    if (!itemMarker.Key.IsGroup)
                    {
                        // The marker pair is passed on so that, if the details must be fetched,
                        // the fetched property replaces the first item of this marker's group.
                        SelectProperty(layoutView, itemMarker.Key, itemMarker.Key.Property, itemMarker);
                    }
                    else
                    {
                        SelectPropertyGroup(layoutView, itemMarker.Key);
                    }
                    // SelectSchool also fills this panel, so hiding it here clears any traffic
                    // count or school details left from an earlier tap.
                    var detailsView = layoutView.FindViewById(Resource.Id.mapTrafficCountDetailsView);
                    if (detailsView != null)
                    {
                        detailsView.Visibility = ViewStates.Gone;
                    }
                }
            };
        }

        /// <summary>
        /// Closes any open group list, then raises PropertySelected and stops if a subscriber sets
        /// Handled. Otherwise it highlights the group and shows the details. When PropertyType is
        /// Unknown, the property is first loaded by its key on a background task, and the highlight
        /// and details are applied on the UI thread once the load finishes.
        /// </summary>
        public void SelectProperty(View layoutView, PropertyGroup propertyGroup, PropertySearchResultView property, KeyValuePair<PropertyGroup, Marker>? marker = null)
        {
            // If a group was open, this moves the camera back and raises PropertyGroupSelected
            // with null before the property event.
            DismissGroupListOverlay(layoutView);

            if (OnPropertySelected(property, ItemSelectedEventArgs<PropertySearchResultView>.ItemSelectedSourceContext.MapMarker))
            {
                return;
            }

            var markerManager = plugin.MarkerManager as PropertyMapMarkerManager;

            if (property.PropertyType == PropertyType.Unknown)
            {
                // The token goes to Task.Run and to the SDK request, and the source itself goes to
                // WaitForTask.
                var cts = new CancellationTokenSource();
                async Task TaskAsync()
                {
                    // Get more detailed data about property.
                    var keyModel = new PropertyKeyInputModel
                    {
                        ZipPlaceId = property.ZipPlaceId,
                        PropertyId = property.PropertyId,
                        OrgId = property.OrgId,
                        ListingId = property.ListingId
                    };

                    var searchResult = await DataSdk.PropertySearches.GetSearchResultByKeyAsync(keyModel, AuthContext.PropertyMode, cts.Token);
                    // The fetched result is turned into a new view object, so the report selection
                    // flag is saved here and copied onto it.
                    var isSelected = property.IsSelectedForReport;
                    
                    property = PropertyUtilities.ToPropertySearchResultView(searchResult);
                    property.IsSelectedForReport = isSelected;
                    
                    //Update view

                    if (marker != null)
                    {
                        // Puts the loaded property into the marker's group in place of index 0, so
                        // the group needs at least one item.
                        marker.Value.Key.Items[0] = property;
                    }

                    // TaskAsync runs on the thread pool, so view and map updates are posted to the
                    // UI thread.
                    ApplicationContext.Activity.RunOnUi(() =>
                    {
                        plugin.SetHighlight(new SearchResultView(propertyGroup));
                        markerManager.PlotHighlight();
                        ShowPropertyDetails(layoutView, property);
                    });
                }
                ApplicationContext.Activity.WaitForTask(Task.Run(TaskAsync, cts.Token).LogExceptions(), "Retrieving property...", "Error retrieving property details", cancellationTokenSource: cts);
            }
            else
            {
                plugin.SetHighlight(new SearchResultView(propertyGroup));
                markerManager.PlotHighlight();
                ShowPropertyDetails(layoutView, property);
            }
        }

        /// <summary>
        /// Selects a group and displays a list of its properties.
        /// </summary>
        public void SelectPropertyGroup(View layoutView, PropertyGroup propertyGroup)
        {
            // The Handled result is ignored, so a subscriber cannot stop the group list from
            // showing.
            OnPropertyGroupSelected(propertyGroup, ItemSelectedEventArgs<PropertyGroup>.ItemSelectedSourceContext.MapMarker);

            var markerManager = plugin.MarkerManager;
            var containerView = layoutView.FindViewById(Resource.Id.mapGroupListView);
            var listView = containerView.FindViewById<ListView>(Resource.Id.mapGroupListView_listView);
            var pagerText = containerView.FindViewById<TextView>(Resource.Id.mapGroupListView_textView);

            var loadToken = new CancellationTokenSource();

            // The highlight is applied at once, before the group's data has loaded.
            plugin.SetHighlight(new SearchResultView(propertyGroup));
            markerManager.PlotHighlight();

            // Saved before the delayed move below, so that dismissing the list can return to the
            // view the user had.
            preGroupSelectedPosition = plugin.AdapterBundle.Map.CameraPosition;
            // After 1000 ms, moves the camera so the center of the group's area sits at the top of
            // the map.
            new Handler().PostDelayed(() =>
            {
                plugin.AdapterBundle.MovementManager.ToTop(GeoUtilities.Center(propertyGroup.Area), true);
            }, 1000);

            //get results from group
            async Task TaskAsync()
            {
                // Only the first 50 items are requested. The pager text still uses the full count,
                // so a group of 120 fetches 50 rows but reads "120 properties at this location".
                var keys = propertyGroup.Items
                    .Take(50)
                    .Select(p => new PropertyKeyInputModel
                    {
                        ZipPlaceId = p.ZipPlaceId,
                        PropertyId = p.PropertyId,
                        OrgId = p.OrgId,
                        ListingId = p.ListingId
                    })
                    .ToList();
                //Call endpoint to retrieve property data for each result
                var result = await DataSdk.PropertySearches.GetSearchResultsByKeysAsync(keys, AuthContext.PropertyMode,
                    loadToken.Token);
                // A null result shows an error toast instead of the list.
                if (result != null)
                {
                    ApplicationContext.Activity.RunOnUi(() =>
                    {
                        var fullResults = new MapGroupPropertyResultsView(AuthContext.PropertyMode,
                            propertyGroup.Items, result.Select(r => r.ToPropertySearchResultView()).ToList());
                        pagerText.Text = $"{propertyGroup.Items.Count} properties at this location";
                        var adapter = new GroupPropertyListAdapter(layoutView, Resource.Layout.property_search_row,
                            (plugin as PropertyMapPlugin).Data, fullResults);
                        listView.Adapter = adapter;
                        containerView.Visibility = ViewStates.Visible;
                    });
                }
                else
                {
                    TaskActionsDroid.ToastError("Error retrieving search results");
                }
            }
            ApplicationContext.Activity.WaitForTask(Task.Run(TaskAsync, loadToken.Token).LogExceptions(), "Loading properties...", "Error retrieving search results", cancellationTokenSource: loadToken);
        }

        /// <summary>
        /// Fills the property details panel. Tapping the row opens PropertyDetailsFragment, with
        /// the property stored in the navigation data. Adding comps is allowed only while the
        /// report holds fewer than 100 properties.
        /// </summary>
        public void ShowPropertyDetails(View layoutView, PropertySearchResultView property)
        {
            var detailsView = layoutView.FindViewById(Resource.Id.mapPropertyDetailsView);

            PropertyRowHelper.PopulateRow(new PropertyRowArgs
            {
                View = detailsView,
                Property = property,
                PropertySelected = p =>
                {
                    var context = NavigationContext.Default();
                    context.Data.PutObject("zendenix:fragment_data", new PropertyDetailsFragmentBundle
                    {
                        Property = p
                    });
                    NavigationHelper.Redirect<PropertyDetailsFragment>(context);
                },
                AddCompsSource = CompositeFragmentType.Map,
                AddCompIsValid = () =>
                {
                    // For example, 99 properties in the report allows one more comp; 100 blocks
                    // it.
                    return (plugin as PropertyMapPlugin).Data.ReportConfig.State.Properties.Count < 100;
                },
                Source = "Property Map"
            });

            // Tag takes a Java object, so the shown property is wrapped to keep it with the view.
            detailsView.Tag = JavaObjectWrapper<PropertySearchResultView>.Create(property);
            detailsView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Hides the group list. If a group was open, it moves the camera back to the saved
        /// position, releases that position, and raises PropertyGroupSelected with null to signal
        /// that no group is selected.
        /// </summary>
        public void DismissGroupListOverlay(View layoutView)
        {
            layoutView.FindViewById(Resource.Id.mapGroupListView).Visibility = ViewStates.Gone;
            //Animate to the previous state if applicable
            if (preGroupSelectedPosition != null)
            {
                plugin.AdapterBundle.MovementManager.ToPosition(preGroupSelectedPosition, true);
                // The Java-backed position is disposed and then set to null right away, so it is
                // never used again and GroupIsSelected becomes false.
                preGroupSelectedPosition.Dispose();
                preGroupSelectedPosition = null;
                OnPropertyGroupSelected(null, ItemSelectedEventArgs<PropertyGroup>.ItemSelectedSourceContext.MapMarker);
            }
        }

        /// <summary>
        /// Returns true only when a subscriber sets Handled; with no subscribers it returns false.
        /// The delegate is copied to a local before the null check and the call.
        /// </summary>
        protected bool OnPropertySelected(PropertySearchResultView property, ItemSelectedEventArgs<PropertySearchResultView>.ItemSelectedSourceContext context)
        {
            var handler = PropertySelected;
            if (handler != null)
            {
                var eventArgs = new PropertySelectedEventArgs(property, context);
                handler(this, eventArgs);
                return eventArgs.Handled;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as OnPropertySelected. A null group means the group selection was cleared.
        /// </summary>
        protected bool OnPropertyGroupSelected(PropertyGroup propertyGroup, ItemSelectedEventArgs<PropertyGroup>.ItemSelectedSourceContext context)
        {
            var handler = PropertyGroupSelected;
            if (handler != null)
            {
                var eventArgs = new PropertyGroupSelectedEventArgs(propertyGroup, context);
                handler(this, eventArgs);
                return eventArgs.Handled;
            }
            return false;
        }

        /// <summary>
        /// School details go into the traffic count details panel, after any open group list is
        /// closed.
        /// </summary>
        private void SelectSchool(View layoutView, SchoolViewModel school)
        {
            var detailsView = layoutView
                .FindViewById(Resource.Id.mapTrafficCountDetailsView);
            var markerManager = plugin.MarkerManager;

            DismissGroupListOverlay(layoutView);

            plugin.SetHighlight(new SearchResultView(school));
            markerManager.PlotHighlight();
            ShowSchoolDetails(detailsView, school);
        }

        private void ShowSchoolDetails(View containerView, SchoolViewModel school)
        {
            var detailsView = containerView;

            SchoolHelper.PopulateRow(detailsView, school);

            var nextButton = detailsView.FindViewById<CachedImageView>(Resource.Id.nextButton);
            // The next button is hidden for schools; Invisible keeps its space in the row.
            nextButton.Visibility = ViewStates.Invisible;

            detailsView.Tag = JavaObjectWrapper<SchoolViewModel>.Create(school);
            detailsView.Visibility = ViewStates.Visible;
        }

        public override void SelectTrafficCount(View layoutView, TrafficPointViewModel trafficPoint)
        {
            // A null point leaves the SelectedTrafficPoint stored earlier unchanged.
            if (trafficPoint != null)
            {
                (plugin as PropertyMapPlugin).Data.SelectedTrafficPoint = trafficPoint;
            }

            base.SelectTrafficCount(layoutView, trafficPoint);
        }

        public override bool DeselectTrafficCountOrDetailsView(View layoutView, bool disableEventBubble)
        {
            // Clears the stored point. Whether a point was selected is passed on as
            // showEmptyTrafficCountDetails, so closing after a traffic point was selected passes
            // true.
            var data = (plugin as PropertyMapPlugin).Data;

            var trafficPointSelected = data.SelectedTrafficPoint != null;
            data.SelectedTrafficPoint = null;

            return DeselectTrafficCount(layoutView, disableEventBubble, trafficPointSelected);
        }

        public override bool DeselectTrafficCount(View layoutView, bool disableEventBubble, bool showEmptyTrafficCountDetails)
        {
            // Always returns true. When the base returns false, the legend's visibility is set
            // from TrafficCountsEnabled.
            if (!base.DeselectTrafficCount(layoutView, disableEventBubble, showEmptyTrafficCountDetails))
            {
                var trafficCountsEnabled = (plugin as PropertyMapPlugin).Data.TrafficCountsEnabled;
                plugin.AdapterBundle.TrafficCountDetailsManager.UpdateLegendVisibility(layoutView, trafficCountsEnabled);
            }

            return true;
        }

        protected override void AttachBlurEvents(View layoutView)
        {
            base.AttachBlurEvents(layoutView);

            // A tap on the open map raises PropertySelected with null so subscribers can clear
            // their selection. Handled is not checked here.
            plugin.AdapterBundle.Map.MapClick += (sender, e) =>
            {
                OnPropertySelected(null, ItemSelectedEventArgs<PropertySearchResultView>.ItemSelectedSourceContext.MapMarker);
            };
        }

        public override void Dispose(View layoutView)
        {
            // Releases what PropertyRowHelper set up on the property details panel.
            PropertyRowHelper.Dispose(layoutView.FindViewById(Resource.Id.mapPropertyDetailsView));
        }

        /// <summary>
        /// True from a group selection until the next DismissGroupListOverlay.
        /// </summary>
        public bool GroupIsSelected => preGroupSelectedPosition != null;
    }
}
