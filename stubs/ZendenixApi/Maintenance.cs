// Stand-in for ZENDENIX's back-end: the operators' switch for the maintenance messages (not an app path). A seeded
// message runs between StartsInDays and EndsInDays from today; this makes one current (from yesterday to tomorrow)
// or over again: POST /admin/maintenanceMessages/{id}/current[?current=false].
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ZendenixApi
{
    public static class Maintenance
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/admin/maintenanceMessages/{id:int}/current", (HttpContext c, int id) =>
            {
                var message = store.Data.MaintenanceMessages.FirstOrDefault(m => m.MessageId == id);
                if (message == null) return Results.NotFound();
                var current = !bool.TryParse(c.Request.Query["current"], out var value) || value;
                message.StartsInDays = current ? -1 : -2;
                message.EndsInDays = current ? 1 : -1;
                return Results.Ok();
            });
        }
    }
}
