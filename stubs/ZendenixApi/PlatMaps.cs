// Stand-in for ZENDENIX's web site handler that extracts a county plat map (/handlers/extract-platmap.ashx?platMapUrl=…):
// for the seeded property whose plat map is that URL, a one-page PDF drawn from the property's legal record.
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace ZendenixApi
{
    public static class PlatMaps
    {
        public static string LegalDescription(Property p) => $"LOT {p.PropertyId % 40 + 1} BLK {p.PropertyId % 7 + 1} {p.City.ToUpperInvariant()} SUB";

        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/handlers/extract-platmap.ashx", (string platMapUrl) =>
            {
                var p = string.IsNullOrEmpty(platMapUrl) ? null : store.Data.Properties.FirstOrDefault(x => x.PlatMapUrl == platMapUrl);
                if (p == null)
                {
                    return Results.NotFound();
                }
                var lines = new[]
                {
                    p.FullAddress,
                    $"APN {p.Apn}",
                    LegalDescription(p),
                    $"Zoning {p.Zoning}",
                    p.LotSizeSqFt.HasValue ? $"Lot size {p.LotSizeSqFt.Value.ToString("N0", CultureInfo.InvariantCulture)} sq ft" : "Lot size not recorded",
                    string.Create(CultureInfo.InvariantCulture, $"Centroid {p.Centroid.Latitude:F6}, {p.Centroid.Longitude:F6}"),
                    $"Source {p.PlatMapUrl}"
                };
                return Results.Bytes(Pdf.Build($"Plat map - {p.StreetAddress}", lines), "application/pdf", $"plat-{p.Apn}.pdf");
            });
        }
    }
}
