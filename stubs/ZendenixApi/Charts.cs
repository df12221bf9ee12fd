// Stand-in for ZENDENIX's chart images on property details: a property's estimated home values chart (its recorded
// sales and today's estimated value) and the AARP Livability™ Index of a ZIP (scored from the census figures of the
// seeded place of that ZIP, against the other scored places; 404 for a ZIP with no such place). Plain SVG, sized as asked.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Builder;

namespace ZendenixApi
{
    public static class Charts
    {
        public static string EstimatedHomeValuesPath(Property p) => $"v20190417/properties/{p.PropertyId}/charts/estimatedHomeValues.svg";
        public static string AarpLivabilityIndexPath(Property p) => $"v20190417/places/zips/{p.Zip}/aarpLivabilityIndex.svg";

        public static void Map(IEndpointRouteBuilder api, Store store)
        {
            api.MapGet("/properties/{id:int}/charts/estimatedHomeValues.svg", (int id, int width, int height) =>
            {
                var p = store.Property(id);
                if (p == null) return Results.NotFound();
                var points = p.Listings.Where(l => l.ClosePrice != null && l.CloseDate != p.LastSaleDate).Select(l => (Date: l.CloseDate.Value, Price: l.ClosePrice.Value, Label: "sale"))
                    .Append((Date: p.LastSaleDate, Price: p.LastSalePrice, Label: "sale")).OrderBy(x => x.Date).Append((Date: Store.Today, Price: p.EstimatedValue, Label: "estimate")).ToList();
                double first = points[0].Date.Ticks, span = Math.Max(1, Store.Today.Ticks - first), low = points.Min(x => x.Price) * 0.9, high = points.Max(x => x.Price) * 1.1;
                string X(DateTime d) => F(60 + (d.Ticks - first) / span * (width - 120));
                string Y(int price) => F(height - 20 - (price - low) / (high - low) * (height - 40));
                var svg = Start(width, height, $"Estimated home value: {p.StreetAddress}");
                svg.Append($"<polyline fill=\"none\" stroke=\"#1f5fa8\" stroke-width=\"2\" points=\"{string.Join(" ", points.Select(x => X(x.Date) + "," + Y(x.Price)))}\"/>");
                foreach (var x in points)
                {
                    svg.Append($"<circle cx=\"{X(x.Date)}\" cy=\"{Y(x.Price)}\" r=\"4\" fill=\"{(x.Label == "sale" ? "#e07b00" : "#1f5fa8")}\"/>")
                        .Append($"<text x=\"{X(x.Date)}\" y=\"{Y(x.Price)}\" dy=\"-8\" font-size=\"11\" text-anchor=\"middle\">{x.Date.Year} {x.Label} {Search.Money(x.Price)}</text>");
                }
                return Results.Text(svg.Append("</svg>").ToString(), "image/svg+xml");
            });
            api.MapGet("/places/zips/{zip}/aarpLivabilityIndex.svg", (string zip, int width, int height) =>
            {
                var scored = store.Data.Places.Where(x => x.Stats.Count > 0).ToList();
                var place = scored.FirstOrDefault(x => x.Zip == zip);
                if (place == null) return Results.NotFound();
                // AARP compares communities with one another: the average one scores 50
                var score = (int)Math.Clamp(Math.Round(place.Stats.Average(s => 50 * (double)s.Value / (double)scored.Where(x => x.Stats.ContainsKey(s.Key)).Average(x => x.Stats[s.Key]))), 0, 100);
                var svg = Start(width, height, $"AARP Livability Index for {zip}: {score}");
                svg.Append($"<text x=\"{F(width / 2.0)}\" y=\"{F(height * 0.2)}\" font-size=\"16\" text-anchor=\"middle\">{WebUtility.HtmlEncode(place.Name)}, {place.State} {zip}</text>")
                    .Append($"<circle cx=\"{F(width / 2.0)}\" cy=\"{F(height * 0.5)}\" r=\"{F(Math.Min(width, height) * 0.2)}\" fill=\"none\" stroke=\"#c8102e\" stroke-width=\"8\"/>")
                    .Append($"<text x=\"{F(width / 2.0)}\" y=\"{F(height * 0.5)}\" dy=\"12\" font-size=\"36\" text-anchor=\"middle\">{score}</text>")
                    .Append($"<rect x=\"20\" y=\"{F(height * 0.8)}\" width=\"{F((width - 40) * score / 100.0)}\" height=\"12\" fill=\"#c8102e\"/>");
                return Results.Text(svg.Append("</svg>").ToString(), "image/svg+xml");
            });
        }

        private static string F(double value) => value.ToString("0.#", CultureInfo.InvariantCulture);

        private static StringBuilder Start(int width, int height, string title) =>
            new StringBuilder($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{width}\" height=\"{height}\" viewBox=\"0 0 {width} {height}\"><title>{WebUtility.HtmlEncode(title)}</title>");
    }
}
