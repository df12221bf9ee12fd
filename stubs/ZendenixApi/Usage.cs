// Stand-in for ZENDENIX's back-end: usage logging. The app's session events (POST /usage/sessions) and silent
// sign-ins (POST /usage/logins/revisits) are recorded per signed-in user and printed as [usage] lines;
// GET /stand-in/usage (outside the mobile API) lists what each user has logged, for whoever runs the stand-in.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace ZendenixApi
{
    public static class Usage
    {
        public static void Map(RouteGroupBuilder api, IEndpointRouteBuilder app, Store store)
        {
            api.MapPost("/usage/logins/revisits", (HttpContext c) => Record((User)c.Items["user"], "revisit login", s => ++s.RevisitLogins));
            api.MapPost("/usage/sessions", (HttpContext c) => Record((User)c.Items["user"], "session", s => ++s.Sessions));
            app.MapGet("/stand-in/usage", () => Results.Text(string.Concat(store.Data.Users.Where(u => u.State.RevisitLogins + u.State.Sessions > 0)
                .Select(u => $"{u.Email} revisit-logins={u.State.RevisitLogins} sessions={u.State.Sessions}\n"))));
        }

        private static IResult Record(User user, string kind, Func<UserState, int> count)
        {
            int total = count(user.State);
            Console.WriteLine($"[usage] {user.Email}: {kind} event ({total} so far)");
            return Results.Content("{}", "application/json");
        }
    }
}
