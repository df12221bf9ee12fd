// Stand-in for Android.Gms.Maps.Model.ITileProvider and UrlTileProvider (Xamarin.GooglePlayServices.Maps).
namespace Android.Gms.Maps.Model
{
    public partial interface ITileProvider : Android.Runtime.IJavaObject
    {
    }

    public abstract partial class UrlTileProvider : Java.Lang.Object, ITileProvider
    {
        protected UrlTileProvider(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// The stub has no GetTile method; the real provider downloads the image at this URL.
        /// </summary>
        public abstract Java.Net.URL GetTileUrl(int x, int y, int zoom);
    }
}
