/*
 * Adapters that relay fragment lifecycle calls to embedded Google map and street views, which must
 * be told about create, resume, pause, save, low memory and destroy by their host.
 * SimpleFragmentLifetimeListener supplies empty defaults, so each listener overrides only the
 * hooks it needs. Every relay first checks that the view reference exists and its handle is still
 * valid, and the street view relays also wait until the view reports Created. Each view's saved
 * state is nested in the fragment's bundle under its own key. Destroy disposes the view and drops
 * the reference, so later calls do nothing.
 */
using Android.Gms.Maps;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class SimpleFragmentLifetimeListener : IFragmentLifetimeListener
    {
        /// <summary>
        /// No-op base hooks; a subclass forwards only the events its view needs.
        /// </summary>
        public virtual void OnCreate(Android.App.Fragment fragment, Bundle savedInstanceState) { }
        public virtual void OnInitialize(Android.App.Fragment fragment, Bundle savedInstanceState) { }
        public virtual void OnSaveInstanceState(Android.App.Fragment fragment, Bundle outState) { }
        public virtual void OnResume(Android.App.Fragment fragment) { }
        public virtual void OnPause(Android.App.Fragment fragment) { }
        public virtual void OnLowMemory(Android.App.Fragment fragment) { }
        public virtual void OnDestroy(Android.App.Fragment fragment) { }
    }

    public class MapViewLifetimeListener : SimpleFragmentLifetimeListener
    {
        MapView mapView;

        const string BUNDLE_KEY = "map-view-bundle";

        public MapViewLifetimeListener(MapView mapView)
        {
            this.mapView = mapView;
        }

        public override void OnInitialize(Android.App.Fragment fragment, Bundle savedInstanceState)
        {
            if (mapView != null && mapView.Handle.IsValid())
            {
                // With no saved state, or no nested bundle under BUNDLE_KEY, null is passed and
                // the map is created fresh.
                var mapViewSavedInstanceState = savedInstanceState?.GetBundle(BUNDLE_KEY);
                mapView.OnCreate(mapViewSavedInstanceState);
            }
        }

        public override void OnPause(Android.App.Fragment fragment)
        {
            if (mapView != null && mapView.Handle.IsValid())
            {
                mapView.OnPause();
            }
        }

        public override void OnSaveInstanceState(Android.App.Fragment fragment, Bundle outState)
        {
            if (mapView != null && mapView.Handle.IsValid())
            {
                // The map writes into a separate bundle, which is then stored under BUNDLE_KEY for
                // OnInitialize to read back.
                var mapViewSaveInstanceState = new Bundle(outState);
                mapView.OnSaveInstanceState(mapViewSaveInstanceState);
                outState.PutBundle(BUNDLE_KEY, mapViewSaveInstanceState);
            }
        }

        public override void OnLowMemory(Android.App.Fragment fragment)
        {
            if (mapView != null && mapView.Handle.IsValid())
            {
                mapView.OnLowMemory();
            }
        }

        public override void OnResume(Android.App.Fragment fragment)
        {
            if (mapView != null && mapView.Handle.IsValid())
            {
                mapView.OnResume();
            }
        }

        public override void OnDestroy(Android.App.Fragment fragment)
        {
            if (mapView != null && mapView.Handle.IsValid())
            {
                mapView.OnDestroy();
                mapView.Dispose();
                // Clearing the field makes every later hook fail the null check and skip the
                // disposed view.
                mapView = null;
            }
        }
    }

    public class StreetViewLifetimeListener : SimpleFragmentLifetimeListener
    {
        TouchStreetView streetView;

        const string BUNDLE_KEY = "street-view-bundle";

        public StreetViewLifetimeListener(TouchStreetView streetView)
        {
            this.streetView = streetView;
        }

        public override void OnInitialize(Android.App.Fragment fragment, Bundle savedInstanceState)
        {
            if (streetView != null && streetView.Handle.IsValid())
            {
                var streetViewSavedInstanceState = savedInstanceState?.GetBundle(BUNDLE_KEY);
                // Unlike the other street view hooks, this one has no Created check; those later
                // hooks are skipped until Created is true.
                streetView.Create(streetViewSavedInstanceState);
            }
        }

        public override void OnResume(Android.App.Fragment fragment)
        {
            if (streetView != null && streetView.Handle.IsValid() && streetView.Created)
            {
                streetView.OnResume();
            }
        }

        public override void OnPause(Android.App.Fragment fragment)
        {
            if (streetView != null && streetView.Handle.IsValid() && streetView.Created)
            {
                streetView.OnPause();
            }
        }

        public override void OnSaveInstanceState(Android.App.Fragment fragment, Bundle outState)
        {
            if (streetView != null && streetView.Handle.IsValid() && streetView.Created)
            {
                var streetViewSaveInstanceState = new Bundle(outState);
                streetView.OnSaveInstanceState(streetViewSaveInstanceState);
                // Uses the same nesting as the map listener, under the street view's own key.
                outState.PutBundle(BUNDLE_KEY, streetViewSaveInstanceState);
            }
        }

        public override void OnLowMemory(Android.App.Fragment fragment)
        {
            if (streetView != null && streetView.Handle.IsValid() && streetView.Created)
            {
                streetView.OnLowMemory();
            }
        }

        public override void OnDestroy(Android.App.Fragment fragment)
        {
            if (streetView != null && streetView.Handle.IsValid() && streetView.Created)
            {
                streetView.OnDestroy();
                streetView.Dispose();
                // Dropping the reference turns all later hooks into no-ops.
                streetView = null;
            }
        }
    }
}
