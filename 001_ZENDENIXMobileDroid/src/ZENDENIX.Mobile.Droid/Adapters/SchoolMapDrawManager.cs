/*
 * Stores the drawn polygons on the school plugin's search response, creating its search area first
 * when missing, before the base draw manager plots the search area.
 */
using Android.Gms.Maps;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolMapDrawManager : MapDrawManagerBase
    {
        public SchoolMapDrawManager(MapAdapter adapter) : base(adapter)
        {
        }

        protected override void UpdatePolygons(List<GeoPolygonModel> drawnPolygons)
        {
            var sPlugin = adapterBundle.Plugin as SchoolMapPlugin;

            if (sPlugin.SearchResponse.SearchArea == null)
                sPlugin.SearchResponse.SearchArea = new SchoolSearchAreaViewModel();

            sPlugin.SearchResponse.SearchArea.SearchAreaMapPolygons = drawnPolygons;
        }
    }
}
