// Stand-in for Android.Gms.Maps.StreetViewPanorama, StreetViewPanoramaView and
// IOnStreetViewPanoramaReadyCallback (Xamarin.GooglePlayServices.Maps). No imagery: a panorama is
// found at the position asked for, and the change listener hears of it through the UI queue.
using System;
using System.Globalization;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Gms.Maps
{
    public partial interface IOnStreetViewPanoramaReadyCallback : IJavaObject
    {
        void OnStreetViewPanoramaReady(StreetViewPanorama panorama);
    }

    public sealed partial class StreetViewPanorama : Java.Lang.Object
    {
        private IOnStreetViewPanoramaChangeListener changeListener;

        internal StreetViewPanorama() { }

        public StreetViewPanoramaLocation Location { get; private set; }
        public StreetViewPanoramaCamera PanoramaCamera { get; private set; } = new StreetViewPanoramaCamera(0f, 0f, 0f);
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool PanningGesturesEnabled { get; set; } = true;
        public bool UserNavigationEnabled { get; set; } = true;
        public bool StreetNamesEnabled { get; set; } = true;

        public void SetOnStreetViewPanoramaChangeListener(IOnStreetViewPanoramaChangeListener listener)
        {
            changeListener = listener;
        }

        /// <summary>
        /// The stub ignores radius and always finds a panorama. The library gives the change
        /// listener a null location when no panorama lies within the radius.
        /// </summary>
        public void SetPosition(LatLng position, int radius)
        {
            var panoId = string.Format(CultureInfo.InvariantCulture, "{0:F6},{1:F6}", position.Latitude, position.Longitude);
            var location = new StreetViewPanoramaLocation(new LatLng(position.Latitude, position.Longitude), panoId);
            Location = location;
            UiQueue.Post(() => changeListener?.OnStreetViewPanoramaChange(location));
        }

        /// <summary>
        /// The stub ignores duration and sets the camera at once, with no animation.
        /// </summary>
        public void AnimateTo(StreetViewPanoramaCamera camera, long duration)
        {
            PanoramaCamera = camera;
        }

        public partial interface IOnStreetViewPanoramaChangeListener : IJavaObject
        {
            void OnStreetViewPanoramaChange(StreetViewPanoramaLocation location);
        }
    }

    public partial class StreetViewPanoramaView : Android.Widget.FrameLayout
    {
        private readonly object sync = new object();
        private StreetViewPanorama panorama;

        public StreetViewPanoramaView(Context context) : base(context) { }
        public StreetViewPanoramaView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public StreetViewPanoramaView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected StreetViewPanoramaView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public StreetViewPanorama Panorama
        {
            get
            {
                lock (sync)
                {
                    return panorama ??= new StreetViewPanorama();
                }
            }
        }

        /// <summary>
        /// As in MapView, these do nothing here, so the panorama is handed out without the
        /// lifecycle being forwarded.
        /// </summary>
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroy() { }
        public virtual void OnLowMemory() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }

        public virtual void GetStreetViewPanoramaAsync(IOnStreetViewPanoramaReadyCallback callback)
        {
            var value = Panorama;
            UiQueue.Post(() => callback.OnStreetViewPanoramaReady(value));
        }
    }
}
