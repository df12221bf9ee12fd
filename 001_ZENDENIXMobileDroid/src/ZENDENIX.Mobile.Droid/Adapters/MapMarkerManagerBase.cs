/*
 * Draws and clears the overlays a map adapter puts on a Google Map: traffic-count markers,
 * search-area polygons, the current-location marker, a highlight circle and a parcel-boundary
 * ground overlay. Each plot method removes the previous object of its kind, builds options and
 * adds the new object through the map in adapterBundle. It then keeps the returned object in a
 * field or collection so a later plot or Dispose can remove and dispose it. Most map work is
 * posted through RunOnUi, and trafficCountMarkers is locked with Monitor around every add and
 * clear. Subclasses supply property-marker plotting, the marker count and the marker coordinates.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Java.Net;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public abstract class MapMarkerManagerBase
    {
        /// <summary>
        /// Shared bundle through which the manager reaches Map, MapView, CompassManager and
        /// CurrentLocation.
        /// </summary>
        protected MapAdapterBundle adapterBundle;
        /// <summary>
        /// One marker per traffic point, keyed by the view model; adding, clearing and the
        /// traffic-marker removal loop all run under a Monitor lock on this dictionary.
        /// </summary>
        protected readonly Dictionary<TrafficPointViewModel, Marker> trafficCountMarkers =
            new Dictionary<TrafficPointViewModel, Marker>();
        /// <summary>
        /// Circle drawn by PlotHighlight; null when nothing is highlighted, so each new highlight
        /// replaces the previous one.
        /// </summary>
        protected Circle currentMarkerHighlight;
        protected Marker currentLocationMarker;
        protected GroundOverlay currentParcelBoundaryGroundOverlay;
        protected MapIconFactory iconFactory;
        protected List<Polygon> polygons;
        /// <summary>
        /// Stays -1 until a subclass records how many properties its last plot used; paged plotting
        /// starts from this index.
        /// </summary>
        protected int pageResultIndex = -1;

        /// <summary>
        /// The icon factory is created once here and only replaced by ResetConfiguration.
        /// </summary>
        public MapMarkerManagerBase(MapAdapterBundle adapterBundle)
        {
            this.adapterBundle = adapterBundle;
            iconFactory = MapIconFactory.Create();
            polygons = new List<Polygon>();
        }

        /// <summary>
        /// Clears every existing traffic marker and then places one per point; points for which
        /// TryPlaceMarker returns false get no entry. Two equal points in the list make
        /// Dictionary.Add throw on the second one.
        /// </summary>
        public void PlotTrafficCountMarkers(List<TrafficPointViewModel> trafficPoints)
        {
            ApplicationContext.Activity.RunOnUi(() =>
                {
                    RemoveAllTrafficCountMarkers();

                    foreach (var point in trafficPoints)
                    {
                        Marker m = null;

                        if (adapterBundle.Map.TryPlaceMarker(
                            point, iconFactory, out m))
                        {
                            Monitor.Enter(trafficCountMarkers);
                            trafficCountMarkers.Add(point, m);
                            Monitor.Exit(trafficCountMarkers);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Empty hook; subclasses override it to find their own polygons and pass them to the
        /// overload below.
        /// </summary>
        public virtual void PlotSearchAreaMapPolygon()
        {
        }

        /// <summary>
        /// Does nothing at all unless the SearchResultsShowPolygons setting is true. Otherwise old
        /// polygons are always removed first, so a null list or ShowSearchAreaPolygon being false
        /// leaves the map with none. Each GeoPolygonModel becomes one polygon. Its colours come
        /// from a new PolygonParameters, so they follow the map display mode at the time of
        /// plotting.
        /// </summary>
        public void PlotSearchAreaMapPolygon(List<GeoPolygonModel> geoPolygons)
        {
            if (AuthContext.Settings.SearchResultsShowPolygons == true)
            {
                RemoveSearchAreaPolygon();

                if (ShowSearchAreaPolygon && geoPolygons != null)
                {
                    ApplicationContext.Activity.RunOnUi(() =>
                        {
                            if (adapterBundle.Map != null)
                            {
                                geoPolygons.ForEach(g =>
                                {
                                    using (var options = new PolygonOptions())
                                    {
                                        var parameters = new PolygonParameters();

                                        options
                                            .InvokeFillColor(parameters.FillColor)
                                            .InvokeStrokeColor(parameters.StrokeColor)
                                            .InvokeStrokeWidth((float)parameters.StrokeWidth);

                                        foreach (var p in g.Points)
                                        {
                                            using (var latLng = p.ToLatLng())
                                            {
                                                options.Add(latLng);
                                            }
                                        }

                                        // A polygon is added and tracked only while the map's
                                        // handle is valid; otherwise that polygon is skipped.
                                        if (adapterBundle.Map.Handle.IsValid())
                                        {
                                            polygons.Add(adapterBundle.Map.AddPolygon(options));
                                        }
                                    }

                                });
                            }
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Removes and disposes each tracked polygon whose handle is still valid. The list is
        /// cleared either way, so polygons with dead handles are dropped as well.
        /// </summary>
        public void RemoveSearchAreaPolygon()
        {
            ApplicationContext.Activity.RunOnUi(() =>
                {
                    polygons.ForEach(p =>
                    {
                        if (p.Handle.IsValid())
                        {
                            p.Remove();
                            p.Dispose();
                        }
                    });

                    polygons.Clear();
                }
            );
        }

        /// <summary>
        /// When the GPS helper returns null, the bundle keeps its previous CurrentLocation instead
        /// of being set to null.
        /// </summary>
        public void GetAndSetCurrentLocation()
        {
            var location = GpsHelper.GetCurrentLocation(false);

            if (location != null)
            {
                adapterBundle.CurrentLocation = location;
            }
        }

        /// <summary>
        /// Re-selects the icon for the existing marker: the facing variant in User orientation
        /// mode, the plain one otherwise. Does nothing when no valid marker exists.
        /// </summary>
        public void UpdateCurrentMarkerIcon()
        {
            if (currentLocationMarker != null &&
                currentLocationMarker.Handle.IsValid())
            {
                currentLocationMarker.SetIcon(
                    BitmapDescriptorFactory.FromResource(
                        adapterBundle.CompassManager.OrientationMode ==
                            MapOrientationMode.User ?
                        Resource.Drawable.ic_markerCurrentLocationFacing :
                        Resource.Drawable.ic_markerCurrentLocation)
                    );
            }
        }

        /// <summary>
        /// Replaces the current-location marker; passing null only removes it, which is how Dispose
        /// clears it.
        /// </summary>
        public void PlotCurrentLocation(GeoPointModel location)
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                // A NullReferenceException while removing the old marker is swallowed, so the new
                // marker is still placed.
                try
                {
                    if (currentLocationMarker != null &&
                    currentLocationMarker.Handle.IsValid())
                    {
                        currentLocationMarker.Remove();
                        currentLocationMarker.Dispose();
                        currentLocationMarker = null;
                    }
                }
                catch (NullReferenceException)
                {
                }

                if (location != null)
                {
                    using (var latLng = location.ToLatLng())
                    using (var options = new MarkerOptions())
                    {
                        options.SetPosition(latLng);
                        // Anchoring at (0.5, 0.5) centres the icon on the position rather than
                        // pinning its bottom edge there.
                        options.Anchor(0.5f, 0.5f);

                        using (var icon = BitmapDescriptorFactory.FromResource(
                            adapterBundle.CompassManager.OrientationMode ==
                            MapOrientationMode.User ?
                            Resource.Drawable.ic_markerCurrentLocationFacing :
                            Resource.Drawable.ic_markerCurrentLocation))
                        {
                            options.SetIcon(icon);
                            currentLocationMarker = adapterBundle.Map.AddMarker(options);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Draws a circle around point and replaces any earlier highlight; null only clears it.
        /// Nothing is posted when the map is missing.
        /// </summary>
        public void PlotHighlight(GeoPointModel point)
        {
            if (adapterBundle.Map == null)
            {
                return;
            }

            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (currentMarkerHighlight != null &&
                    currentMarkerHighlight.Handle.IsValid())
                {
                    currentMarkerHighlight.Remove();
                    currentMarkerHighlight.Dispose();
                    currentMarkerHighlight = null;
                }

                if (point != null)
                {
                    using (var options = new CircleOptions())
                    using (var latLng = point.ToLatLng())
                    {
                        options.InvokeCenter(latLng);
                        options.InvokeStrokeColor((int)Color.White);
                        options.InvokeFillColor((int)ResourceHelper.GetColor(Resource.Color.brand_main));

                        // Multiplies the distance per pixel from MapScale by a size in pixels, so
                        // the circle keeps roughly the same on-screen size at any zoom. For
                        // example, 2.27 per pixel times a 20 px dimension gives a radius of about
                        // 45.4.
                        var radius = 
                            MapScale * 
                            Application.Context.Resources.GetDimension(Resource.Dimension.marker_highlight_radius);

                        // MapScale returns 0 for an unmeasured or invalid view. In that case no
                        // circle is drawn, and the old one is already gone.
                        if (radius <= 0)
                        {
                            return;
                        }

                        options.InvokeRadius(radius);

                        if (adapterBundle.Map != null && adapterBundle.Map.Handle.IsValid())
                        {
                            currentMarkerHighlight = adapterBundle.Map.AddCircle(options);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Distance per pixel along the view's diagonal: the haversine length between the visible
        /// south-west and north-east corners, multiplied by 1000, divided by the pixel diagonal.
        /// For a 1080×1920 view the diagonal is about 2202.9 px, so a 5 km corner-to-corner span
        /// gives 5000 / 2202.9 ≈ 2.27.
        /// </summary>
        public double MapScale
        {
            get
            {
                // Returns 0 before layout or after the view's native peer is gone; callers treat 0
                // as "no scale".
                if (!adapterBundle.MapView.Handle.IsValid() ||
                    adapterBundle.MapView.Width == 0)
                {
                    return 0;
                }

                LatLngBounds bounds = adapterBundle.Map.Projection.VisibleRegion.LatLngBounds;

                LatLng southWest = bounds.Southwest;
                LatLng northEast = bounds.Northeast;

                double lenDist = (double)(GeoHelper.HaversineLength(southWest, northEast)) * 1000;

                var width = adapterBundle.MapView.MeasuredWidth;
                var height = adapterBundle.MapView.MeasuredHeight;

                double viewportDist = Math.Sqrt(Math.Pow(width, 2) + Math.Pow(height, 2));

                // Written as a negated comparison so that a zero measured size, which can occur
                // even when Width is non-zero, also yields 0.
                if (!(viewportDist > 0))
                {
                    return 0;
                }

                return lenDist / viewportDist;
            }
        }

        /// <summary>
        /// Downloads and decodes the image on the calling thread, and only then posts the overlay
        /// work. A null bitmap leaves any existing overlay in place.
        /// </summary>
        public void PlotParcelBoundaries(GeoPointModel location, string imageUrl)
        {
            var url = new URL(imageUrl);
            var bitmap = BitmapFactory.DecodeStream(url.OpenConnection().InputStream);

            if (bitmap != null)
            {
                ApplicationContext.Activity.RunOnUi(() =>
                    {
                        RemoveParcelBoundaries();

                        // The location only has to be non-null. The overlay is stretched over the
                        // camera's visible bounds at the time it runs, not placed around that
                        // point.
                        if (location != null && adapterBundle.Map.Handle.IsValid())
                        using(location.ToLatLng())
                        using (var options = new GroundOverlayOptions())
                        using (var bitmapDescriptor = BitmapDescriptorFactory.FromBitmap(bitmap))
                        {
                            options.PositionFromBounds(adapterBundle.Map.Projection.VisibleRegion.LatLngBounds);
                            options.InvokeImage(bitmapDescriptor);
                            currentParcelBoundaryGroundOverlay = adapterBundle.Map.AddGroundOverlay(options);
                            // The bitmap is disposed once the descriptor made from it has been
                            // handed to the map.
                            bitmap.Dispose();
                        }
                    }
                );
            }
        }

        public void RemoveParcelBoundaries()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                if (currentParcelBoundaryGroundOverlay != null &&
                    currentParcelBoundaryGroundOverlay.Handle.IsValid())
                {
                    currentParcelBoundaryGroundOverlay.Remove();
                    currentParcelBoundaryGroundOverlay.Dispose();
                    currentParcelBoundaryGroundOverlay = null;
                }
            });
        }

        /// <summary>
        /// The lock is held across the whole removal loop and the Clear, so no add can slip in
        /// between them.
        /// </summary>
        public void RemoveAllTrafficCountMarkers()
        {
            ApplicationContext.Activity.RunOnUi(() =>
                {
                    Monitor.Enter(trafficCountMarkers);
                    trafficCountMarkers.ForEach(m =>
                    {
                        if (m.Value.Handle.IsValid())
                        {
                            m.Value.Remove();
                            m.Value.Dispose();
                        }
                    });

                    trafficCountMarkers.Clear();
                    Monitor.Exit(trafficCountMarkers);
                }
            );
        }

        /// <summary>
        /// Markers already on the map keep their old icons until they are plotted again.
        /// </summary>
        public void ResetConfiguration()
        {
            iconFactory = MapIconFactory.Create();
        }

        /// <summary>
        /// Returns early without an activity, because every removal below is posted through
        /// ApplicationContext.Activity. Passing null to the two plot methods clears the location
        /// marker and the highlight.
        /// </summary>
        public virtual void Dispose()
        {
            if (ApplicationContext.Activity == null)
            {
                return;
            }

            RemoveAllTrafficCountMarkers();
            RemoveParcelBoundaries();
            RemoveSearchAreaPolygon();
            PlotCurrentLocation(null);
            PlotHighlight(null);
        }

        /// <summary>
        /// Haversine length from the centre of the visible bounds to their north-east corner,
        /// multiplied by 1000, which is half the visible diagonal. Returns 0 while the view has no
        /// width.
        /// </summary>
        public double MapScaleMeters
        {
            get
            {
                if (adapterBundle.MapView.Width == 0)
                {
                    return 0;
                }

                var region = this.adapterBundle.Map.Projection.VisibleRegion;
                var visibleRegion = region.LatLngBounds;
                var southWest = visibleRegion.Center;
                var northEast = visibleRegion.Northeast;

                return (double)GeoHelper.HaversineLength(southWest, northEast) * 1000;
            }
        }

        public abstract void ReplotMarkers(bool animateCameraToMarkerBounds = false);
        public abstract void PlotHighlight();

        public abstract int MarkerCount { get; }

        /// <summary>
        /// Defaults to false, so search-area polygons are drawn only after a caller turns this on.
        /// </summary>
        public bool ShowSearchAreaPolygon { get; set; }

        public Dictionary<TrafficPointViewModel, Marker> TrafficCountMarkers => trafficCountMarkers;

        public abstract List<LatLng> MarkerCoordinates { get; }
    }
}
