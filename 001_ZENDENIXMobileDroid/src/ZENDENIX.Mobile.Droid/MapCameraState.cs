/*
 * Holds a map camera position as plain numbers, with static conversions both ways to the Google
 * Maps CameraPosition type, so a camera view can be stored and restored later.
 */
using Android.Gms.Maps.Model;

namespace ZENDENIX.Mobile.Droid
{
    public class MapCameraState
    {
        public double Lat { get; set; }
        public double Long { get; set; }
        public float Zoom { get; set; }
        public float Tilt { get; set; }
        public float Bearing { get; set; }

        public static CameraPosition ToCameraPosition(MapCameraState state)
        {
            // The CameraPosition constructor takes the target, zoom, tilt and bearing in that
            // order.
            return new CameraPosition(new LatLng(state.Lat, state.Long), state.Zoom, state.Tilt, state.Bearing);
        }

        public static MapCameraState FromCameraPosition(CameraPosition position)
        {
            return new MapCameraState()
            {
                Lat = position.Target.Latitude,
                Long = position.Target.Longitude,
                Zoom = position.Zoom,
                Tilt = position.Tilt,
                Bearing = position.Bearing
            };
        }
    }
}
