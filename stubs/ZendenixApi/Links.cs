// Stand-in for ZENDENIX's web site, as far as the app's deep links reach it: the report link of a delivered
// report's mail (https://www.propertydata.example/report/{id}) downloads the report's PDF for its signed-in owner
// (the app lower-cases the links it is given, so the link carries no key).
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZendenixApi
{
    public static class Links
    {
        public const string Site = "https://www.propertydata.example";

        public static string ReportLink(Report report) => $"{Site}/report/{report.ReportId}";

        public static void Map(IEndpointRouteBuilder app, Store store, Auth auth)
        {
            app.MapGet("/report/{reportId:long}", (HttpContext c, long reportId) =>
                store.Reports.TryGetValue(reportId, out var r) && r.UserId == auth.Authenticate(c.Request).User?.UserId && r.Status is ReportStatus.Generated or ReportStatus.Delivered
                    ? Results.Bytes(Pdf.Build(r.Title, r.Lines), "application/pdf", $"{r.Type.Abbreviation}-{r.ReportId}.pdf")
                    : Results.NotFound());
        }
    }
}
