/*
 * Turns a drawn point or drawn polygons on the tablet ambient map into a property search shown on
 * the tablet composite results screen. QueryForDrawnGeometry clears the drawing polygon and runs
 * the supplied query at once. The two action builders create that query as a navigation. It lays
 * out map, list, property-details and traffic-count fragments and passes the search criteria as
 * fragment data under a fixed key.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class TabletAmbientMapDrawManager : PropertyMapDrawManager
    {
        public TabletAmbientMapDrawManager(MapAdapter adapter) : base(adapter)
        {
        }

        /// <summary>
        /// The drawnPolygons argument is not used here, because the query action already holds its
        /// geometry. The default token can never be cancelled.
        /// </summary>
        protected override void QueryForDrawnGeometry(List<GeoPolygonModel> drawnPolygons, Action<CancellationToken> drawnRequestQuery)
        {
            RemoveDrawingPolygon();
            drawnRequestQuery(default(CancellationToken));
        }

        protected override Action<CancellationToken> GetDrawnPointRequestQueryAction(GeoPointModel point)
        {
            Action<CancellationToken> action = _ =>
            {
                // A radius search around the single drawn point. Everything after this line is the
                // same composition as in the polygon action below.
                var criteria = PropertySearchCriteriaBuilder.BuildForSearchByRadius(point);
                var context = new CompositionContext(Resource.Layout.TabletCompositeResults);
                context.AddFragment<TabletPropertyMapFragment>(Resource.Id.map_fragment);
                context.AddFragment<TabletPropertyListFragment>(Resource.Id.search_results_fragment);
                context.AddFragment<TabletPropertyDetailsFragment>(Resource.Id.property_details_fragment);
                context.AddFragment<TabletTrafficCountDetailsFragment>(Resource.Id.traffic_count_details_fragment);
                var navContext = NavigationContext.Default();
                navContext.Data.PutObject("zendenix:fragment_data", new PropertyResultsFragmentBundle { OriginalSearchCriteria = criteria });
                NavigationHelper.Redirect<TabletPropertyResultsCompositeFragment, PropertyResultsFragmentBundle>(context, navContext);
            };
            return action;
        }

        protected override Action<CancellationToken> GetDrawnPolygonsRequestQueryAction(List<List<GeoPointModel>> polygons)
        {
            Action<CancellationToken> action = _ =>
            {
                // Builds area-search criteria from all drawn polygons. Only this line differs from
                // the point action, so any change to the fragment layout or the data key must be
                // made in both.
                var criteria = PropertySearchCriteriaBuilder.BuildForSearchBySearchArea(polygons);
                var context = new CompositionContext(Resource.Layout.TabletCompositeResults);
                context.AddFragment<TabletPropertyMapFragment>(Resource.Id.map_fragment);
                context.AddFragment<TabletPropertyListFragment>(Resource.Id.search_results_fragment);
                context.AddFragment<TabletPropertyDetailsFragment>(Resource.Id.property_details_fragment);
                context.AddFragment<TabletTrafficCountDetailsFragment>(Resource.Id.traffic_count_details_fragment);
                var navContext = NavigationContext.Default();
                navContext.Data.PutObject("zendenix:fragment_data", new PropertyResultsFragmentBundle { OriginalSearchCriteria = criteria });
                NavigationHelper.Redirect<TabletPropertyResultsCompositeFragment, PropertyResultsFragmentBundle>(context, navContext);
            };
            return action;
        }
    }
}
