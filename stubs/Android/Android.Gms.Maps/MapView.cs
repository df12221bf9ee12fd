// Stand-in for Android.Gms.Maps.MapView, IOnMapReadyCallback and MapsInitializer (Xamarin.GooglePlayServices.Maps).
// The view owns one GoogleMap; GetMapAsync hands it to the callback through the UI queue.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Gms.Maps
{
    public partial interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public partial class MapView : Android.Widget.FrameLayout
    {
        private readonly object sync = new object();
        private GoogleMap map;

        // A map fills the screen: it is laid out at the size its map's viewport assumes.
        public MapView(Context context) : base(context) { Fill(); }
        public MapView(Context context, IAttributeSet attrs) : base(context, attrs) { Fill(); }
        public MapView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Fill(); }

        private void Fill() => Layout(0, 0, GoogleMap.DefaultViewportWidth, GoogleMap.DefaultViewportHeight);
        protected MapView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public GoogleMap Map
        {
            get
            {
                lock (sync)
                {
                    return map ??= new GoogleMap(this);
                }
            }
        }

        /// <summary>
        /// These lifecycle calls do nothing, so GetMapAsync delivers a map even if OnCreate was
        /// never forwarded. The library's view needs its lifecycle forwarded before the map is
        /// ready.
        /// </summary>
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroy() { }
        public virtual void OnLowMemory() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }

        public virtual void GetMapAsync(IOnMapReadyCallback callback)
        {
            var googleMap = Map;
            UiQueue.Post(() =>
            {
                GoogleMap.Last = googleMap;
                callback.OnMapReady(googleMap);
            });
        }
    }

    public sealed partial class MapsInitializer : Java.Lang.Object
    {
        /// <summary>
        /// This always reports Success, while the library returns a failure code when Google Play
        /// services is missing or unusable.
        /// </summary>
        public static int Initialize(Context context) => Android.Gms.Common.ConnectionResult.Success;
    }
}
