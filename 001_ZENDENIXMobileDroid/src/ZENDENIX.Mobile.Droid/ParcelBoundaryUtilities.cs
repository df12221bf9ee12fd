using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Parcel boundary overlays: an image of the parcel lines in a map extent, drawn by the parcel map service
    /// (SpatialStream) on a session the app's API opens for the user.
    /// </summary>
    public static class ParcelBoundaryUtilities
    {
        private const string ParcelLayer = "SS.Base.Parcels/ParcelTiles";

        /// <summary>
        /// The URL of a transparent PNG of the parcel boundaries in the extent, the size of the map view; null when there is nothing to draw.
        /// </summary>
        public static async Task<string> GetImageUrl(int width, int height,
                                                     decimal leftMapLongitude, decimal lowerMapLatitude,
                                                     decimal rightMapLongitude, decimal upperMapLatitude,
                                                     ParcelBoundaryColor color,
                                                     CancellationTokenSource cts = null)
        {
            // A zero or negative size returns null before any session is requested.
            if (width <= 0 || height <= 0)
            {
                return null;
            }

            // With a null cts, the session request cannot be cancelled.
            var session = await DataSdk.Settings.GetSpatialStreamSessionAsync(cts?.Token ?? CancellationToken.None);
            // The URL needs both a domain and a candy value; if either is missing, the result is
            // null.
            if (session == null || string.IsNullOrEmpty(session.Domain) || string.IsNullOrEmpty(session.Candy))
            {
                return null;
            }

            var host = session.Domain.StartsWith("http") ? session.Domain.TrimEnd('/') : "https://" + session.Domain.TrimEnd('/');
            // InvariantCulture writes decimals with dots, so the commas in bbox only separate the
            // four values: west, south, east, north.
            return string.Format(CultureInfo.InvariantCulture,
                "{0}/GetMap.aspx?layers={1}&styles=Parcels_{2}&bbox={3},{4},{5},{6}&width={7}&height={8}&format=png&transparent=true&SS_CANDY={9}",
                host,
                ParcelLayer,
                GetStyleColor(color),
                leftMapLongitude, lowerMapLatitude, rightMapLongitude, upperMapLatitude,
                width, height,
                System.Uri.EscapeDataString(session.Candy));
        }

        private static string GetStyleColor(ParcelBoundaryColor color)
        {
            switch (color)
            {
                case ParcelBoundaryColor.Gray:
                    return "Gray";
                case ParcelBoundaryColor.Red:
                    return "Red";
                case ParcelBoundaryColor.White:
                    return "White";
                case ParcelBoundaryColor.Black:
                    return "Black";
                case ParcelBoundaryColor.BLUE:
                    return "Blue";
                // Any other color value gets the Purple style.
                default:
                    return "Purple";
            }
        }
    }
}
