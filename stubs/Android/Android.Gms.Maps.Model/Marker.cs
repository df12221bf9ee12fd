// Stand-in for Android.Gms.Maps.Model.Marker and MarkerOptions (Xamarin.GooglePlayServices.Maps).
namespace Android.Gms.Maps.Model
{
    public sealed partial class MarkerOptions : Java.Lang.Object
    {
        internal LatLng position;
        internal BitmapDescriptor icon;
        internal float anchorU = 0.5f;
        internal float anchorV = 1f;
        internal float zIndex;
        internal bool draggable;

        public MarkerOptions SetPosition(LatLng latlng)
        {
            position = latlng == null ? null : new LatLng(latlng.Latitude, latlng.Longitude);
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor value) { icon = value; return this; }
        public MarkerOptions Anchor(float u, float v) { anchorU = u; anchorV = v; return this; }
        public MarkerOptions InvokeZIndex(float value) { zIndex = value; return this; }
        public MarkerOptions Draggable(bool value) { draggable = value; return this; }
    }

    public sealed partial class Marker : Java.Lang.Object
    {
        private readonly Android.Gms.Maps.GoogleMap map;
        private LatLng position;

        internal Marker(Android.Gms.Maps.GoogleMap map, string id, MarkerOptions options)
        {
            this.map = map;
            Id = id;
            if (options.position == null)
            {
                throw new Java.Lang.IllegalArgumentException("no position set.");
            }
            position = options.position;
            // A missing icon stays null here, while the real map shows its default marker.
            Icon = options.icon;
            AnchorU = options.anchorU;
            AnchorV = options.anchorV;
            ZIndex = options.zIndex;
            Draggable = options.draggable;
        }

        public string Id { get; }

        public LatLng Position
        {
            get => new LatLng(position.Latitude, position.Longitude);
            set => position = new LatLng(value.Latitude, value.Longitude);
        }

        public BitmapDescriptor Icon { get; private set; }
        public float AnchorU { get; private set; }
        public float AnchorV { get; private set; }
        public float ZIndex { get; set; }
        public bool Draggable { get; set; }
        public bool Visible { get; set; } = true;

        public void SetIcon(BitmapDescriptor icon) { Icon = icon; }

        public void Remove() { map.RemoveObject(this); }

        public override bool Equals(object obj) => obj is Marker other && other.Id == Id && ReferenceEquals(other.map, map);
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => "Marker " + Id + " at " + position + (Icon != null ? " (" + Icon + ")" : string.Empty) + (Visible ? string.Empty : " hidden");
    }
}
