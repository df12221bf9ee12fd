/*
 * Defines what a map implementation offers the map screen. It can query properties by a center
 * point, a rectangle, one polygon or several polygons, and it can load or remove traffic counts.
 * It also covers paging through results, highlighting a single search result and showing progress
 * or result overlays. It exposes marker, event, actions and draw managers. The marker, actions and
 * draw managers each have a Create method, taking an adapter bundle or adapter, plus a property
 * that returns them. MapOrientationMode numbers North as 0 and User as 1.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public enum MapOrientationMode
    {
        North = 0,
        User = 1,
    }

    public interface IMapPlugin
    {
        /// <summary>
        /// The overloads differ only in the shape of the geometry. All flags default to false and
        /// the token to none, so a caller can pass just the geometry.
        /// </summary>
        void QueryByGeometry(
            GeoPointModel center,
            bool animateToMarkerBounds = false,
            bool isDrawingRequest = false,
            CancellationToken cancelToken = default);

        void QueryByGeometry(
            GeoRectangleModel rectangle,
            bool animateToMarkerBounds = false,
            bool showingOffMarket = false,
            CancellationToken cancelToken = default);

        void QueryByGeometry(
            List<GeoPointModel> polygon,
            bool animateToMarkerBounds = false,
            CancellationToken cancelToken = default);

        /// <summary>
        /// Accepts several polygons in one request, each given as a list of points.
        /// </summary>
        void QueryByGeometry(
            List<List<GeoPointModel>> polygons,
            bool animateToMarkerBounds = false,
            bool isDrawingRequest = false,
            CancellationToken cancelToken = default);

        void QueryByLowLevelGeometry(
            GeoRectangleModel rectangle,
            CancellationToken cancellationToken = default);

        void QueryNearby();

        /// <summary>
        /// The Task yields a bool, and RemoveTrafficCounts is the matching removal call.
        /// </summary>
        Task<bool> QueryTrafficCounts(
            GeoRectangleModel rectangle,
            CancellationToken cancelToken = default);

        void RemoveTrafficCounts();

        MapMarkerManagerBase CreateMarkerManager(MapAdapterBundle adapterBundle);

        MapMarkerManagerBase MarkerManager { get; }

        MapEventManagerBase EventManager { get; }

        MapActionsManagerBase CreateActionsManager(MapAdapter adapter);

        MapActionsManagerBase ActionsManager { get; }

        MapDrawManagerBase CreateDrawManager(MapAdapter adapter);

        MapDrawManagerBase DrawManager { get; }

        void ShowOverlayProgress();

        void ShowOverlayResults();

        SearchResultView GetHighlight();

        void SetHighlight(SearchResultView searchResult);

        void RemoveHighlight();

        /// <summary>
        /// IsFullyLoaded is exposed next to this paging call for callers that track whether more
        /// pages remain.
        /// </summary>
        Task LoadNextPage(CancellationToken cancellationToken = default);

        bool IsFullyLoaded { get; }

        Guid InstanceId { get; }

        List<GeoPolygonModel> GeoPolygons { get; }

        MapAdapterBundle AdapterBundle { get; set; }

        string SearchDescription { get; }
    }
}
