/*
 * Keeps one map marker per school in the current results, keyed by the school view model, and
 * plots, replaces and removes them on the UI thread. Every change to the dictionary happens inside
 * a lock on it. Each school's plotting step is posted to the UI thread on its own and first
 * removes any marker held for an equal school. Whole-list replots clear all markers first. The
 * highlight marker follows the highlighted school's centroid, or the highlight's own centroid when
 * it has no school.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolMapMarkerManager : MapMarkerManagerBase
    {
        /// <summary>
        /// Markers removed from the map are also disposed before their entry is dropped.
        /// </summary>
        private readonly Dictionary<SchoolViewModel, Marker> markers = new Dictionary<SchoolViewModel, Marker>();
        /// <summary>
        /// Taken from the bundle once, at construction; a later change of plugin on the bundle is
        /// not picked up.
        /// </summary>
        private SchoolMapPlugin plugin;
        public SchoolMapMarkerManager(MapAdapterBundle adapterBundle) : base(adapterBundle)
        {
            plugin = adapterBundle.Plugin as SchoolMapPlugin;
        }

        public void PlotMarkers(List<SchoolViewModel> schools, bool animateCameraToBounds = false, bool showingOffMarket = false)
        {
            var index = 0;
            schools.ForEach(school =>
            {
                ApplicationContext.Activity.RunOnUi(() =>
                {
                    lock (this.markers)
                    {
                        // Matches by Equals, so a school equal to one already plotted replaces its
                        // old marker instead of hitting a duplicate key on Add.
                        var existingMarker = this.markers.FirstOrDefault(m => ((SchoolViewModel)m.Key).Equals(school));
                        if (!existingMarker.Equals(default(KeyValuePair<SchoolViewModel, Marker>)))
                        {
                            existingMarker.Value.Remove();
                            existingMarker.Value.Dispose();
                            this.markers.Remove(existingMarker.Key);
                        }
                    }

                    Marker marker = null;
                    // The traffic-count flag is passed to marker placement; when placement fails,
                    // no entry is added.
                    if (adapterBundle.Map.TryPlaceMarker(school, iconFactory, plugin.Data.TrafficCountsEnabled, out marker))
                    {
                        lock (this.markers)
                        {
                            this.markers.Add(school, marker);
                        }
                    }

                    // The camera animates once, from the step whose shared index has reached the
                    // last school.
                    if (index == schools.Count - 1 && animateCameraToBounds)
                    {
                        this.adapterBundle.MovementManager.AnimateToBounds();
                    }

                    index++;
                });
            });
        }
        
        /// <summary>
        /// With clearExisting, all markers and the highlight are removed before plotting; otherwise
        /// the schools are merged into the existing set.
        /// </summary>
        public void UpdateMarkers(List<SchoolViewModel> schools, bool clearExisting = true, bool animateCameraToBounds = false)
        {
            if (clearExisting)
            {
                RemoveAllMarkers();
                plugin.RemoveHighlight();
            }

            this.PlotMarkers(schools, animateCameraToBounds);
        }

        public void PlotMarkersPaged(bool animateCameraToMarkerBounds = false)
        {
            // Starts one past pageResultIndex, capped at ItemCount, and plots up to ItemCount. For
            // example, index 9 with 25 items plots results 10 through 24.
            var pageStart = (int)Math.Min(this.pageResultIndex + 1, plugin.SearchResponse.ItemCount);
            var size = plugin.SearchResponse.ItemCount - pageStart;
            var markersInPage = plugin.SearchResponse.Results.GetRange(pageStart, size);
            this.PlotMarkers(markersInPage, animateCameraToMarkerBounds);
        }

        public override void ReplotMarkers(bool animateCameraToMarkerBounds = false)
        {
            RemoveAllMarkers();
            this.PlotMarkers(plugin.SearchResponse.Results, animateCameraToMarkerBounds);
        }

        public override void PlotSearchAreaMapPolygon()
        {
            if (plugin.SearchResponse?.SearchArea != null)
            {
                PlotSearchAreaMapPolygon(this.plugin.GeoPolygons);
            }
        }
        private void RemoveAllMarkers()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                lock (this.markers)
                {
                    // Markers whose native handle is no longer valid are skipped for removal, but
                    // every entry is still cleared.
                    this.markers.ForEach(m =>
                    {
                        if (m.Value.Handle.IsValid())
                        {
                            m.Value.Remove();
                            m.Value.Dispose();
                        }
                    });

                    this.markers.Clear();
                }
            });
        }

        public override void PlotHighlight()
        {
            var highlight = this.plugin.GetHighlight();
            // A school highlight uses the school's centroid, any other highlight its own centroid;
            // no highlight plots nothing.
            if (highlight != null)
                this.PlotHighlight(highlight.School != null ? highlight.School.Centroid : highlight.Centroid);
        }

        public override void Dispose()
        {
            base.Dispose();
            this.RemoveAllMarkers();
        }

        /// <summary>
        /// Exposes the live dictionary, not a copy.
        /// </summary>
        public Dictionary<SchoolViewModel, Marker> Markers { get { return this.markers; } }

        public override int MarkerCount
        {
            get
            {
                if (this.markers == null)
                {
                    return 0;
                }
                return this.markers.Count;
            }
        }
        public override List<LatLng> MarkerCoordinates
        {
            get
            {
                // Builds a fresh list of the current marker positions on each read.
                var list = new List<LatLng>();
                this.Markers.Values.ForEach(m => list.Add(m.Position));
                return list;
            }
        }

    }
}
