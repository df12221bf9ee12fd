/*
 * Reports the camera target a touch gesture moved the map to, without treating programmatic camera
 * moves as user moves. DispatchTouchEvent records the camera target when a finger goes down and
 * marks the gesture as active. When the finger lifts, or later when the camera goes idle with no
 * finger down, CheckCameraMoved compares the current target with the recorded one and raises
 * TouchCameraMoved. The map reference comes only from TouchMapReadyCallback, which wraps the
 * caller's ready callback in GetMapAsync and subscribes OnCameraIdle first. With
 * DisableCustomGetMapAsync set, map stays null and TouchCameraMoved never fires.
 */
using System;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A map view that reports the user's touches: <see cref="MapTouched"/> for each touch, <see cref="DrawingPointCreated"/> instead while
    /// drawing mode is on (the map does not move then), and <see cref="TouchCameraMoved"/> when a touch has moved the camera.
    /// </summary>
    public class TouchMapView : MapView
    {
        /// <summary>
        /// Set only by TouchMapReadyCallback. While it is null, touchStartTarget is recorded as
        /// null, so CheckCameraMoved returns early.
        /// </summary>
        private GoogleMap map;
        /// <summary>
        /// Camera target at the start of the current or last gesture; null means no move is
        /// pending. After a move is reported, it becomes the new baseline so the same move is not
        /// reported twice.
        /// </summary>
        private LatLng touchStartTarget;
        /// <summary>
        /// True from Down until Up or Cancel, so OnCameraIdle waits while a finger still holds the
        /// map.
        /// </summary>
        private bool touching;

        /// <summary>
        /// Needed by Xamarin.Android to wrap a Java object that already exists.
        /// </summary>
        protected TouchMapView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public TouchMapView(Context context) : base(context)
        { }

        public TouchMapView(Context context, IAttributeSet attrs) : base(context, attrs)
        { }

        public TouchMapView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        { }

        public event EventHandler<MotionEvent> MapTouched;
        public event EventHandler<MotionEvent> DrawingPointCreated;
        public event EventHandler<GeoPointModel> TouchCameraMoved;

        public bool IsDrawingModeEnabled { get; set; }

        /// <summary>
        /// When set, <see cref="GetMapAsync"/> hands the map over as a plain map view does, without following the camera after touches.
        /// </summary>
        public bool DisableCustomGetMapAsync { get; set; }

        public override void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (DisableCustomGetMapAsync)
            {
                base.GetMapAsync(callback);
                return;
            }

            base.GetMapAsync(new TouchMapReadyCallback(this, callback));
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    // Stops a scrolling parent from taking over the gesture mid-pan; released
                    // again on Up or Cancel.
                    Parent?.RequestDisallowInterceptTouchEvent(true);
                    touching = true;
                    touchStartTarget = map?.CameraPosition?.Target;
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    Parent?.RequestDisallowInterceptTouchEvent(false);
                    touching = false;
                    // Catches a move that is already finished at release; a fling still animating
                    // is caught later by OnCameraIdle, since touching is now false.
                    CheckCameraMoved();
                    break;
            }

            // The Down and Up bookkeeping above still runs in drawing mode. Here the event never
            // reaches the map, so it cannot pan, and returning true claims the gesture.
            if (IsDrawingModeEnabled)
            {
                DrawingPointCreated?.Invoke(this, e);
                return true;
            }

            MapTouched?.Invoke(this, e);

            try
            {
                // An IllegalArgumentException from the map's own dispatch is swallowed and the
                // event counts as handled.
                return base.DispatchTouchEvent(e);
            }
            catch (IllegalArgumentException)
            {
                return true;
            }
        }

        private void OnCameraIdle(object sender, EventArgs e)
        {
            // For example, a fling released at target A: Up finds the camera still near A, and the
            // idle after the animation reports the final target.
            if (!touching)
            {
                CheckCameraMoved();
                // Cleared so later idles after programmatic camera moves have no start target to
                // compare with and are not reported.
                touchStartTarget = null;
            }
        }

        private void CheckCameraMoved()
        {
            var target = map?.CameraPosition?.Target;
            // For example, start (10, 20) and current (10, 20) report nothing, while current (10,
            // 21) reports (10, 21).
            if (touchStartTarget == null || target == null || target.Equals(touchStartTarget))
            {
                return;
            }

            touchStartTarget = target;
            TouchCameraMoved?.Invoke(this, target.ToGeoPointModel());
        }

        private class TouchMapReadyCallback : Java.Lang.Object, IOnMapReadyCallback
        {
            private readonly TouchMapView view;
            private readonly IOnMapReadyCallback callback;

            public TouchMapReadyCallback(TouchMapView view, IOnMapReadyCallback callback)
            {
                this.view = view;
                this.callback = callback;
            }

            public void OnMapReady(GoogleMap googleMap)
            {
                // Compares references, so a repeated GetMapAsync with the same map does not
                // subscribe twice. A new map moves the subscription off the old one.
                if (view.map != googleMap)
                {
                    if (view.map != null)
                    {
                        view.map.CameraIdle -= view.OnCameraIdle;
                    }

                    view.map = googleMap;
                    googleMap.CameraIdle += view.OnCameraIdle;
                }

                // The caller's callback runs after the idle handler is attached, whether or not
                // the map changed.
                callback.OnMapReady(googleMap);
            }
        }
    }
}
