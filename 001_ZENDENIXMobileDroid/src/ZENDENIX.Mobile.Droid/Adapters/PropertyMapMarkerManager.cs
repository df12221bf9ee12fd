/*
 * Plots property search results as markers, one per PropertyGroup produced by
 * MapUtilities.GetGroupedList, plus "sticky" results kept in a separate list. UpdateMarkers,
 * ReplotMarkers and PlotMarkersPaged all end in PlotMarkers. PlotMarkers merges each new group
 * with an equal existing one, posts one UI action per group, and then rebuilds the sticky markers.
 * The markers dictionary is shared between these posted actions and the removal methods, so each
 * access is wrapped in a Monitor lock. pageResultIndex records how many properties the last plot
 * received, and paging continues from that index.
 */
using Android.Gms.Maps.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyMapMarkerManager : MapMarkerManagerBase
    {
        /// <summary>
        /// Current group markers, keyed by PropertyGroup; lookups, adds and removals take a Monitor
        /// lock on this dictionary.
        /// </summary>
        private readonly Dictionary<PropertyGroup, Marker> markers =
            new Dictionary<PropertyGroup, Marker>();
        /// <summary>
        /// Cast with as, so it is null when the bundle holds a different plugin type.
        /// </summary>
        private PropertyMapPlugin plugin;
        /// <summary>
        /// Markers for sticky results, held apart from grouped markers; MarkerCount ignores them.
        /// </summary>
        private List<KeyValuePair<SearchResultView, Marker>> stickyMarkers;

        public PropertyMapMarkerManager(
            MapAdapterBundle adapterBundle) : base(adapterBundle)
        {
            plugin = adapterBundle.Plugin as PropertyMapPlugin;
            stickyMarkers = new List<KeyValuePair<SearchResultView, Marker>>();
        }

        public void PlotMarkers(
            List<PropertySearchResultView> properties,
            bool animateCameraToBounds = false,
            bool showingOffMarket = false)
        {
            // A sticky property is filtered out of the list so it is not drawn as both a normal
            // marker and a sticky one.
            var stickyResults = plugin.Data.StickyResults;
            var stickyPropertyResult = stickyResults.FirstOrDefault(r => r.IsProperty);

            if (stickyPropertyResult != null)
            {
                properties = properties.Where(
                    p => p.PropertyId != stickyPropertyResult.Property.PropertyId).ToList();
            }

            var groupedProperties = MapUtilities.GetGroupedList(properties);

            // When showing off-market results, only the first 200 groups are plotted.
            if (showingOffMarket)
            {
                groupedProperties = groupedProperties.Take(200).ToList();
            }

            groupedProperties.ForEach(g => 
                ApplicationContext.Activity.RunOnUi(() =>
                {
                    Monitor.Enter(markers);
                    var matchingGroup = markers.FirstOrDefault(m => m.Key.Equals(g));
                    Monitor.Exit(markers);

                    // Merges an existing equal group into the new one. If the old group held A and
                    // B and the new one holds B and C, the new group ends up with B, C and A. The
                    // old marker is then removed so a single marker represents all three.
                    if (matchingGroup.Key != null)
                    {
                        var newItems = matchingGroup.Key.Items
                            .Where(i => !g.Items.Contains(i));
                        g.Items.AddRange(newItems);
                    }

                    if (matchingGroup.Key != null)
                    {
                        matchingGroup.Value.Remove();
                        matchingGroup.Value.Dispose();
                        Monitor.Enter(markers);
                        markers.Remove(matchingGroup.Key);
                        Monitor.Exit(markers);
                    }

                    Marker m;

                    // A one-item group is placed through the single-property overload; larger
                    // groups use the group overload.
                    if (g.Items.Count == 1
                        ? adapterBundle.Map.TryPlaceMarker(g.Property, false, iconFactory, plugin.Data.TrafficCountsEnabled, out m)
                        : adapterBundle.Map.TryPlaceMarker(g, iconFactory, plugin.Data.TrafficCountsEnabled, out m))
                    {
                        Monitor.Enter(markers);
                        markers.Add(g, m);
                        Monitor.Exit(markers);
                    }
                }
            ));

            // Sticky markers are torn down and rebuilt on every plot. Each is hidden while traffic
            // counts are enabled. A sticky property result also becomes the plugin's highlight and
            // gets a highlight circle.
            ApplicationContext.Activity.RunOnUi(() => 
                { 
                    foreach (var s in stickyMarkers)
                    {
                        if (s.Value != null && s.Value.Handle.IsValid())
                        {
                            s.Value.Remove();
                            s.Value.Dispose();
                        }
                    }

                    stickyMarkers.Clear();

                    foreach (var result in stickyResults)
                    {
                        Marker m = null;

                        adapterBundle.Map.TryPlaceMarker(
                            result, iconFactory, plugin.Data.TrafficCountsEnabled, out m);

                        if (m != null)
                        {
                            var kvp = new KeyValuePair<SearchResultView, Marker>(result, m);
                            stickyMarkers.Add(kvp);
                            m.Visible = !plugin.Data.TrafficCountsEnabled;

                            if (result.IsProperty)
                            {
                                plugin.SetHighlight(result);
                                PlotHighlight();
                            }
                        }
                    }
                }
            );

            // Counts the list after the sticky property was filtered out; for example, 50 results
            // including the sticky one record 49. A null list records 0.
            pageResultIndex = properties?.Count ?? 0;

            if (animateCameraToBounds)
            {
                adapterBundle.MovementManager.AnimateToBounds(showingOffMarket);
            }
        }

        /// <summary>
        /// With clearExisting, all group markers and the highlight are removed first. Without it,
        /// new groups are merged into equal existing ones by PlotMarkers.
        /// </summary>
        public void UpdateMarkers(
            List<PropertySearchResultView> properties,
            bool clearExisting = true,
            bool animateCameraToBounds = false,
            bool showingOffMarket = false)
        {
            if (clearExisting == true)
            {
                RemoveAllPropertyMarkers();                
                plugin.RemoveHighlight();
            }

            PlotMarkers(properties, animateCameraToBounds, showingOffMarket);
        }

        /// <summary>
        /// Plots from the last recorded index to the end of the response, with the start clamped to
        /// ItemCount. With 120 items and an index of 50, this plots GetRange(50, 70).
        /// </summary>
        public void PlotMarkersPaged(bool animateCameraToMarkerBounds = false)
        {
            var start = Math.Min(pageResultIndex, plugin.SearchResponse.ItemCount);
            var count = plugin.SearchResponse.ItemCount - start;
            var range = plugin.SearchResponse.Properties.GetRange(start, count);

            PlotMarkers(range, animateCameraToMarkerBounds);
        }

        public override void ReplotMarkers(bool animateCameraToMarkerBounds = false)
        {
            RemoveAllPropertyMarkers();
            PlotMarkers(
                plugin.SearchResponse.Properties, 
                animateCameraToBounds: animateCameraToMarkerBounds);
        }

        /// <summary>
        /// Passes the response's polygons to the base overload. If any part of the chain is null,
        /// nothing happens, and existing polygons are not removed either.
        /// </summary>
        public override void PlotSearchAreaMapPolygon()
        {
            var response = plugin.SearchResponse;

            if (response?.Criteria?.SearchArea?.SearchAreaMapPolygons != null)
            {
                PlotSearchAreaMapPolygon(response.Criteria.SearchArea.SearchAreaMapPolygons);
            }
        }

        /// <summary>
        /// Removes only grouped markers; sticky markers are left on the map.
        /// </summary>
        public void RemoveAllPropertyMarkers()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                Monitor.Enter(markers);
                markers.ForEach(m =>
                {
                    if (m.Value.Handle.IsValid())
                    {
                        m.Value.Remove();
                        m.Value.Dispose();
                    }
                });

                markers.Clear();
                Monitor.Exit(markers);
            });
        }

        /// <summary>
        /// Iterates over a copy so entries can be removed from markers during the loop. Off-market
        /// entries whose handle is already invalid stay in the dictionary.
        /// </summary>
        public void RemoveAllOffMarketMarkers()
        {
            ApplicationContext.Activity.RunOnUi(() =>
            {
                Monitor.Enter(markers);
                Dictionary<PropertyGroup, Marker> currentMarkers = 
                    new Dictionary<PropertyGroup, Marker>(markers);
                List<KeyValuePair<PropertyGroup, Marker>> offMarketMarkers = 
                    OffMarketMarkers;

                foreach(KeyValuePair<PropertyGroup, Marker> group in currentMarkers)
                {
                    if(offMarketMarkers.Contains(group))
                    {
                        if (group.Value.Handle.IsValid())
                        {
                            group.Value.Remove();
                            group.Value.Dispose();
                            markers.Remove(group.Key);
                        }
                    }                    
                }

                Monitor.Exit(markers);
            });
        }

        /// <summary>
        /// Draws a circle at the plugin's highlighted result's centroid. When there is none, the
        /// existing circle is left as it is.
        /// </summary>
        public override void PlotHighlight()
        {
            var highlight = plugin.GetHighlight();

            if (highlight != null)
            {
                PlotHighlight(highlight.Centroid);
            }
        }

        /// <summary>
        /// Removes base overlays, then grouped markers, then sticky markers. The stickyMarkers list
        /// itself is not cleared.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            RemoveAllPropertyMarkers();

            if (stickyMarkers.Any())
            {
                foreach (var m in stickyMarkers)
                {
                    if (m.Value != null && m.Value.Handle.IsValid())
                    {
                        m.Value.Remove();
                        m.Value.Dispose();
                    }
                }
            }
        }

        public Dictionary<PropertyGroup, Marker> Markers => markers;

        /// <summary>
        /// Groups in which every item shows the NotForSale icon. A group with no items also
        /// matches, because Exists returns false for it.
        /// </summary>
        private List<KeyValuePair<PropertyGroup, Marker>> OffMarketMarkers =>
            Markers.Where(m => 
                !m.Key.Items.Exists(p => p.PropertyStatusIcon != PropertyStatusIcon.NotForSale))
                .ToList();

        public override int MarkerCount => Markers?.Count ?? 0;

        public List<KeyValuePair<SearchResultView, Marker>> StickyMarkers => stickyMarkers;

        /// <summary>
        /// Grouped marker positions come first, followed by sticky marker positions, so this list
        /// can be longer than MarkerCount.
        /// </summary>
        public override List<LatLng> MarkerCoordinates
        {
            get
            {
                var list = new List<LatLng>();

                Markers.Values.ForEach(m => list.Add(m.Position));

                if (stickyMarkers.Any())
                {
                    foreach (var s in StickyMarkers)
                    {
                        list.Add(s.Value.Position);
                    }
                }

                return list;
            }
        }
    }
}
