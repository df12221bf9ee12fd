// Stand-in for Android.Gms.Maps.Model.BitmapDescriptor and BitmapDescriptorFactory (Xamarin.GooglePlayServices.Maps).
// Nothing is decoded: a descriptor remembers the resource id or the bitmap it was made from.
namespace Android.Gms.Maps.Model
{
    public sealed partial class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId, Android.Graphics.Bitmap bitmap)
        {
            ResourceId = resourceId;
            Bitmap = bitmap;
        }

        public int ResourceId { get; }
        public Android.Graphics.Bitmap Bitmap { get; }

        public override string ToString() => Bitmap != null ? "bitmap" : "resource " + ResourceId;
    }

    public sealed partial class BitmapDescriptorFactory : Java.Lang.Object
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId, null);

        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image)
        {
            if (image == null)
            {
                throw new System.ArgumentNullException(nameof(image));
            }
            return new BitmapDescriptor(0, image);
        }
    }
}
