// Stand-in for Android.Gms.Maps.GoogleMap and UiSettings (Xamarin.GooglePlayServices.Maps).
// The map keeps its markers, shapes, overlays and camera. Camera moves end at once and raise
// CameraChange/CameraIdle through the UI queue; the host raises the touch events with the Raise* methods.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public sealed partial class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        // The view size used when the map's view has none (a phone screen in portrait).
        public const int DefaultViewportWidth = 1080;
        public const int DefaultViewportHeight = 1920;

        private readonly object sync = new object();
        private readonly MapView owner;
        private readonly List<Marker> markers = new List<Marker>();
        private readonly List<Circle> circles = new List<Circle>();
        private readonly List<Polyline> polylines = new List<Polyline>();
        private readonly List<Polygon> polygons = new List<Polygon>();
        private readonly List<GroundOverlay> groundOverlays = new List<GroundOverlay>();
        private CameraPosition camera = new CameraPosition(new LatLng(0, 0), Mercator.MinZoom, 0f, 0f);
        private int nextMarker;
        private int nextShape;

        internal GoogleMap(MapView owner)
        {
            this.owner = owner;
        }

        // The map most recently handed to an IOnMapReadyCallback (for the host).
        public static GoogleMap Last { get; internal set; }

        public int MapType { get; set; } = MapTypeNormal;
        public bool TrafficEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();

        public CameraPosition CameraPosition
        {
            get
            {
                lock (sync)
                {
                    return camera;
                }
            }
        }

        public int ViewportWidth => owner != null && owner.Width > 0 ? owner.Width : DefaultViewportWidth;
        public int ViewportHeight => owner != null && owner.Height > 0 ? owner.Height : DefaultViewportHeight;

        public Projection Projection => new Projection(CameraPosition, ViewportWidth, ViewportHeight);

        public IList<Marker> Markers { get { lock (sync) { return markers.ToArray(); } } }
        public IList<Circle> Circles { get { lock (sync) { return circles.ToArray(); } } }
        public IList<Polyline> Polylines { get { lock (sync) { return polylines.ToArray(); } } }
        public IList<Polygon> Polygons { get { lock (sync) { return polygons.ToArray(); } } }
        public IList<GroundOverlay> GroundOverlays { get { lock (sync) { return groundOverlays.ToArray(); } } }

        public event EventHandler<CameraChangeEventArgs> CameraChange;
        public event EventHandler CameraIdle;
        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<MarkerDragEndEventArgs> MarkerDragEnd;
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public Marker AddMarker(MarkerOptions options)
        {
            lock (sync)
            {
                var marker = new Marker(this, "m" + nextMarker++, options);
                markers.Add(marker);
                return marker;
            }
        }

        public Circle AddCircle(CircleOptions options)
        {
            lock (sync)
            {
                var circle = new Circle(this, "ci" + nextShape++, options);
                circles.Add(circle);
                return circle;
            }
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            lock (sync)
            {
                var polyline = new Polyline(this, "pl" + nextShape++, options);
                polylines.Add(polyline);
                return polyline;
            }
        }

        public Polygon AddPolygon(PolygonOptions options)
        {
            lock (sync)
            {
                var polygon = new Polygon(this, "pg" + nextShape++, options);
                polygons.Add(polygon);
                return polygon;
            }
        }

        public GroundOverlay AddGroundOverlay(GroundOverlayOptions options)
        {
            lock (sync)
            {
                var overlay = new GroundOverlay(this, "go" + nextShape++, options);
                groundOverlays.Add(overlay);
                return overlay;
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                markers.Clear();
                circles.Clear();
                polylines.Clear();
                polygons.Clear();
                groundOverlays.Clear();
            }
        }

        internal void RemoveObject(Java.Lang.Object item)
        {
            lock (sync)
            {
                switch (item)
                {
                    case Marker marker: markers.Remove(marker); break;
                    case Circle circle: circles.Remove(circle); break;
                    case Polyline polyline: polylines.Remove(polyline); break;
                    case Polygon polygon: polygons.Remove(polygon); break;
                    case GroundOverlay overlay: groundOverlays.Remove(overlay); break;
                }
            }
        }

        /// <summary>
        /// This can be called from any thread here, while the library requires its map calls on the
        /// main thread.
        /// </summary>
        public void MoveCamera(CameraUpdate update)
        {
            if (update == null)
            {
                throw new ArgumentNullException(nameof(update));
            }
            var width = ViewportWidth;
            var height = ViewportHeight;
            CameraPosition position;
            lock (sync)
            {
                camera = update.ApplyTo(camera, width, height);
                position = camera;
            }
            // Each move posts one CameraChange and then one CameraIdle, after the camera has
            // already changed. The library can raise change events many times while a move runs.
            Android.OS.UiQueue.Post(() => RaiseCameraMoved(position));
        }

        public void AnimateCamera(CameraUpdate update)
        {
            AnimateCamera(update, 0, null);
        }

        /// <summary>
        /// The stub ignores durationMs and ends the move at once. OnFinish is posted after the
        /// camera events, and OnCancel is never called. The library animates over the duration and
        /// calls OnCancel when the animation is interrupted.
        /// </summary>
        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            MoveCamera(update);
            if (callback != null)
            {
                Android.OS.UiQueue.Post(callback.OnFinish);
            }
        }

        private void RaiseCameraMoved(CameraPosition position)
        {
            CameraChange?.Invoke(this, new CameraChangeEventArgs(position));
            CameraIdle?.Invoke(this, EventArgs.Empty);
        }

        // Host: a tap on the map where no marker is.
        public void RaiseMapClick(LatLng point)
        {
            MapClick?.Invoke(this, new MapClickEventArgs(new LatLng(point.Latitude, point.Longitude)));
        }

        // Host: a tap on the marker at this index of Markers. Unhandled taps centre the camera on the marker.
        public bool RaiseMarkerClick(int index) => RaiseMarkerClick(MarkerAt(index));

        public bool RaiseMarkerClick(Marker marker)
        {
            var handler = MarkerClick;
            var handled = false;
            if (handler != null)
            {
                var args = new MarkerClickEventArgs(true, marker);
                handler(this, args);
                handled = args.Handled;
            }
            if (!handled)
            {
                // This only centres the camera, while the library's default for an unhandled
                // marker tap also opens the marker's info window.
                AnimateCamera(CameraUpdateFactory.NewLatLng(marker.Position));
            }
            return handled;
        }

        // Host: the draggable marker at this index was dragged to a new position.
        public void RaiseMarkerDragEnd(int index, LatLng position)
        {
            var marker = MarkerAt(index);
            if (!marker.Draggable)
            {
                throw new InvalidOperationException("Marker " + marker.Id + " is not draggable.");
            }
            marker.Position = position;
            MarkerDragEnd?.Invoke(this, new MarkerDragEndEventArgs(marker));
        }

        // Host: a tap on the info window of the marker at this index.
        public void RaiseInfoWindowClick(int index)
        {
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(MarkerAt(index)));
        }

        private Marker MarkerAt(int index)
        {
            lock (sync)
            {
                if (index < 0 || index >= markers.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), "The map has " + markers.Count + " markers.");
                }
                return markers[index];
            }
        }

        public partial interface ICancelableCallback : Android.Runtime.IJavaObject
        {
            void OnCancel();
            void OnFinish();
        }

        public partial class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position) { Position = position; }
            public CameraPosition Position { get; }
        }

        public partial class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }
            public LatLng Point { get; }
        }

        public partial class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }
            public Marker Marker { get; }
        }

        public partial class MarkerDragEndEventArgs : EventArgs
        {
            public MarkerDragEndEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public partial class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }
    }

    public sealed partial class UiSettings : Java.Lang.Object
    {
        public bool ScrollGesturesEnabled { get; set; } = true;
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool MapToolbarEnabled { get; set; } = true;
    }
}
