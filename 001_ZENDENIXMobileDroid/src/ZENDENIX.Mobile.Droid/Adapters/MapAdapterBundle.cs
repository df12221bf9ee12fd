/*
 * Shared holder passed among the map adapter and its managers, giving each of them the plugin, the
 * views, the GoogleMap, the current location and the other managers.
 */
using System;
using Android.Gms.Maps;
using Android.Views;
using ZENDENIX.Mobile.Shared.Sdk;
namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapAdapterBundle
    {
        public MapChangeStateManager ChangeStateManager { get; set; }
        public MapMovementManager MovementManager { get; set; }
        public IMapPlugin Plugin { get; set; }
        /// <summary>
        /// Not stored here; it reflects whatever marker manager the plugin currently holds.
        /// </summary>
        public MapMarkerManagerBase MarkerManager => Plugin.MarkerManager;
        public MapCompassManager CompassManager { get; set; }
        public TrafficCountDetailsManager TrafficCountDetailsManager { get; set; }
        public View LayoutView { get; set; }
        public TouchMapView MapView { get; set; }
        public GoogleMap Map { get; set; }
        public GeoPointModel CurrentLocation { get; set; }
        public EventHandler MapReady { get; set; }
    }
}
