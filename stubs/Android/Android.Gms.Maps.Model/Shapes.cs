// Stand-in for Android.Gms.Maps.Model Circle, Polyline, Polygon, GroundOverlay and their options (Xamarin.GooglePlayServices.Maps).
using System.Collections.Generic;
using System.Linq;

namespace Android.Gms.Maps.Model
{
    public sealed partial class CircleOptions : Java.Lang.Object
    {
        internal LatLng center;
        internal double radius;
        internal int fillColor;
        internal int strokeColor = unchecked((int)0xFF000000);
        internal float strokeWidth = 10f;

        public CircleOptions InvokeCenter(LatLng value) { center = value == null ? null : new LatLng(value.Latitude, value.Longitude); return this; }
        public CircleOptions InvokeRadius(double value) { radius = value; return this; }
        public CircleOptions InvokeFillColor(int value) { fillColor = value; return this; }
        public CircleOptions InvokeStrokeColor(int value) { strokeColor = value; return this; }
        public CircleOptions InvokeStrokeWidth(float value) { strokeWidth = value; return this; }
    }

    public sealed partial class Circle : Java.Lang.Object
    {
        private readonly Android.Gms.Maps.GoogleMap map;

        internal Circle(Android.Gms.Maps.GoogleMap map, string id, CircleOptions options)
        {
            this.map = map;
            Id = id;
            Center = options.center;
            Radius = options.radius;
            FillColor = options.fillColor;
            StrokeColor = options.strokeColor;
            StrokeWidth = options.strokeWidth;
        }

        public string Id { get; }
        public LatLng Center { get; set; }
        public double Radius { get; set; }
        public int FillColor { get; set; }
        public int StrokeColor { get; set; }
        public float StrokeWidth { get; set; }

        public void Remove() { map.RemoveObject(this); }

        public override string ToString() => "Circle " + Id + " at " + Center + " radius " + Radius + " m";
    }

    public sealed partial class PolylineOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> points = new List<LatLng>();
        internal int color = unchecked((int)0xFF000000);
        internal float width = 10f;

        public PolylineOptions Add(LatLng point) { points.Add(new LatLng(point.Latitude, point.Longitude)); return this; }
        public PolylineOptions InvokeColor(int value) { color = value; return this; }
        public PolylineOptions InvokeWidth(float value) { width = value; return this; }
    }

    public sealed partial class Polyline : Java.Lang.Object
    {
        private readonly Android.Gms.Maps.GoogleMap map;
        private List<LatLng> points;

        internal Polyline(Android.Gms.Maps.GoogleMap map, string id, PolylineOptions options)
        {
            this.map = map;
            Id = id;
            points = new List<LatLng>(options.points);
            Color = options.color;
            Width = options.width;
        }

        public string Id { get; }

        public IList<LatLng> Points
        {
            get => points.Select(p => new LatLng(p.Latitude, p.Longitude)).ToList();
            set => points = value == null ? new List<LatLng>() : value.Select(p => new LatLng(p.Latitude, p.Longitude)).ToList();
        }

        public int Color { get; set; }
        public float Width { get; set; }

        public void Remove() { map.RemoveObject(this); }

        public override string ToString() => "Polyline " + Id + " (" + points.Count + " points)";
    }

    public sealed partial class PolygonOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> points = new List<LatLng>();
        internal int fillColor;
        internal int strokeColor = unchecked((int)0xFF000000);
        internal float strokeWidth = 10f;

        public PolygonOptions Add(LatLng point) { points.Add(new LatLng(point.Latitude, point.Longitude)); return this; }
        public PolygonOptions InvokeFillColor(int value) { fillColor = value; return this; }
        public PolygonOptions InvokeStrokeColor(int value) { strokeColor = value; return this; }
        public PolygonOptions InvokeStrokeWidth(float value) { strokeWidth = value; return this; }
    }

    public sealed partial class Polygon : Java.Lang.Object
    {
        private readonly Android.Gms.Maps.GoogleMap map;
        private List<LatLng> points;

        internal Polygon(Android.Gms.Maps.GoogleMap map, string id, PolygonOptions options)
        {
            this.map = map;
            Id = id;
            points = new List<LatLng>(options.points);
            FillColor = options.fillColor;
            StrokeColor = options.strokeColor;
            StrokeWidth = options.strokeWidth;
        }

        public string Id { get; }

        public IList<LatLng> Points
        {
            get => points.Select(p => new LatLng(p.Latitude, p.Longitude)).ToList();
            set => points = value == null ? new List<LatLng>() : value.Select(p => new LatLng(p.Latitude, p.Longitude)).ToList();
        }

        public int FillColor { get; set; }
        public int StrokeColor { get; set; }
        public float StrokeWidth { get; set; }

        public void Remove() { map.RemoveObject(this); }

        public override string ToString() => "Polygon " + Id + " (" + points.Count + " points)";
    }

    public sealed partial class GroundOverlayOptions : Java.Lang.Object
    {
        internal LatLngBounds bounds;
        internal BitmapDescriptor image;

        public GroundOverlayOptions PositionFromBounds(LatLngBounds value) { bounds = value; return this; }
        public GroundOverlayOptions InvokeImage(BitmapDescriptor value) { image = value; return this; }
    }

    public sealed partial class GroundOverlay : Java.Lang.Object
    {
        private readonly Android.Gms.Maps.GoogleMap map;

        /// <summary>
        /// The stub does not check for a missing image or bounds, while the library's
        /// AddGroundOverlay throws IllegalArgumentException when either is unspecified.
        /// </summary>
        internal GroundOverlay(Android.Gms.Maps.GoogleMap map, string id, GroundOverlayOptions options)
        {
            this.map = map;
            Id = id;
            Bounds = options.bounds;
            Image = options.image;
        }

        public string Id { get; }
        public LatLngBounds Bounds { get; }
        public BitmapDescriptor Image { get; }

        public void Remove() { map.RemoveObject(this); }

        public override string ToString() => "GroundOverlay " + Id + " " + Bounds;
    }
}
