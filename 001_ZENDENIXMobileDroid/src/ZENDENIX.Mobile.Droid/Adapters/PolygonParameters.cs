/*
 * Chooses polygon colours from the map display mode: Hybrid uses the plain fill and stroke
 * resources, and any other mode uses their satellite variants. The stroke width is fixed at 15.
 * All values are read once, when the object is constructed.
 */
using Android.Gms.Maps.Model;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PolygonParameters
    {
        public PolygonParameters()
        {
            var isSketch = ZENDENIX.Mobile.Shared.AuthContext.Settings.MapDisplayMode == CommonEnums.MapType.Hybrid;
            FillColor = (int)ResourceHelper.GetColor(isSketch ? Resource.Color.map_polygon_fill : Resource.Color.map_polygon_fill_satellite);
            StrokeColor = (int)ResourceHelper.GetColor(isSketch ? Resource.Color.map_polygon_stroke : Resource.Color.map_polygon_stroke_satellite);
            StrokeWidth = 15;
        }

        public int FillColor { get; private set; }
        public int StrokeColor { get; private set; }
        public int StrokeWidth { get; private set; }
    }
}
