/*
 * Stores the polygons drawn on a property map as the search area of the current search criteria,
 * creating the search area object first when the criteria has none.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PropertyMapDrawManager : MapDrawManagerBase
    {
        public PropertyMapDrawManager(MapAdapter adapter) : base(adapter)
        {
        }

        protected override void UpdatePolygons(List<GeoPolygonModel> drawnPolygons)
        {
            var plugin = adapterBundle.Plugin as PropertyMapPlugin;
            if (plugin.SearchResponse.Criteria.SearchArea == null)
            {
                plugin.SearchResponse.Criteria.SearchArea = new SearchAreaModel();
            }

            // Replaces the list rather than merging, so earlier polygons are dropped.
            plugin.SearchResponse.Criteria.SearchArea.SearchAreaMapPolygons = drawnPolygons;
        }
    }
}
