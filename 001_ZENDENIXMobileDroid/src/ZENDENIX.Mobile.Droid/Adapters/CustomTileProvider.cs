/*
 * Turns a URL template into map tile addresses by replacing its {z}, {x} and {y} placeholders with
 * the requested zoom and tile coordinates. Each URL is written to the console before it is
 * returned.
 */
using Android.Gms.Maps.Model;
using Java.Net;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class CustomTileProvider : UrlTileProvider
    {
        string urlTemplate;

        public CustomTileProvider(int x, int y, string urlTemplate) : base(x, y)
        {
            this.urlTemplate = urlTemplate;
        }

        public override URL GetTileUrl(int x, int y, int z)
        {
            string url = urlTemplate
                .Replace("{z}", z.ToString())
                .Replace("{x}", x.ToString())
                .Replace("{y}", y.ToString());
            System.Console.WriteLine(url);

            return new URL(url);
        }
    }
}
