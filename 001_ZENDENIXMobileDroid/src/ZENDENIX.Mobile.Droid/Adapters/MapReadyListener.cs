/*
 * Passes the Java map-ready callback on as a .NET event, handing the GoogleMap to MapReady
 * subscribers.
 */
using Android.Gms.Maps;
using System;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class MapReadyListener : Java.Lang.Object, IOnMapReadyCallback
    {
        public EventHandler<GoogleMap> MapReady;

        public void OnMapReady(GoogleMap googleMap)
        {
            MapReady?.Invoke(this, googleMap);
        }
    }
}
