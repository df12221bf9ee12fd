// Stand-in for ZENDENIX's back-end: the mobile API (/v20190417/...), its token endpoint (/connect/token) and accounts endpoints,
// answering with the shared library's own SDK models, serialized by Newtonsoft. Listens on http://127.0.0.1:5080 unless --urls says otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZendenixApi
{
    public static class ApiServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>Builds the server. Settings (command line --Name=value or environment): urls, SeedFile, JwtSecret,
        /// AccessTokenSeconds (default 3600), RefreshTokenDays (30), ReportPollsUntilComplete (2).</summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var config = builder.Configuration;
            builder.WebHost.UseUrls(config["urls"] ?? DefaultUrl);
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole(o => o.SingleLine = true).SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();

            var store = Store.Load(config["SeedFile"] ?? Path.Combine(AppContext.BaseDirectory, "data", "seed.json"));
            store.ReportPollsUntilComplete = int.TryParse(config["ReportPollsUntilComplete"], out var polls) ? polls : 2;
            var auth = new Auth(store, config["JwtSecret"] ?? "zendenix-api-stand-in-hs256-signing-key-20190417",
                TimeSpan.FromSeconds(double.TryParse(config["AccessTokenSeconds"], NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 3600),
                TimeSpan.FromDays(double.TryParse(config["RefreshTokenDays"], NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 30));
            new Api(store, auth, new Search(store)).Map(app);
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"ZENDENIX API stand-in listening on {string.Join(", ", app.Urls)}"));
            return app;
        }

        public static void Main(string[] args) => Create(args).Run();
    }

    public class Api
    {
        private readonly Store store;
        private readonly Auth auth;
        private readonly Search search;
        private readonly SemaphoreSlim gate = new(1, 1);

        public Api(Store store, Auth auth, Search search) { this.store = store; this.auth = auth; this.search = search; }

        #region Helpers
        /// <summary>Newtonsoft with its defaults, except that [DataContract] models keep their inherited members
        /// (ReportViewModel's ReportId, ReportStatus, ReportUrl… come from a base class without [DataMember]).</summary>
        private static readonly JsonSerializerSettings Settings = ObjectSerializer.Api.JsonSerializerSettings;

        private static IResult Json(object value, int status = 200) => Results.Content(JsonConvert.SerializeObject(value, Settings), "application/json", Encoding.UTF8, status);
        private static IResult Fail(int status, string message) => Results.Content(JsonConvert.SerializeObject(new { Message = message }), "application/json", Encoding.UTF8, status);
        private static User U(HttpContext c) => (User)c.Items["user"];

        /// <summary>What the screens before sign-in ask for: the app's config (password rules), a sample password, the MLS organisations.</summary>
        private static bool IsOpenBeforeSignIn(PathString path) =>
            path == "/v20190417/settings/config" || path == "/v20190417/users/passwords/sample" || path == "/v20190417/content/maintenanceMessages" || path.StartsWithSegments("/v20190417/orgs");
        private static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
        private static string Q(HttpContext c, string name) => c.Request.Query[name].FirstOrDefault();
        private static int? QInt(HttpContext c, string name) => int.TryParse(Q(c, name), out var v) ? v : null;
        private static long? QLong(HttpContext c, string name) => long.TryParse(Q(c, name), out var v) ? v : null;
        private static decimal? QDec(HttpContext c, string name) => decimal.TryParse(Q(c, name), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : null;
        private static bool QBool(HttpContext c, string name, bool fallback = false) => bool.TryParse(Q(c, name), out var v) ? v : fallback;
        private static PropertyMode Mode(HttpContext c) => (PropertyMode)(QInt(c, "propertyMode") ?? 1) == PropertyMode.Commercial ? PropertyMode.Commercial : PropertyMode.Residential;
        private static GeoPointModel Point(decimal? lat, decimal? lng) => lat == null || lng == null ? null : new GeoPointModel { Latitude = lat.Value, Longitude = lng.Value };

        private static async Task<string> Text(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        private static async Task<T> Body<T>(HttpRequest request)
        {
            var text = await Text(request);
            return string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text, Settings);
        }

        /// <summary>A body sent as plain text (the app sends string bodies unquoted); a JSON string is unquoted.</summary>
        private static async Task<string> RawString(HttpRequest request)
        {
            var text = await Text(request);
            if (text.Length >= 2 && text[0] == '"' && text[^1] == '"')
            {
                try { return JsonConvert.DeserializeObject<string>(text); } catch (JsonException) { }
            }
            return text == "null" ? null : text;
        }

        private Property Prop(int id) => store.Property(id);
        #endregion

        public void Map(WebApplication app)
        {
            // One request at a time: the data lives in plain collections.
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try { await next(); } finally { gate.Release(); }
            });

            MapToken(app);
            Maintenance.Map(app, store);
            var v = app.MapGroup("/v20190417");
            MapAccounts(v.MapGroup("/accounts"));
            MapFiles(v);
            var api = v.MapGroup("").AddEndpointFilter(async (context, next) =>
            {
                var (user, _) = auth.Authenticate(context.HttpContext.Request);
                if (user == null && !IsOpenBeforeSignIn(context.HttpContext.Request.Path))
                {
                    context.HttpContext.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
                    return Results.StatusCode(401);
                }
                context.HttpContext.Items["user"] = user;
                return await next(context);
            });
            MapUsers(api);
            MapSettings(api);
            MapProperties(api);
            MapPropertySearches(api);
            MapNotes(api);
            MapSavedAndRecent(api);
            MapReports(api);
            MapSchools(api);
            MapPlacesMapsAreas(api);
            Usage.Map(api, app, store);
            Links.Map(app, store, auth);
            PlatMaps.Map(app, store);
            Charts.Map(api, store);
            app.MapFallback(context => { context.Response.StatusCode = 404; return context.Response.WriteAsync($"No such path in the ZENDENIX API stand-in: {context.Request.Method} {context.Request.Path}"); });
        }

        #region Token and accounts
        private void MapToken(WebApplication app)
        {
            app.MapPost("/connect/token", async Task<IResult> (HttpContext c) =>
            {
                if (!c.Request.HasFormContentType) return Json(new TokenAuthorizationResponse { Status = AuthEnums.AuthorizationStatus.Failure }, 400);
                var form = await c.Request.ReadFormAsync();
                var (status, body) = (string)form["grant_type"] switch
                {
                    "device_password" or "password" => auth.SignIn(form),
                    "refresh_token" => auth.Refresh(form),
                    _ => (400, new TokenAuthorizationResponse { Status = AuthEnums.AuthorizationStatus.Failure })
                };
                return Json(body, status);
            });
        }

        private void MapAccounts(RouteGroupBuilder a)
        {
            a.MapPost("/passwords/reset-password-token", (HttpContext c) =>
            {
                var user = store.UserByEmail(Q(c, "emailAddress"));
                if (user == null) return Json(AuthEnums.ForgotPasswordStatus.UnknownEmail);
                var token = Guid.NewGuid().ToString("N"); // the app reads its links lower-cased
                store.ResetTokens[token] = (user.UserId, DateTime.UtcNow.AddHours(1));
                Console.WriteLine($"[mail] password reset for {user.Email}: token {token} https://www.propertydata.example/reset-password?tokentype=ResetPassword&token={token}");
                return Json(AuthEnums.ForgotPasswordStatus.Success);
            });
            a.MapPost("/passwords/token/{token}/validate", (string token) =>
                Json(store.ResetTokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow));
            a.MapPut("/passwords/reset", async Task<IResult> (HttpContext c) =>
            {
                var token = Q(c, "resetPasswordToken") ?? "";
                if (!store.ResetTokens.TryGetValue(token, out var t) || t.Expires <= DateTime.UtcNow)
                    return Json(new PasswordResetResponse { Status = ChangePasswordStatus.TokenInvalid });
                var user = store.Data.Users.First(u => u.UserId == t.UserId);
                var password = (string)(await c.Request.ReadFormAsync())["newPassword"];
                if (!Auth.IsPasswordAllowed(password) || password == user.Password)
                    return Json(new PasswordResetResponse { Status = ChangePasswordStatus.NewPasswordNotAllowed, LoginEmail = user.Email });
                store.ResetTokens.Remove(token);
                user.Password = password; user.IsPasswordChangeRequired = false; user.RemainingAttempts = Auth.MaxAttempts;
                return Json(new PasswordResetResponse { Status = ChangePasswordStatus.Success, LoginEmail = user.Email });
            });
            a.MapPost("/sign-up/validate-and-send-email", (HttpContext c) =>
            {
                var nrdsId = QInt(c, "nrdsId");
                // the app sends the NRDS id, or else the e-mail address the member is known by
                var member = store.Data.NrdsMembers.FirstOrDefault(m => (nrdsId == null ? string.Equals(m.EmailAddress, Q(c, "nrdsEmailAddress")?.Trim(), StringComparison.OrdinalIgnoreCase) : m.NrdsId == nrdsId)
                    && string.Equals(m.LastName, Q(c, "nrdsLastName")?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (member == null) return Json(new NrdsMemberStep1Response { SignupStatus = AuthEnums.SignUpStatus.NrdsIdNotFound });
                if (store.Data.Users.Any(u => u.NrdsId == member.NrdsId)) return Json(new NrdsMemberStep1Response { SignupStatus = AuthEnums.SignUpStatus.DuplicateNrds });
                var email = Q(c, "nrdsEmailAddress");
                if (string.IsNullOrWhiteSpace(member.EmailAddress)) return Json(new NrdsMemberStep1Response { SignupStatus = AuthEnums.SignUpStatus.MissingNrdsEmail });
                var token = Guid.NewGuid().ToString("N"); // the app reads its links lower-cased
                store.SignUpTokens[token] = (member, DateTime.UtcNow.AddDays(2));
                Console.WriteLine($"[mail] sign-up link for NRDS {member.NrdsId} to {member.EmailAddress}: token {token} https://www.propertydata.example/create-account?token={token}");
                var masked = string.Equals(email, member.EmailAddress, StringComparison.OrdinalIgnoreCase) ? member.EmailAddress : member.EmailAddress[0] + "***" + member.EmailAddress[member.EmailAddress.IndexOf('@')..];
                return Json(new NrdsMemberStep1Response { SignupStatus = AuthEnums.SignUpStatus.EmailSent, ActualNrdsEmailAddress = masked });
            });
            a.MapGet("/sign-up/sign-up-token-info", (HttpContext c) =>
            {
                if (!store.SignUpTokens.TryGetValue(Q(c, "signUpToken") ?? "", out var t) || t.Expires <= DateTime.UtcNow)
                    return Json(new NrdsMemberResponse { Status = AuthEnums.SignUpStatus.InvalidToken });
                var m = t.Member;
                return Json(new NrdsMemberResponse { Status = AuthEnums.SignUpStatus.Success, NrdsMember = new NrdsMember { NrdsId = m.NrdsId, FirstName = m.FirstName, LastName = m.LastName, EmailAddress = m.EmailAddress, OrgAgentInfos = m.OrgAgents.Select(store.OrgAgentModel).ToList() } });
            });
            a.MapPost("/sign-up/create-user", async Task<IResult> (HttpContext c) =>
            {
                var request = await Body<CreateUserAndProfileRequest>(c.Request);
                if (request == null || !store.SignUpTokens.TryGetValue(request.SignUpToken ?? "", out var t) || t.Expires <= DateTime.UtcNow) return Json(AuthEnums.SignUpStatus.InvalidToken);
                if (!Auth.IsPasswordAllowed(request.Password)) return Json(AuthEnums.SignUpStatus.PasswordInvalid);
                var email = request.Profile?.PrimaryEmailAddress ?? t.Member.EmailAddress;
                if (store.UserByEmail(email) != null) return Json(AuthEnums.SignUpStatus.DuplicateEmail);
                var orgAgents = (request.Profile?.OrgAgents?.Count > 0 ? request.Profile.OrgAgents.Select(o => new OrgAgentRef { OrgId = o.OrgId, AgentId = o.AgentId }) : t.Member.OrgAgents).ToList();
                if (orgAgents.Any(o => store.Data.Orgs.FirstOrDefault(g => g.OrgId == o.OrgId) is Org org && org.StatusType != OrgStatusType.Cie && org.Agents.Count > 0 && org.Agents.All(x => x.AgentId != o.AgentId)))
                    return Json(AuthEnums.SignUpStatus.AgentIdInvalid);
                var user = new User
                {
                    UserId = store.NewUserId(), Email = email, Password = request.Password, NrdsId = t.Member.NrdsId,
                    FirstName = request.Profile?.FirstName ?? t.Member.FirstName, LastName = request.Profile?.LastName ?? t.Member.LastName,
                    Title = request.Profile?.Title, OfficeName = request.Profile?.OfficeName, OfficePhone = request.Profile?.OfficePhoneNumber, MobilePhone = request.Profile?.MobilePhoneNumber,
                    OrgAgents = orgAgents, PreferredPropertyMode = request.Profile?.PreferredPropertyMode ?? PropertyMode.Residential
                };
                store.Data.Users.Add(user);
                store.SignUpTokens.Remove(request.SignUpToken);
                return Json(AuthEnums.SignUpStatus.Success);
            });
        }
        #endregion

        #region Files (photos and report documents: links the app opens without a bearer token)
        private void MapFiles(RouteGroupBuilder v)
        {
            v.MapGet("/photos/properties/{propertyId:int}/{n:int}.png", (int propertyId, int n) =>
                Prop(propertyId) is Property p && n >= 1 && n <= Math.Max(1, p.Primary?.PhotoCount ?? 1) ? Results.Bytes(Png.Make(propertyId * 10 + n), "image/png") : Results.NotFound());
            v.MapGet("/users/{userId}/{kind:regex(^(photo|logo)$)}", (string userId, string kind) =>
            {
                var user = store.Data.Users.FirstOrDefault(u => u.UserId == userId);
                var bytes = kind == "photo" ? user?.State.Photo : user?.State.Logo;
                return bytes == null ? Results.NotFound() : Results.Bytes(bytes, bytes.Length > 3 && bytes[0] == 0xFF ? "image/jpeg" : "image/png");
            });
            v.MapGet("/reports/{reportId:long}/document", (HttpContext c, long reportId) =>
            {
                if (!store.Reports.TryGetValue(reportId, out var r) || r.Key != Q(c, "key")) return Results.NotFound();
                if (r.Status is not (ReportStatus.Generated or ReportStatus.Delivered)) return Results.NotFound();
                return Results.Bytes(Pdf.Build(r.Title, r.Lines), "application/pdf", $"{r.Type.Abbreviation}-{r.ReportId}.pdf");
            });
        }
        #endregion

        #region Users
        private LoginDataViewModel LoginData(User user) => new LoginDataViewModel
        {
            Profile = store.Profile(user),
            UserSettings = store.Settings(user, store.Profile(user).PreferredPropertyMode ?? PropertyMode.Residential),
            UserCentroid = search.UserCentroid(user),
            ResidentialPropertyStatusDurationSettings = store.Durations(user, PropertyMode.Residential),
            CommercialPropertyStatusDurationSettings = store.Durations(user, PropertyMode.Commercial)
        };

        private SaveDevicesViewModel LinkDevices(User user, ICollection<string> ids)
        {
            if (ids == null || ids.Count == 0) return new SaveDevicesViewModel { Message = "At least one device must stay linked." };
            var unknown = ids.Where(id => user.Devices.All(d => d.DeviceId != id)).ToList();
            if (unknown.Count > 0) return new SaveDevicesViewModel { Message = $"Unknown device: {string.Join(", ", unknown)}" };
            if (!user.UnlimitedDevices && ids.Distinct().Count() > Auth.MaxLinkedDevices)
                return new SaveDevicesViewModel { AreTooManyLinkedDevices = true, Message = $"At most {Auth.MaxLinkedDevices} devices can be linked." };
            user.Devices.ForEach(d => d.IsLinked = ids.Contains(d.DeviceId));
            return new SaveDevicesViewModel { Status = SignInStatus.Success, Message = $"{ids.Count} device(s) linked." };
        }

        private void MapUsers(RouteGroupBuilder api)
        {
            var u = api.MapGroup("/users");
            u.MapGet("/logindata", (HttpContext c) => Json(LoginData(U(c))));
            u.MapGet("/profiles", (HttpContext c) => Json(store.Profile(U(c))));
            u.MapPost("/profiles", async Task<IResult> (HttpContext c) =>
            {
                var user = U(c);
                var input = await Body<ProfileModel>(c.Request) ?? new ProfileModel();
                var current = store.Profile(user);
                if (input.PhotoBytes?.Count > 0) user.State.Photo = input.PhotoBytes.ToArray();
                if (input.LogoBytes?.Count > 0) user.State.Logo = input.LogoBytes.ToArray();
                if (QBool(c, "deletePhoto")) user.State.Photo = null;
                if (QBool(c, "deleteLogo")) user.State.Logo = null;
                input.PhotoBytes = input.LogoBytes = null;
                input.NrdsId = current.NrdsId; input.Permissions = current.Permissions; input.UnlimitedDevices = current.UnlimitedDevices; input.IsRealtorUser = current.IsRealtorUser;
                input.PrimaryEmailAddress = string.IsNullOrWhiteSpace(input.PrimaryEmailAddress) ? current.PrimaryEmailAddress : input.PrimaryEmailAddress;
                input.OrgAgents = (input.OrgAgents ?? current.OrgAgents ?? new List<WebOrgAgentModel>()).Select(o => store.OrgAgentModel(new OrgAgentRef { OrgId = o.OrgId, AgentId = o.AgentId })).ToList();
                input.PreferredPropertyMode ??= current.PreferredPropertyMode;
                input.PhotoFullSizeUrl = user.State.Photo == null ? null : $"{Base(c)}/v20190417/users/{user.UserId}/photo?v={user.State.Photo.Length}";
                input.LogoFullSizeUrl = user.State.Logo == null ? null : $"{Base(c)}/v20190417/users/{user.UserId}/logo?v={user.State.Logo.Length}";
                user.FirstName = input.FirstName ?? user.FirstName; user.LastName = input.LastName ?? user.LastName;
                user.OrgAgents = input.OrgAgents.Select(o => new OrgAgentRef { OrgId = o.OrgId, AgentId = o.AgentId }).ToList();
                user.State.Profile = input;
                return Json(store.Profile(user));
            });
            u.MapPost("/password", async Task<IResult> (HttpContext c) =>
            {
                var user = U(c);
                var input = await Body<Dictionary<string, string>>(c.Request) ?? new Dictionary<string, string>();
                if (user.Password != input.GetValueOrDefault("currentPassword")) return Json(ChangePasswordStatus.CurrentPasswordInvalid);
                var password = input.GetValueOrDefault("newPassword");
                if (!Auth.IsPasswordAllowed(password) || password == user.Password) return Json(ChangePasswordStatus.NewPasswordNotAllowed);
                user.Password = password; user.IsPasswordChangeRequired = false;
                return Json(ChangePasswordStatus.Success);
            });
            u.MapPost("/passwords/sample", () => Json(Auth.SamplePassword()));
            u.MapGet("/tokens/assistants-realtor", (HttpContext c) =>
            {
                var user = U(c);
                var realtor = user.IsRealtorAssistant ? store.UserByEmail(user.AssistantOf) : null;
                var (_, device) = auth.Authenticate(c.Request);
                return realtor == null ? Fail(404, "The user assists no realtor.") : Json(auth.AccessToken(realtor, device));
            });
            u.MapGet("/tokens/impersonated-user", (HttpContext c) =>
            {
                var user = U(c);
                if (!user.Permissions.Contains(Permission.ImpersonateUsers)) return Fail(403, "The user may not impersonate.");
                var target = store.UserByEmail(Q(c, "impersonatedLoginEmail"));
                var (_, device) = auth.Authenticate(c.Request);
                return target == null ? Fail(404, "No such user.") : Json(auth.AccessToken(target, device));
            });
            u.MapGet("/devices", (HttpContext c) => Json(new DevicesViewModel { Devices = U(c).Devices.Select(d => d.ToView()).ToList() }));
            u.MapPost("/devices", async Task<IResult> (HttpContext c) => Json(LinkDevices(U(c), (await Body<LinkedDevicesInputModel>(c.Request))?.DeviceIds)));
            u.MapPut("/devices/{deviceId}", async (HttpContext c, string deviceId) =>
            {
                var user = U(c);
                var input = await Body<DeviceInputModel>(c.Request) ?? new DeviceInputModel();
                var device = user.Devices.FirstOrDefault(d => d.DeviceId == deviceId);
                if (device == null) user.Devices.Add(device = new Device { DeviceId = deviceId, Created = DateTime.UtcNow, Expiration = DateTime.UtcNow.AddDays(Auth.DeviceLifeDays) });
                device.DeviceName = input.DeviceName ?? device.DeviceName ?? deviceId;
                var linked = user.Devices.Where(d => d.IsLinked && d.DeviceId != deviceId).Select(d => d.DeviceId).ToList();
                if (input.IsLinked) linked.Add(deviceId);
                return Json(LinkDevices(user, linked));
            });
            u.MapDelete("/devices/{deviceId}", (HttpContext c, string deviceId) =>
                U(c).Devices.RemoveAll(d => d.DeviceId == deviceId) > 0 ? Results.Ok() : Results.NotFound());
            u.MapGet("/settings", (HttpContext c) => Json(store.Settings(U(c), Mode(c))));
            u.MapPost("/settings", async Task<IResult> (HttpContext c) =>
            {
                var user = U(c);
                foreach (var s in await Body<List<UserSettingViewModel>>(c.Request) ?? new List<UserSettingViewModel>())
                {
                    if (string.IsNullOrEmpty(s?.Key)) continue;
                    if (s.Value == null) user.State.Settings.Remove(Store.SettingKey(s.Key, Mode(c)));
                    else user.State.Settings[Store.SettingKey(s.Key, Mode(c))] = s.Value;
                }
                return Json(store.Settings(user, Mode(c)));
            });
            u.MapPost("/settings/{key}", async (HttpContext c, string key) =>
            {
                var user = U(c);
                var value = await RawString(c.Request);
                if (value == null) user.State.Settings.Remove(Store.SettingKey(key, Mode(c))); else user.State.Settings[Store.SettingKey(key, Mode(c))] = value;
                return Json(store.Settings(user, Mode(c)).First(s => string.Equals(s.Key, key, StringComparison.OrdinalIgnoreCase)));
            });
            u.MapDelete("/settings/{key}", (HttpContext c, string key) =>
            {
                var removed = U(c).State.Settings.Remove(Store.SettingKey(key, PropertyMode.Residential)) | U(c).State.Settings.Remove(Store.SettingKey(key, PropertyMode.Commercial));
                return removed ? Results.Ok() : Results.NotFound();
            });
            u.MapGet("/listings", (HttpContext c) => Json(store.PropertiesIn(Mode(c))
                .SelectMany(p => p.Listings.Where(l => store.IsUsersListing(U(c), l)).Select(l => (p, l)))
                .OrderBy(x => x.l.ListedDaysAgo).Select(x => search.Detail(x.p, x.l, U(c), Base(c))).ToList()));
            u.MapPost("/mlsOfficeBrokerOptInVote", async Task<IResult> (HttpContext c) => { U(c).State.MlsOfficeBrokerOptInVote = await Body<bool>(c.Request); return Json(new object()); });
        }
        #endregion

        #region Settings, content, usage, orgs
        private void MapSettings(RouteGroupBuilder api)
        {
            api.MapGet("/settings/config", () => Json(store.Data.Config ?? new ConfigViewModel()));
            api.MapGet("/settings/lookups", () => Json(store.Data.Lookups ?? new LookupsViewModel()));
            api.MapGet("/settings/sessions/spatialstream", (HttpContext c) =>
                Json(new SessionViewModel { Domain = store.Data.SpatialStreamDomain, Candy = U(c).State.SpatialStreamCandy ??= Auth.RandomToken(16) }));
            api.MapPost("/settings/feedback", async Task<IResult> (HttpContext c) =>
            {
                var feedback = await Body<MobileFeedbackInputModel>(c.Request);
                if (feedback == null || (string.IsNullOrWhiteSpace(feedback.Comment) && feedback.FeedbackRating == null)) return Fail(400, "Feedback needs a comment or a rating.");
                U(c).State.Feedback.Add(feedback);
                Console.WriteLine($"[feedback] {U(c).Email} {feedback.FeedbackType} {feedback.FeedbackRating}: {feedback.Comment}");
                return Json(new object());
            });
            api.MapGet("/content/maintenanceMessages", (HttpContext c) =>
            {
                var platform = QInt(c, "platform");
                var version = QInt(c, "mobileAppVersion"); // the app's version code
                var now = DateTime.UtcNow;
                return Json(store.Data.MaintenanceMessages.Where(m => (m.Platform == null || m.Platform == platform)
                        && (m.BelowVersion == null || version < int.Parse(m.BelowVersion))
                        && (m.StartsInDays == null || now >= Store.Today.AddDays(m.StartsInDays.Value)) && (m.EndsInDays == null || now <= Store.Today.AddDays(m.EndsInDays.Value)))
                    .Select(m => new MaintenanceMessageViewModel
                    {
                        MessageId = m.MessageId, Message = m.Message, MessageUrl = m.MessageUrl, IsDismissable = m.IsDismissable, IsBreakingUpdate = m.IsBreakingUpdate,
                        UpdateToMobileAppVersion = m.UpdateToMobileAppVersion, ShowMessageCount = m.ShowMessageCount, SkipMessageCount = m.SkipMessageCount, AutoDismissTimeSpan = m.AutoDismissTimeSpan,
                        EffectiveDateTime = m.StartsInDays == null ? null : Store.Today.AddDays(m.StartsInDays.Value), ExpirationDateTime = m.EndsInDays == null ? null : Store.Today.AddDays(m.EndsInDays.Value)
                    }).ToList());
            });
            api.MapGet("/orgs/lookups", (HttpContext c) => Json(store.Data.Orgs.Where(o => o.StatePlaceId == QInt(c, "statePlaceId"))
                .OrderBy(o => o.Name).Select(o => new OrgLookupViewModel { OrgId = o.OrgId, Name = o.Name, StatusType = o.StatusType }).ToList()));
            api.MapGet("/orgs/lookups/states", () => Json(store.Data.Orgs.Select(o => o.StatePlaceId).Distinct().Select(id => store.Place(id)).Where(p => p != null)
                .Select(p => new LookupViewModelOfNullableInt32 { Value = p.PlaceId, Description = p.Name }).ToList()));
            api.MapGet("/orgs/{orgId}/agents/valid", (HttpContext c, string orgId) =>
            {
                var org = store.Data.Orgs.FirstOrDefault(o => string.Equals(o.OrgId, orgId, StringComparison.OrdinalIgnoreCase));
                var agent = org?.Agents.FirstOrDefault(a => string.Equals(a.AgentId, Q(c, "agentId")?.Trim(), StringComparison.OrdinalIgnoreCase));
                var nrdsId = QInt(c, "nrdsId");
                return Json(agent != null && (nrdsId is null or 0 || agent.NrdsId == nrdsId)
                    && (string.IsNullOrWhiteSpace(Q(c, "nrdsLastName")) || string.Equals(agent.LastName, Q(c, "nrdsLastName").Trim(), StringComparison.OrdinalIgnoreCase)));
            });
        }
        #endregion

        #region Properties
        private List<HomeFactViewModel> Facts(Property p, Listing l, User user, bool lotConversionDisabled)
        {
            var overrides = user.State.FactOverrides.TryGetValue(p.PropertyId, out var o) ? o : new Dictionary<int, string>();
            // the app's fact types: 1 the property type (its enum number), 6 the lot size and 8 the living area (square feet, formatted by the app)
            var facts = new List<(int Id, string Name, string Value)>
            {
                (1, "Property Type", ((int)p.PropertyType).ToString()), (2, "Bedrooms", p.Bedrooms?.ToString()), (3, "Total Baths", p.Bathrooms?.ToString()),
                (4, "Building Size (sq ft)", p.BuildingSizeSqFt?.ToString()), (5, "Year Built", p.YearBuilt?.ToString()),
                (6, "Lot Size", p.LotSizeSqFt?.ToString()), (7, "Zoning", p.Zoning), (8, "Living Area (sq ft)", p.LivingAreaSqFt?.ToString()),
                (9, "Units", p.Units?.ToString()), (10, "HOA Dues", p.HoaDues == null ? null : $"${p.HoaDues}/mo"), (11, "APN", p.Apn), (12, "Land Use", p.LandUseCode)
            };
            return facts.Where(f => f.Value != null || overrides.ContainsKey(f.Id)).Select(f => new HomeFactViewModel
            {
                FactTypeId = f.Id, Description = f.Name, PublicValue = f.Value, ListingValue = l != null && f.Id <= 10 ? f.Value : null,
                OverrideValue = overrides.TryGetValue(f.Id, out var v) ? v : null
            }).ToList();
        }

        private PropertyFullDetailsViewModel FullDetails(Property p, Listing l, User user, PropertyMode mode)
        {
            var open = l?.IsOnMarket == true ? l.OpenHouses.Where(o => o.InDays >= 0).OrderBy(o => o.InDays).ToList() : new List<OpenHouseSeed>();
            var place = store.Place(p.CityPlaceId);
            var bullets = new List<string> { Search.StatusText(p, l) };
            if (l != null) bullets.Add($"Listed {l.ListDate:M/d/yyyy} ({l.ListedDaysAgo} days on market)");
            bullets.AddRange(open.Select(o => $"Open house {o.Date:ddd M/d} {o.Start}-{o.End}"));
            if (p.DistressedStatus > DistressedStatus.NonDistressed) bullets.Add($"{p.DistressedStatus} recorded {Store.Today.AddDays(-(p.DistressedDaysAgo ?? 0)):M/d/yyyy}");
            var schools = search.SchoolsFor(p).Select(search.SchoolView).ToList();
            var assessed = (int)(p.EstimatedValue * 0.85);
            return new PropertyFullDetailsViewModel
            {
                PropertyMode = p.PropertyMode,
                NotesCount = user.State.Notes.Count(n => n.PropertyId == p.PropertyId),
                ReportsCount = store.Reports.Values.Count(r => r.UserId == user.UserId && r.PropertyId == p.PropertyId),
                PropertyStatusBullets = bullets,
                OpenHouses = open.Select(o => new OpenHouseViewModel { StartDate = o.Date, EndDate = o.Date, TimeRange = $"{o.Start}-{o.End}", Type = "Public", Remarks = "Hosted by the listing agent" }).ToList(),
                ListingDetails = l == null ? null : new ListingDetailsViewModel
                {
                    ListingId = l.ListingId, OrgName = store.Data.Orgs.FirstOrDefault(o => o.OrgId == l.OrgId)?.Name, ListingAgentName = l.AgentName, ListingAgentEmail = l.AgentEmail,
                    ListingAgentPhone = l.AgentPhone, ListingAgentPhoneNumber = l.AgentPhone, ListingAgencyName = l.OfficeName, ListingAgentOfficePhone = l.OfficePhone,
                    ListingAgentRemarks = l.Remarks, ShowingInstructions = l.ShowingInstructions, ShowingContactPhone = l.AgentPhone, ListingSource = "MLS",
                    EscrowDate = l.CloseDate
                },
                Description = l?.Remarks ?? $"{Search.TypeText(p.PropertyType)} at {p.FullAddress}.",
                LocationDetails = new LocationDetailsViewModel { Neighborhood = p.City, Subdivision = $"{p.StreetAddress.Split(' ', 2)[1]} area", Zoning = p.Zoning, Area = place?.FullName, MarketingArea = store.Place(5)?.Name },
                HomeownerFacts = new HomeownerFactViewModel { OwnerName = p.Owner1, AssesseeOwnerName = p.Owner1, OwnerMailingAddress = p.OwnerOccupied ? p.FullAddress : "PO Box 4410, Kestrel, CO 80903", OwnerOccupiedFlag = p.OwnerOccupied ? "Y" : "N", Vesting = "Fee simple" },
                HomeFacts = Facts(p, l, user, false),
                HomeownerAssociationInfo = p.HoaDues == null ? null : new HomeownersAssociationInfoViewModel { HomeownersAssociationYN = "Y", HomeownersAssociationDues = p.HoaDues, HomeownersAssociationDuesPeriod = 1, Features = new List<FeatureViewModel>() },
                InteriorFeatures = p.InteriorFeatures.Select(f => new FeatureViewModel { Name = f, Description = f }).ToList(),
                ExteriorFeatures = p.ExteriorFeatures.Select(f => new FeatureViewModel { Name = f, Description = f }).ToList(),
                ConfidentialListingData = l == null || !store.IsUsersListing(user, l) ? new List<FeatureViewModel>() : new List<FeatureViewModel> { new FeatureViewModel { Name = "Showing instructions", Description = l.ShowingInstructions } },
                Units = p.Units == null ? new List<UnitViewModel>() : Enumerable.Range(1, Math.Min(p.Units.Value, 6)).Select(i => new UnitViewModel { UnitNumber = i.ToString(), NumberBeds = 2, NumberBaths = 1, ApproximateSqFtRangeLow = 700, ApproximateSqFtRangeHigh = 900 }).ToList(),
                // a commercial building's suites: its listings for lease that are on the market
                Suites = p.PropertyMode != PropertyMode.Commercial ? new List<SuiteViewModel>() : p.Listings.Where(x => x.ForLease && x.IsOnMarket).Select((x, i) => new SuiteViewModel
                {
                    PropertyId = p.PropertyId, OrgId = x.OrgId, ListingId = x.ListingId, SuiteUnit = $"Suite {100 + i + 1}", DateAvailable = x.ListDate.AddDays(30),
                    SuiteSize = (p.BuildingSizeSqFt ?? 0) / Math.Max(1, p.Listings.Count(y => y.ForLease)), ForLeasePriceDisplay = x.ListPrice, ForLeasePricePeriodInMonths = 1, LeaseTermInMonths = 12
                }).ToList(),
                HasTenantData = !p.OwnerOccupied, // a property its owner does not occupy has tenants
                LeaseDetails = l?.ForLease == true ? new LeaseViewModel { IsForLease = true, ForLeasePriceDisplay = l.ListPrice, ForLeasePricePeriodInMonths = 1, LeaseTermInMonths = 12, ForLeasePricePerUnitType = LeasePricePerUnitType.Total, LeaseDepositAmount = l.ListPrice } : null,
                PriceChangeHistory = PriceChanges(p, l),
                EstimatedHomeValuesChartUrl = Charts.EstimatedHomeValuesPath(p),
                AarpLivabilityIndexChartUrl = Charts.AarpLivabilityIndexPath(p),
                PriorSalesTransactions = new PropertySalesTransactionsViewModel
                {
                    ListingRecords = new List<PropertySalesTransactionListingRecordViewModel> { new PropertySalesTransactionListingRecordViewModel { Year = p.LastSaleDate.Year, RecordType = "Deed", RecordingDate = p.LastSaleDate, DocumentType = "Grant Deed", SalesPrice = p.LastSalePrice, BuyerName = p.Owner1, LoanAmount = (int)(p.LastSalePrice * 0.8), LoanType = "Conventional", LenderName = "Front Range Savings" } },
                    OrgRecords = p.Listings.Where(x => x.Status == ListingStatus.Closed).Select(x => new PropertySalesTransactionOrgRecordViewModel { Year = x.CloseDate?.Year, RecordType = "Listing", OrgName = store.Data.Orgs.FirstOrDefault(o => o.OrgId == x.OrgId)?.Name, ListingId = x.ListingId, SalePrice = x.ClosePrice ?? 0, SaleDate = x.CloseDate ?? default, ClosingDate = x.CloseDate ?? default, ListDate = x.ListDate, LatestListPrice = x.ListPrice, OriginalListPrice = x.OriginalListPrice, ListingAgent = x.AgentName, Agent = x.AgentName, AgentPhone = x.AgentPhone, Office = x.OfficeName }).ToList()
                },
                SchoolsFromListing = l == null ? new List<SchoolViewModel>() : schools,
                SchoolsFromLocation = schools,
                DistressedInfo = p.DistressedStatus > DistressedStatus.NonDistressed ? new List<DistressedRecordViewModel> { new DistressedRecordViewModel { RecordingDate = Store.Today.AddDays(-(p.DistressedDaysAgo ?? 0)), DocumentType = p.DistressedStatus == DistressedStatus.PreForeclosure ? "Notice of Default" : "Notice of Trustee Sale", AuctionCityName = p.City, AuctionDate = p.DistressedStatus == DistressedStatus.Foreclosure ? Store.Today.AddDays(30) : null, TrustorBorrower1 = p.Owner1, UnPaidBalance = (int)(p.LastSalePrice * 0.7), TrusteeName = "Kestrel Trustee Services" } } : new List<DistressedRecordViewModel>(),
                MortgageRecords = new List<MortgageRecordViewModel> { new MortgageRecordViewModel { RecordingDate = p.LastSaleDate, LoanAmount = (int)(p.LastSalePrice * 0.8), LoanType = "Conventional", LenderName = "Front Range Savings", BorrowerName = p.Owner1, InterestRate = 3.5m + p.LastSaleDate.Year % 5 * 0.5m, LoanTermYear = "30" } },
                TaxInfo = Enumerable.Range(0, 3).Select(i => new TaxRecordViewModel { AssessmentYear = DateTime.UtcNow.Year - i, TaxYear = DateTime.UtcNow.Year - i, AssessedLandValue = assessed / 4, AssessedLandImprovement = assessed - assessed / 4, TotalAssessedValue = (int)(assessed * (1 - 0.03 * i)), MarketValueYear = DateTime.UtcNow.Year - i, TotalAssessorMarketValue = (int)(p.EstimatedValue * (1 - 0.04 * i)), TotalTaxAmount = (int)(assessed * (1 - 0.03 * i) * 0.011), TaxAccountID = p.Apn.Replace("-", "") }).ToList(),
                Rooms = p.Bedrooms == null ? new List<RoomViewModel>() : Enumerable.Range(1, p.Bedrooms.Value).Select(i => new RoomViewModel { Room = i == 1 ? "Primary bedroom" : $"Bedroom {i}", Dimensions = i == 1 ? "14x16" : "11x12" }).ToList(),
                LegalDescription = new LegalDescriptionViewModel { Apn = p.Apn, Zoning = p.Zoning, LegalTownship = place?.Name, CensusTract = $"08041{p.CityPlaceId:D2}{p.PropertyId % 100:D2}", LegalAbbrDescription = PlatMaps.LegalDescription(p), PlatMapUrl = p.PlatMapUrl },
                PlaceOverview = place == null ? null : new PlaceOverviewViewModel
                {
                    MedianAgeChart = Chart(place, "Median age", "StatsAgeMedianAge"),
                    AverageHouseholdIncomeChart = Chart(place, "Median household income", "StatsIncomeHouseholdMedianDollars"),
                    AverageHouseholdSizeChart = Chart(place, "Average household size", "StatsHousingAverageHouseholdSize")
                }
            };
        }

        private PlaceOverviewChartViewModel Chart(Place place, string name, string stat)
        {
            var county = store.Place(place.ParentPlaceId);
            var towns = store.Data.Places.Where(p => p.ParentPlaceId == county?.PlaceId && p.Stats.ContainsKey(stat)).ToList();
            var points = new List<ChartPointViewModel> { new ChartPointViewModel { X_Label = place.Name, Y_Value = (double)place.Stats.GetValueOrDefault(stat), Y_Label = $"{place.Stats.GetValueOrDefault(stat):N1}" } };
            if (towns.Count > 0) points.Add(new ChartPointViewModel { X_Label = county.Name, Y_Value = (double)towns.Average(t => t.Stats[stat]), Y_Label = $"{towns.Average(t => t.Stats[stat]):N1}" });
            return new PlaceOverviewChartViewModel { ChartName = name, PlaceShortName = place.Name, AddressType = place.AddressType, DataSourceDescription = "ZENDENIX stand-in census figures", Charts = new List<ChartAreaViewModel> { new ChartAreaViewModel { AreaName = name, Series = new List<ChartSeriesViewModel> { new ChartSeriesViewModel { SeriesName = name, Enabled = true, DataPoints = points } } } } };
        }

        private List<ListingPriceChangesViewModel> PriceChanges(Property p, Listing l)
        {
            var list = new List<ListingPriceChangesViewModel>();
            if (l == null) return list;
            list.Add(new ListingPriceChangesViewModel { ChangeDate = l.ListDate, ListPrice = l.OriginalListPrice, ChangeDescription = "Listed" });
            var previous = (decimal)l.OriginalListPrice;
            foreach (var change in l.PriceChanges.OrderByDescending(x => x.DaysAgo))
            {
                list.Add(new ListingPriceChangesViewModel { ChangeDate = Store.Today.AddDays(-change.DaysAgo), ListPrice = change.Price, ListPricePercentChange = Math.Round((change.Price - previous) / previous * 100, 2), ChangeDescription = change.Description });
                previous = change.Price;
            }
            if (l.Status == ListingStatus.Closed && l.ClosePrice != null)
                list.Add(new ListingPriceChangesViewModel { ChangeDate = l.CloseDate.Value, ListPrice = l.ClosePrice, ListPricePercentChange = Math.Round((l.ClosePrice.Value - previous) / previous * 100, 2), ChangeDescription = l.ForLease ? "Leased" : "Sold" });
            return list.OrderByDescending(x => x.ChangeDate).ToList();
        }

        /// <summary>Value from comps: the median price per square foot of the comps times the subject's living area (or building size).</summary>
        private PropertyAnalysisValuationViewModel Valuation(Property p, User user)
        {
            var size = (decimal?)(p.LivingAreaSqFt ?? p.BuildingSizeSqFt);
            var input = user.State.Comps.TryGetValue(p.PropertyId, out var saved) ? saved : null;
            var comps = input?.Comps?.Select(c => (Prop: Prop(c.CompPropertyId), c)).Where(x => x.Prop != null).ToList()
                ?? store.PropertiesIn(p.PropertyMode).Where(x => x.PropertyId != p.PropertyId && x.PropertyType == p.PropertyType && Geo.Miles(x.Centroid, p.Centroid) <= 3)
                    .OrderBy(x => Geo.Miles(x.Centroid, p.Centroid)).Take(5).Select((x, i) => (Prop: x, new PropertyAnalysisPartialCompInputModel { CompPropertyId = x.PropertyId, CompOrgId = x.Primary?.OrgId, CompListingId = x.Primary?.ListingId, ComparisonIndex = i, SortOrder = i })).ToList();
            var perSqFt = comps.Select(x => (decimal?)(x.Prop.LivingAreaSqFt ?? x.Prop.BuildingSizeSqFt) is decimal s && s > 0 ? Search.PriceOf(x.Prop, x.Prop.Find(x.Item2.CompOrgId, x.Item2.CompListingId)) / s : (decimal?)null).Where(x => x != null).Select(x => x.Value).OrderBy(x => x).ToList();
            long? value = perSqFt.Count > 0 && size > 0 ? (long)(perSqFt[perSqFt.Count / 2] * size.Value / 1000) * 1000 : p.EstimatedValue;
            var model = new PropertyAnalysisValuationViewModel
            {
                PreOverrideValue = value, PreOverrideValueFrom = (long?)(value * 0.93), PreOverrideValueTo = (long?)(value * 1.07), PreOverrideValuePerSqFt = size > 0 ? (long?)(value / size) : null,
                Value = value, ValueFrom = (long?)(value * 0.93), ValueTo = (long?)(value * 1.07), ValuePerSqFt = size > 0 ? (long?)(value / size) : null, LastModifiedDate = DateTime.UtcNow,
                Comps = comps.Select(x => new PropertyAnalysisCompViewModel { PropertyId = x.Prop.PropertyId, OrgId = x.Item2.CompOrgId, ListingId = x.Item2.CompListingId, ComparisonIndex = x.Item2.ComparisonIndex, SortOrder = x.Item2.SortOrder, Note = x.Item2.Note, IsNotePublic = x.Item2.IsNotePublic }).ToList()
            };
            if (user.State.Valuations.TryGetValue(p.PropertyId, out var own) && own.Valuation?.Value != null)
            {
                model.Value = own.Valuation.Value; model.ValueFrom = own.Valuation.ValueFrom; model.ValueTo = own.Valuation.ValueTo;
                model.ValuePerSqFt = own.Valuation.ValuePerSqFt ?? (size > 0 ? (long?)(own.Valuation.Value / size) : null);
            }
            return model;
        }

        private void MapProperties(RouteGroupBuilder api)
        {
            var p = api.MapGroup("/properties");
            p.MapGet("/{id:int}/full-details", (HttpContext c, int id) => Prop(id) is Property x ? Json(FullDetails(x, x.Find(Q(c, "orgId"), Q(c, "listingId")), U(c), Mode(c))) : Results.NotFound());
            p.MapGet("/{id:int}/header-details", (HttpContext c, int id) =>
            {
                if (Prop(id) is not Property x) return Results.NotFound();
                var l = x.Find(Q(c, "orgId"), Q(c, "listingId"));
                var change = store.Place(x.CityPlaceId)?.ValueChange12MonthPercent ?? 0;
                return Json(new PropertyHeaderDetailsViewModel
                {
                    PublicRemarks = l?.Remarks, VirtualTourLink = l?.VirtualTourUrl, SoldPrice = l?.Status == ListingStatus.Closed ? l.ClosePrice : x.LastSalePrice,
                    EstimatedValue = x.EstimatedValue, EstimateDate = new DateTime(Store.Today.Year, Store.Today.Month, 1), EstimateYearMonth = Store.Today.ToString("yyyy-MM"), EstimateType = "RVM",
                    EstimatedRangeFrom = (int)(x.EstimatedValue * 0.94), EstimatedRangeTo = (int)(x.EstimatedValue * 1.06), EstimatedValueConfidenceScore = x.Listings.Count > 0 ? 85 : 72,
                    Last12MonthChangePercent = change, Last1MonthChangeAmount = (int)(x.EstimatedValue * change / 100 / 12)
                });
            });
            p.MapGet("/{id:int}/property-facts", (HttpContext c, int id) => Prop(id) is Property x ? Json(Facts(x, x.Find(Q(c, "orgId"), Q(c, "listingId")), U(c), QBool(c, "isLotSizeConversionDisabled"))) : Results.NotFound());
            p.MapPost("/{id:int}/homeFacts", async (HttpContext c, int id) =>
            {
                if (Prop(id) == null) return Results.NotFound();
                var input = await Body<HomeFactsInputModel>(c.Request);
                var overrides = U(c).State.FactOverrides.TryGetValue(id, out var o) ? o : U(c).State.FactOverrides[id] = new Dictionary<int, string>();
                var facts = input?.HomeFacts ?? new List<PropertyFactOverrideValueInputModel>();
                // counts, sizes and years are numbers
                var bad = facts.FirstOrDefault(f => new[] { 2, 3, 4, 5, 6, 8, 9 }.Contains(f.FactTypeId) && !string.IsNullOrWhiteSpace(f.Value)
                    && !(decimal.TryParse(f.Value.Trim(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var n) && n >= 0));
                if (bad != null) return Fail(400, $"'{bad.Value}' is not a valid value for this fact.");
                foreach (var f in facts)
                    if (string.IsNullOrWhiteSpace(f.Value)) overrides.Remove(f.FactTypeId); else overrides[f.FactTypeId] = f.Value.Trim();
                return Json(new object());
            });
            p.MapGet("/{id:int}/photo", (HttpContext c, int id) => Prop(id) is Property x ? Json(search.Detail(x, x.Find(Q(c, "orgId"), Q(c, "listingId")), U(c), Base(c)).ImageUrls) : Results.NotFound());
            p.MapPut("/{id:int}/photo/{type}", async (HttpContext c, int id, string type) =>
            {
                if (!Enum.TryParse<PropertyPhotoType>(type, true, out _)) return Results.NotFound();
                var noteId = await Body<int?>(c.Request);
                var state = U(c).State;
                if (noteId == null) state.CoverPhotoNotes.Remove(id);
                else if (state.Notes.Any(n => n.NoteId == noteId && n.PropertyId == id && n.View.NoteType == NoteType.Photo)) state.CoverPhotoNotes[id] = noteId.Value;
                else return Fail(400, "The note is not a photo of this property.");
                state.Notes.Where(n => n.PropertyId == id).ToList().ForEach(n => n.View.IsNoteReportCoverPage = n.NoteId == noteId);
                return Json(new object());
            });
            p.MapGet("/{id:int}/listingAgents", (HttpContext c, int id) => Prop(id) is Property x
                ? Json((string.IsNullOrEmpty(Q(c, "listingId")) ? x.Listings.Where(l => l.IsOnMarket || l == x.Primary) : new[] { x.Find(Q(c, "orgId"), Q(c, "listingId")) }).Where(l => l != null)
                    .Select(l => new ListingAgentViewModel { AgentName = l.AgentName, AgentPhone = l.AgentPhone, Phone = l.AgentPhone, PhoneNumber = l.AgentPhone, AgentMobilePhone = l.AgentPhone, AgentOfficePhone = l.OfficePhone, OfficePhone = l.OfficePhone }).ToList())
                : Results.NotFound());
            p.MapGet("/{id:int}/orgId", (HttpContext c, int id) => Prop(id)?.Listings.FirstOrDefault(l => l.ListingId == Q(c, "listingId")) is Listing l ? Json(new OrgIdViewModel { OrgId = l.OrgId }) : Results.NotFound());
            p.MapGet("/{id:int}/showingTimeUrl", (HttpContext c, int id) =>
                Prop(id) is not Property x ? Results.NotFound()
                    : x.Find(Q(c, "orgId"), Q(c, "listingId")) is Listing l && l.IsOnMarket
                    ? Json($"https://showings.service.example/schedule?mls={Uri.EscapeDataString(l.OrgId)}&listing={Uri.EscapeDataString(l.ListingId)}&agent={Uri.EscapeDataString(U(c).Email)}")
                    : Results.Content("", "application/json")); // no active listing: no showing to schedule (an empty answer: the app hides the button)
            p.MapGet("/{id:int}/valuateUrl", (HttpContext c, int id) => Prop(id) is Property x
                ? Json($"https://valuate.service.example/property/{x.PropertyId}?mode={QInt(c, "propertyMode") ?? 1}&listing={Uri.EscapeDataString(x.Find(Q(c, "orgId"), Q(c, "listingId"))?.ListingId ?? "")}&criteria={QLong(c, "searchCriteriaId")}&user={U(c).UserId}")
                : Results.NotFound());
            p.MapGet("/{id:int}/propertyValuation", (HttpContext c, int id) => Prop(id) is Property x ? Json(Valuation(x, U(c))) : Results.NotFound());
            p.MapPost("/{id:int}/propertyValuation", async (HttpContext c, int id) =>
            {
                if (Prop(id) == null) return Results.NotFound();
                var input = await Body<PropertyValuationRequestInputModel>(c.Request);
                if (input?.Valuation == null) U(c).State.Valuations.Remove(id); else U(c).State.Valuations[id] = input;
                return Json(new object());
            });
            p.MapPost("/{id:int}/compAnalysis", async (HttpContext c, int id) =>
            {
                if (Prop(id) is not Property x) return Results.NotFound();
                var input = await Body<PropertyAnalysisCompsInputModel>(c.Request) ?? new PropertyAnalysisCompsInputModel();
                input.Comps = (input.Comps ?? new List<PropertyAnalysisPartialCompInputModel>()).Where(cp => Prop(cp.CompPropertyId) != null && cp.CompPropertyId != id).ToList();
                U(c).State.Comps[id] = input;
                return Json(Valuation(x, U(c)));
            });
            p.MapGet("/statusDurationSettings", (HttpContext c) => Json(store.Durations(U(c), Mode(c))));
            p.MapPut("/statusDurationSettings", (HttpContext c) =>
            {
                int? Read(string name) => QInt(c, name) is int v && v >= 0 ? v : null;
                U(c).State.StatusDurations[Mode(c) == PropertyMode.Commercial ? 2 : 1] = new PropertyStatusDurationSettingsViewModel
                {
                    RecentlyClosedWithinDurationInDays = Read("recentlyClosedWithinDays"), ActiveNewWithinDurationInDays = Read("activeNewWithinDurationInDays"),
                    NoLongerOffMarketListingOrSaleAfterDays = Read("noLongerOffMarketListingOrSaleAfterDays")
                };
                return Json(new object());
            });
            p.MapGet("/buyerTours", (HttpContext c) => Json(U(c).State.BuyerTours.Values.OrderBy(t => t.BuyerTourId).ToList()));
            p.MapGet("/buyerTours/{tourId:int}", (HttpContext c, int tourId) => U(c).State.BuyerTours.TryGetValue(tourId, out var t) ? Json(t) : Results.NotFound());
            p.MapPost("/buyerTours", async Task<IResult> (HttpContext c) => SaveTour(U(c), null, await Body<BuyerTourModel>(c.Request)));
            p.MapPut("/buyerTours/{tourId:int}", async (HttpContext c, int tourId) => U(c).State.BuyerTours.ContainsKey(tourId) ? SaveTour(U(c), tourId, await Body<BuyerTourModel>(c.Request)) : Results.NotFound());
        }

        private IResult SaveTour(User user, int? id, BuyerTourModel tour)
        {
            if (tour == null || string.IsNullOrWhiteSpace(tour.Name)) return Fail(400, "A buyer tour needs a name.");
            tour.Properties = (tour.Properties ?? new List<BuyerTourPropertyModel>()).Where(x => Prop(x.PropertyId) != null).ToList();
            tour.Properties.ForEach(x => x.ZipPlaceId ??= Prop(x.PropertyId).ZipPlaceId);
            tour.BuyerTourId = id ?? store.NewTourId();
            user.State.BuyerTours[tour.BuyerTourId.Value] = tour;
            return Json(new BuyerTourIdViewModel { BuyerTourId = tour.BuyerTourId });
        }
        #endregion

        #region Property searches
        private static bool IsDefaultFilters(PropertySearchCriteriaModel c) =>
            c.PriceFrom == null && c.PriceTo == null && c.BedroomsFrom == null && c.BedroomsTo == null && c.BathroomsFrom == null && c.BathroomsTo == null
            && c.LivingAreaInSqFtFrom == null && c.LivingAreaInSqFtTo == null && c.LotSizeInSqFtFrom == null && c.LotSizeInSqFtTo == null && c.YearBuiltFrom == null && c.YearBuiltTo == null
            && !(c.PropertyTypeIds?.Count > 0) && !(c.Keywords?.Count > 0) && c.IncludeOnlyOpenHouses != true && !(c.IncludeDistressedStatuses?.Count > 0)
            && (c.ListingStatusDateRanges == null || c.ListingStatusDateRanges.Select(r => r.ListingStatus).OrderBy(s => s).SequenceEqual(new[] { ListingStatus.Active, ListingStatus.ActiveUnderContract, ListingStatus.Pending }));

        private PropertySearchCriteriaModel Defaults(PropertySearchCriteriaModel from, User user) => new PropertySearchCriteriaModel
        {
            PropertyMode = from.PropertyMode ?? PropertyMode.Residential, SearchType = from.SearchType ?? SearchType.Map, CriteriaType = CriteriaType.AdHocSearch,
            SearchArea = from.SearchArea, Paging = from.Paging, IgnoreMapBoundingBox = true, IncludeTransactionTypeForSale = true, IncludeTransactionTypeForLease = true,
            ListingStatusDateRanges = new[] { ListingStatus.Active, ListingStatus.ActiveUnderContract, ListingStatus.Pending }.Select(s => new ListingStatusDateRange { ListingStatus = s }).ToList()
        };

        private SearchAreaModel PlaceArea(int placeId)
        {
            var place = store.Place(placeId);
            var district = store.Data.Districts.FirstOrDefault(d => d.PlaceId == placeId);
            var name = place?.FullName ?? district?.Name;
            return name == null ? null : new SearchAreaModel
            {
                SearchAreaType = SearchAreaType.AdHocArea, AreaName = name, UserQuery = name,
                AddressDetails = new List<AddressDetailModel> { new AddressDetailModel { AddressType = place?.AddressType ?? AddressType.SchoolDistrict, AddressDetailAddressType = place?.AddressType ?? AddressType.SchoolDistrict, PlaceId = placeId, DisplayName = name, PlaceName = name, Centroid = Geo.Copy(place?.Centroid), IsPlace = true } }
            };
        }

        private StoredCriteria StoreCriteria(User user, PropertySearchCriteriaModel c, long? previousId)
        {
            c.SourceSearchCriteriaId = previousId ?? c.SourceSearchCriteriaId;
            c.CriteriaType ??= CriteriaType.AdHocSearch;
            c.PropertyMode ??= PropertyMode.Residential;
            c.SearchType ??= SearchType.Map;
            c.Sorting ??= search.DefaultSorting();
            c.Paging ??= new PagingInputModel { CurrentPageIndex = 0, CurrentPageSize = int.TryParse(store.Settings(user, c.PropertyMode.Value).FirstOrDefault(s => s.Key == "SearchResultsPageSize")?.Value, out var size) ? size : 50 };
            search.Complete(c);
            return store.SaveCriteria(user.UserId, c);
        }

        /// <summary>What a search asks for (area, sort, filters), without its paging, ids and the names and outlines the server fills in.</summary>
        private static string SearchKey(PropertySearchCriteriaModel criteria)
        {
            var json = Newtonsoft.Json.Linq.JObject.FromObject(criteria);
            foreach (var name in new[] { "Paging", "SearchCriteriaId", "SourceSearchCriteriaId", "SearchArea", "SearchOrAreaName", "AsShortString", "AsUnambiguousString", "AsStringWithSearchAreaType", "AsStringWithAddressType" }) json.Remove(name);
            return json.ToString(Formatting.None) + JsonConvert.SerializeObject(criteria.SearchArea?.AddressDetails);
        }

        private StoredCriteria Criteria(User user, long id) => store.Criteria.TryGetValue(id, out var s) && s.UserId == user.UserId ? s : null;

        private void MapPropertySearches(RouteGroupBuilder api)
        {
            var s = api.MapGroup("/propertysearches");
            s.MapPut("/criteria", async Task<IResult> (HttpContext c) =>
            {
                var user = U(c);
                var criteria = await Body<PropertySearchCriteriaModel>(c.Request) ?? new PropertySearchCriteriaModel();
                var previous = criteria.SearchCriteriaId is long id ? Criteria(user, id) : null;
                // a stored search sent again without its area (new filters: resetFilters, the filters sent replace its own) keeps its area
                if (criteria.SearchArea == null && previous != null) criteria.SearchArea = Search.Copy(previous.Criteria.SearchArea);
                // the same search asks for its next pages; a search changed in area, sort or filters starts again from the first page
                if (previous != null && criteria.Paging != null && SearchKey(previous.Criteria) != SearchKey(criteria)) criteria.Paging.CurrentPageIndex = 0;
                if (QInt(c, "placeId") is int placeId) criteria.SearchArea = PlaceArea(placeId) ?? criteria.SearchArea;
                if (QLong(c, "searchAreaId") is long areaId)
                {
                    var marketArea = user.State.MarketAreas.FirstOrDefault(m => m.MarketAreaId == areaId);
                    var source = marketArea != null ? PlaceArea(marketArea.PlaceId) : Search.Copy(Criteria(user, areaId)?.Criteria.SearchArea);
                    if (source == null) return Fail(404, $"No search area {areaId}.");
                    source.SearchAreaId = areaId;
                    criteria.SearchArea = source;
                    criteria.SourceSearchAreaId = areaId;
                }
                // a search carries the saved search it comes from (the saved one it re-runs, or the one its previous search or the app's copy came from), no other
                criteria.SourceSearchCriteriaId = new[] { previous?.Id, previous?.Criteria.SourceSearchCriteriaId, criteria.SourceSearchCriteriaId }.FirstOrDefault(x => x is long id && user.State.SavedSearches.ContainsKey(id));
                var stored = StoreCriteria(user, criteria, null);
                // the search runs in the area sent; without includeSearchArea its outline is not handed back to be drawn
                if (!QBool(c, "includeSearchArea", true)) stored.Criteria.SearchArea.SearchAreaMapPolygons = null;
                return Json(new SaveSearchCriteriaViewModel { Criteria = stored.Criteria, HasDefaultSort = search.IsDefaultSort(stored.Criteria.Sorting), HasDefaultFilters = IsDefaultFilters(stored.Criteria) });
            });
            s.MapGet("/criteria/{id:long}", (HttpContext c, long id) => Criteria(U(c), id) is StoredCriteria x ? Json(x.Criteria) : Results.NotFound());
            s.MapGet("/results/{id:long}", (HttpContext c, long id) => Criteria(U(c), id) is StoredCriteria x
                ? Json(search.Run(x.Criteria, U(c), Base(c), QInt(c, "maxCount"), IsDefaultFilters(x.Criteria))) : Results.NotFound());
            s.MapPost("/results/count", async Task<IResult> (HttpContext c) =>
            {
                var criteria = await Body<PropertySearchCriteriaModel>(c.Request);
                return criteria == null ? Fail(400, "Criteria are required.") : Json(search.Filter(criteria, U(c)).Count);
            });
            s.MapPost("/results/by-key", async Task<IResult> (HttpContext c) =>
            {
                var key = await Body<PropertyKeyInputModel>(c.Request);
                return key != null && Prop(key.PropertyId) is Property x ? Json(search.Detail(x, x.Find(key.OrgId, key.ListingId), U(c), Base(c))) : Results.NotFound();
            });
            s.MapPost("/results/by-keys", async Task<IResult> (HttpContext c) =>
                Json((await Body<List<PropertyKeyInputModel>>(c.Request) ?? new List<PropertyKeyInputModel>()).Where(k => k != null && Prop(k.PropertyId) != null)
                    .Select(k => search.Detail(Prop(k.PropertyId), Prop(k.PropertyId).Find(k.OrgId, k.ListingId), U(c), Base(c))).ToList()));
            s.MapPost("/results/comps", (HttpContext c) =>
            {
                if (QInt(c, "propertyId") is not int pid || Prop(pid) is not Property subject) return Results.NotFound();
                var radius = QDec(c, "radiusInMiles") ?? 1;
                var criteria = new PropertySearchCriteriaModel
                {
                    PropertyMode = subject.PropertyMode, SearchType = SearchType.ValuationCompProperties, CriteriaType = CriteriaType.AdHocSearch,
                    SubjectPropertyId = pid, SubjectPropertyOrgId = Q(c, "orgId"), SubjectPropertyListingId = Q(c, "listingId"),
                    IncludeTransactionTypeForSale = true, IncludeTransactionTypeForLease = false, IncludeTransactionTypePublicRecord = true,
                    PropertyTypeIds = new List<int> { (int)subject.PropertyType },
                    ListingStatusDateRanges = new List<ListingStatusDateRange> { new() { ListingStatus = ListingStatus.Closed, DaysFrom = -365 }, new() { ListingStatus = ListingStatus.Active }, new() { ListingStatus = ListingStatus.ActiveUnderContract }, new() { ListingStatus = ListingStatus.Pending } },
                    Sorting = new SortingModel { CurrentSortColumnId = 9, CurrentSortDirection = SortDirection.Ascending },
                    Paging = new PagingInputModel { CurrentPageIndex = 0, CurrentPageSize = QInt(c, "pageSize") ?? 50 },
                    SearchArea = new SearchAreaModel { SearchAreaType = SearchAreaType.AdHocArea, AreaName = $"{radius:0.##} miles around {subject.StreetAddress}", AddressDetails = new List<AddressDetailModel> { new() { AddressType = AddressType.UserDefinedCircle, AddressDetailAddressType = AddressType.UserDefinedCircle, AddressDetailCentroid = Geo.Copy(subject.Centroid), RadiusInMiles = radius } } }
                };
                var stored = StoreCriteria(U(c), criteria, null);
                var found = search.Sort(search.Filter(criteria, U(c)).Where(x => x.Property.PropertyId != pid).ToList(), criteria.Sorting, subject.Centroid);
                var paging = Search.Page(found, 0, criteria.Paging.CurrentPageSize, out var page);
                return Json(new CompPropertySearchViewModel { Criteria = stored.Criteria, AreaName = criteria.SearchArea.AreaName, Paging = paging, Results = page.Select(x => search.Detail(x.Property, x.Listing, U(c), Base(c))).ToList(), HasDefaultFilters = true });
            });
            s.MapPost("/results/surrounding", async Task<IResult> (HttpContext c) =>
            {
                var polygon = await Body<GeoPolygonModel>(c.Request);
                if (polygon?.Points == null || polygon.Points.Count < 3) return Fail(400, "A polygon of at least three points is required.");
                var inside = store.PropertiesIn(Mode(c)).Where(x => Geo.InPolygon(x.Centroid, polygon.Points)).ToList();
                var withListings = QBool(c, "includeNonPublicRecords", true);
                return Json(new SurroundingPropertiesViewModel
                {
                    PublicRecords = inside.Where(x => !withListings || x.Primary == null).Select(x => search.Surrounding(x, null, U(c), Base(c))).ToList(),
                    NonPublicRecords = withListings ? inside.Where(x => x.Primary != null).Select(x => search.Surrounding(x, x.Primary, U(c), Base(c))).ToList() : new List<SurroundingPropertyViewModel>()
                });
            });
            s.MapGet("/results/{id:int}/listings", (HttpContext c, int id) => Prop(id) is Property x
                ? Json(x.Listings.OrderBy(l => l.ListedDaysAgo).Select(l => search.Detail(x, l, U(c), Base(c))).ToList()) : Results.NotFound());
            s.MapGet("/results/{id:int}/price-changes", (HttpContext c, int id) => Prop(id) is Property x ? Json(PriceChanges(x, x.Find(Q(c, "orgId"), Q(c, "listingId")))) : Results.NotFound());
            s.MapGet("/lookups/sort-columns", (HttpContext c) =>
            {
                var type = (SearchType)(QInt(c, "searchType") ?? 1);
                return Json(store.Data.SortColumns.Where(x => x.Modes.Contains((int)Mode(c)) && (x.SearchTypes.Count == 0 ? type != SearchType.Schools : x.SearchTypes.Contains((int)type)) && (x.Field != "distance" || type is SearchType.Map or SearchType.ValuationCompProperties or SearchType.Properties))
                    .Select(x => new SortColumnViewModel { SortColumnId = x.Id, Description = x.Description, DefaultSortDirection = x.Direction }).ToList());
            });
            s.MapPost("/standardize", async Task<IResult> (HttpContext c) =>
            {
                var input = await Body<PropertyAddressStandardizationInputModel>(c.Request) ?? new PropertyAddressStandardizationInputModel();
                var near = Point(QDec(c, "userLatitude"), QDec(c, "userLongitude"));
                var query = input.Criteria?.SearchArea?.UserQuery ?? input.Location?.Description;
                if (string.IsNullOrWhiteSpace(query) && input.Location?.PropertyId == null && input.Location?.PlaceId == null) return Fail(400, "Nothing to standardize.");
                var result = search.Standardize(query, input.Location, input.Criteria, near, input.Criteria?.PropertyMode ?? input.Location?.PropertyMode);
                // the single match's criteria are kept, as the app searches them by their id without saving them again
                if (result.SingleMatchCriteria != null) result.SingleMatchCriteria = StoreCriteria(U(c), result.SingleMatchCriteria, null).Criteria;
                return Json(result);
            });
        }
        #endregion

        #region Notes
        private void MapNotes(RouteGroupBuilder api)
        {
            var p = api.MapGroup("/properties");
            p.MapGet("/{id:int}/notes", (HttpContext c, int id) => Json(U(c).State.Notes.Where(n => n.PropertyId == id)
                .OrderBy(n => n.View.SortOrder ?? int.MaxValue).ThenByDescending(n => n.View.CreatedDateTime).Select(n => n.View).ToList()));
            p.MapPut("/{id:int}/notes", async (HttpContext c, int id) =>
            {
                var property = Prop(id);
                var input = await Body<PropertyNoteInputModel>(c.Request);
                if (property == null) return Results.NotFound();
                if (input == null) return Fail(400, "A note is required.");
                var binary = string.IsNullOrEmpty(input.NoteBinary) ? null : Convert.FromBase64String(input.NoteBinary);
                if (input.NoteType == NoteType.TextNote && string.IsNullOrWhiteSpace(input.NoteText)) return Fail(400, "A text note needs text.");
                if (input.NoteType != NoteType.TextNote && binary == null && input.NoteId == null) return Fail(400, "A photo or voice note needs its content.");
                var state = U(c).State;
                var note = input.NoteId is int nid ? state.Notes.FirstOrDefault(n => n.NoteId == nid && n.PropertyId == id) : null;
                if (input.NoteId != null && note == null) return Results.NotFound();
                if (note == null) state.Notes.Add(note = new Note { NoteId = store.NewNoteId(), PropertyId = id, View = new PropertyNoteViewModel { CreatedDateTime = DateTime.UtcNow, BatchId = input.BatchId == Guid.Empty ? Guid.NewGuid() : input.BatchId } });
                note.PropertyAddress = input.PropertyAddress ?? property.FullAddress;
                if (binary != null) note.Binary = binary;
                var v = note.View;
                v.NoteId = note.NoteId; v.NoteType = input.NoteType; v.ContentType = input.ContentType; v.NoteText = input.NoteText; v.IsBinary = note.Binary != null;
                v.Product = input.Product == 0 ? Product.MobileApp : input.Product; v.IsNotePublic = input.IsNotePublic; v.SortOrder = input.SortOrder; v.LastModifiedDateTime = DateTime.UtcNow;
                v.IsNoteReportCoverPage = state.CoverPhotoNotes.TryGetValue(id, out var cover) && cover == note.NoteId;
                return Json(new SavePropertyNoteViewModel { NoteId = note.NoteId });
            });
            p.MapGet("/{id:int}/notes/{noteId:int}", (HttpContext c, int id, int noteId) =>
            {
                var note = U(c).State.Notes.FirstOrDefault(n => n.NoteId == noteId && n.PropertyId == id);
                if (note == null) return Results.NotFound();
                if (note.Binary == null) return Results.Bytes(Encoding.UTF8.GetBytes(note.View.NoteText ?? ""), "text/plain");
                var type = note.View.ContentType switch { ContentType.ImageJpg => "image/jpeg", ContentType.ImagePng => "image/png", ContentType.ImageGif => "image/gif", ContentType.AudioMp3 => "audio/mpeg", ContentType.AudioMp4 => "audio/mp4", ContentType.AudioWav => "audio/wav", _ => "application/octet-stream" };
                return Results.Bytes(note.Binary, type);
            });
            p.MapDelete("/{id:int}/notes/{noteId:int}", (HttpContext c, int id, int noteId) =>
            {
                var state = U(c).State;
                if (state.Notes.RemoveAll(n => n.NoteId == noteId && n.PropertyId == id) == 0) return Results.NotFound();
                if (state.CoverPhotoNotes.TryGetValue(id, out var cover) && cover == noteId) state.CoverPhotoNotes.Remove(id);
                return Json(new object());
            });
            p.MapGet("/notes/recent", (HttpContext c) =>
            {
                var groups = U(c).State.Notes.Where(n => Prop(n.PropertyId) is Property x && x.PropertyMode == Mode(c)).GroupBy(n => n.PropertyId)
                    .Select(g => (Prop: Prop(g.Key), Notes: g.ToList())).OrderByDescending(g => g.Notes.Max(n => n.View.CreatedDateTime)).ToList();
                var paging = Search.Page(groups, QInt(c, "pageIndex") ?? 0, QInt(c, "pageSize") ?? 10, out var page);
                return Json(new PropertiesWithNotesViewModel
                {
                    Paging = paging,
                    Properties = page.Select(g => new PropertyWithNotesViewModel
                    {
                        PropertyId = g.Prop.PropertyId, StreetAddress = g.Prop.StreetAddress, City = g.Prop.City, State = g.Prop.State, Zip = g.Prop.Zip, Centroid = Geo.Copy(g.Prop.Centroid),
                        NoteCount = g.Notes.Count, LastNoteCreatedDateTime = g.Notes.Max(n => n.View.CreatedDateTime),
                        UniformNoteType = g.Notes.Select(n => n.View.NoteType).Distinct().Count() == 1 ? (int)g.Notes[0].View.NoteType : null
                    }).ToList()
                });
            });
        }
        #endregion

        #region Saved and recent
        private long RecentSearch(User user, PropertyMode mode, SearchType type, LocationModel location, long? criteriaId, GeoPointModel center = null, decimal? radius = null, string description = null)
        {
            long id;
            if (criteriaId is long given && Criteria(user, given) != null) id = given;
            else
            {
                PropertySearchCriteriaModel criteria;
                if (center != null)
                {
                    criteria = Defaults(new PropertySearchCriteriaModel { PropertyMode = mode, SearchType = type }, user);
                    criteria.SearchArea = new SearchAreaModel { SearchAreaType = SearchAreaType.AdHocArea, AreaName = description, AddressDetails = new List<AddressDetailModel> { new() { AddressType = AddressType.UserDefinedCircle, AddressDetailAddressType = AddressType.UserDefinedCircle, AddressDetailCentroid = center, RadiusInMiles = radius } } };
                }
                else criteria = search.CriteriaFor(location, Defaults(new PropertySearchCriteriaModel { PropertyMode = mode, SearchType = type }, user));
                id = StoreCriteria(user, criteria, null).Id;
            }
            var recent = new RecentSearchViewModel
            {
                LocationType = location?.LocationType ?? LocationType.Other, AddressType = location?.AddressType ?? AddressType.UserDefinedCircle, PlaceId = location?.PlaceId, SearchAreaId = location?.SearchAreaId,
                PropertyId = location?.PropertyId, OrgId = location?.OrgId, ListingId = location?.ListingId, ApnOrTaxId = location?.ApnOrTaxId, PropertyMode = mode,
                Description = description ?? location?.Description ?? store.Criteria[id].Criteria.SearchArea?.AreaName, Centroid = Geo.Copy(center ?? location?.Centroid),
                Type = type.ToString(), DeviceMode = DeviceMode.MobileApi, SearchCriteriaId = id, SearchDateTime = DateTime.UtcNow
            };
            user.State.RecentSearches.RemoveAll(r => r.Description == recent.Description && r.PropertyMode == mode && r.Type == recent.Type);
            user.State.RecentSearches.Insert(0, recent);
            return id;
        }

        private void MapSavedAndRecent(RouteGroupBuilder api)
        {
            api.MapGet("/saved/properties", (HttpContext c) => Json(U(c).State.SavedProperties.Values.Where(sp => sp.Mode == Mode(c) && Prop(sp.PropertyId) != null).OrderByDescending(sp => sp.Saved)
                .Select(sp => search.Detail(Prop(sp.PropertyId), Prop(sp.PropertyId).Primary, U(c), Base(c))).ToList()));
            api.MapPost("/saved/properties/{id:int}", async (HttpContext c, int id) =>
            {
                if (Prop(id) is not Property x) return Results.NotFound();
                var name = await RawString(c.Request);
                U(c).State.SavedProperties[id] = new SavedProperty { PropertyId = id, DisplayName = string.IsNullOrWhiteSpace(name) ? x.StreetAddress : name.Trim(), Mode = Mode(c), Saved = DateTime.UtcNow };
                return Json(new object());
            });
            api.MapDelete("/saved/properties/{id:int}", (HttpContext c, int id) => U(c).State.SavedProperties.Remove(id) ? Results.Ok() : Results.NotFound());
            api.MapGet("/saved/searches", (HttpContext c) => Json(U(c).State.SavedSearches.Values.Select(ss => (ss, Criteria(U(c), ss.SearchCriteriaId)?.Criteria)).Where(x => x.Criteria != null && (x.Criteria.PropertyMode ?? PropertyMode.Residential) == Mode(c))
                .OrderByDescending(x => x.ss.Modified).Select(x => new SavedPropertySearchDetailViewModel
                {
                    SearchCriteriaId = x.ss.SearchCriteriaId, Name = x.ss.Name, PropertyMode = x.Criteria.PropertyMode ?? PropertyMode.Residential, SearchType = x.Criteria.SearchType ?? SearchType.Map,
                    AddressType = x.Criteria.SearchArea?.AddressDetails?.FirstOrDefault()?.AddressDetailAddressType, LastModifiedDateTime = x.ss.Modified
                }).ToList()));
            api.MapPost("/saved/searches/{id:long}", (HttpContext c, long id) =>
            {
                var user = U(c);
                if (Criteria(user, id) is not StoredCriteria source) return Results.NotFound();
                var name = string.IsNullOrWhiteSpace(Q(c, "displayName")) ? source.Criteria.SearchArea?.AreaName ?? $"Search {id}" : Q(c, "displayName").Trim();
                if (QLong(c, "originalSearchCriteriaId") is long original) user.State.SavedSearches.Remove(original);
                var copy = Search.Copy(source.Criteria);
                copy.CriteriaType = CriteriaType.SavedSearch; copy.SearchName = name;
                var stored = StoreCriteria(user, copy, id);
                user.State.SavedSearches[stored.Id] = new SavedSearch { SearchCriteriaId = stored.Id, Name = name, Modified = DateTime.UtcNow };
                user.State.RecentSearches.Where(r => r.SearchCriteriaId == id).ToList().ForEach(r => r.IsSaved = true);
                return Json(stored.Id);
            });
            api.MapDelete("/saved/searches/{id:long}", (HttpContext c, long id) => U(c).State.SavedSearches.Remove(id) ? Results.Ok() : Results.NotFound());

            api.MapGet("/recent/properties", (HttpContext c) =>
            {
                var items = U(c).State.RecentProperties.Where(r => r.Mode == Mode(c) && Prop(r.PropertyId) != null).ToList();
                var paging = Search.Page(items, QInt(c, "pageIndex") ?? 0, QInt(c, "pageSize") ?? 10, out var page);
                return Json(new RecentPropertiesViewModel
                {
                    Paging = paging,
                    Properties = page.Select(r => search.Fill(new RecentPropertyDetailViewModel { ViewDateTime = r.Viewed, DeviceMode = r.DeviceMode }, Prop(r.PropertyId), Prop(r.PropertyId).Find(r.OrgId, r.ListingId), U(c), Base(c))).ToList()
                });
            });
            api.MapPost("/recent/properties", (HttpContext c) =>
            {
                if (QInt(c, "propertyId") is not int id || Prop(id) is not Property x) return Results.NotFound();
                var recent = U(c).State.RecentProperties;
                recent.RemoveAll(r => r.PropertyId == id);
                recent.Insert(0, new RecentProperty { PropertyId = id, OrgId = Q(c, "orgId"), ListingId = Q(c, "listingId"), Description = Q(c, "description") ?? x.FullAddress, Mode = Mode(c), DeviceMode = (DeviceMode)(QInt(c, "deviceMode") ?? 2), Viewed = DateTime.UtcNow });
                return Json(new object());
            });
            api.MapPost("/recent/properties/by-location", async Task<IResult> (HttpContext c) =>
            {
                var location = await Body<LocationModel>(c.Request);
                if (location?.PropertyId is not int id || Prop(id) is not Property x) return Fail(400, "The location is not a property.");
                var recent = U(c).State.RecentProperties;
                recent.RemoveAll(r => r.PropertyId == id);
                recent.Insert(0, new RecentProperty { PropertyId = id, OrgId = location.OrgId, ListingId = location.ListingId, Description = location.Description ?? x.FullAddress, Mode = location.PropertyMode ?? x.PropertyMode, DeviceMode = DeviceMode.MobileApi, Viewed = DateTime.UtcNow });
                return Json(new object());
            });
            api.MapGet("/recent/searches", (HttpContext c) =>
            {
                var type = QInt(c, "searchType");
                var list = U(c).State.RecentSearches.Where(r => r.PropertyMode == Mode(c) && (type == null || type == (int)SearchType.Search || r.Type == ((SearchType)type).ToString())).Take(QInt(c, "count") ?? 10).ToList();
                list.ForEach(r => r.IsSaved = r.SearchCriteriaId is long id && U(c).State.SavedSearches.Values.Any(ss => Criteria(U(c), ss.SearchCriteriaId)?.Criteria.SourceSearchCriteriaId == id || ss.SearchCriteriaId == id));
                return Json(list);
            });
            api.MapPost("/recent/searches/by-location", async Task<IResult> (HttpContext c) =>
            {
                var location = await Body<LocationModel>(c.Request);
                if (location == null) return Fail(400, "A location is required.");
                return Json(RecentSearch(U(c), Mode(c), (SearchType)(QInt(c, "searchType") ?? 2), location, QLong(c, "searchCriteriaId")));
            });
            api.MapPost("/recent/searches/by-radius", (HttpContext c) =>
            {
                var center = Point(QDec(c, "userLatitude"), QDec(c, "userLongitude"));
                if (center == null || !(QDec(c, "radiusInMiles") > 0)) return Fail(400, "A centre and a radius are required.");
                return Json(RecentSearch(U(c), Mode(c), (SearchType)(QInt(c, "searchType") ?? 2), null, QLong(c, "searchCriteriaId"), center, QDec(c, "radiusInMiles"), Q(c, "userQuery")));
            });
        }
        #endregion

        #region Reports
        private ReportViewModel ReportView(Report r, string baseUrl)
        {
            Expire(r);
            return new ReportViewModel
            {
                ReportId = r.ReportId, ReportType = r.Type.ReportType, ReportStatus = r.Status, PropertyId = r.PropertyId, RequestDateTime = r.Requested,
                DeliveryMethod = r.Request.DeliveryMethod, DeliveryCCUser = r.Request.DeliveryCCUser, DeliveryRecipientEmails = r.Request.DeliveryRecipientEmails,
                ReportUrl = r.Status is ReportStatus.Generated or ReportStatus.Delivered ? $"{baseUrl}/v20190417/reports/{r.ReportId}/document?key={r.Key}" : null
            };
        }

        private string Subject(ReportRequestSearchAreaInputModel area) =>
            area?.PropertyId is int pid && Prop(pid) is Property p ? p.FullAddress
            : area?.SchoolId is int sid && store.School(sid) is School s ? s.Name
            : area?.PlaceId is int plid && store.Place(plid) is Place pl ? pl.FullName
            : area?.SearchAreaId is int aid ? store.Criteria.TryGetValue(aid, out var sc) ? sc.Criteria.SearchArea?.AreaName : null : null;

        /// <summary>A photo selector's choices: the subject property's photos (value: its number, text: its address).</summary>
        private List<LookupViewModelOfString> Photos(HttpContext c, ReportRequestSearchAreaInputModel area) =>
            area?.PropertyId is int pid && Prop(pid) is Property p
                ? Enumerable.Range(1, Math.Max(1, p.Primary?.PhotoCount ?? 1)).Select(n => new LookupViewModelOfString { Value = n.ToString(), Description = search.PhotoUrl(Base(c), pid, n) }).ToList()
                : new List<LookupViewModelOfString>();

        private string Fill(string template, ReportRequestSearchAreaInputModel area) => (template ?? "")
            .Replace("{photo}", area?.PropertyId != null ? "1" : "")
            .Replace("{address}", area?.PropertyId is int pid ? Prop(pid)?.FullAddress : Subject(area))
            .Replace("{place}", Subject(area)).Replace("{school}", Subject(area)).Trim();

        /// <summary>A generated report's document is kept ReportDocumentDays; then its status says so (a re-run makes it anew).</summary>
        private static void Expire(Report r)
        {
            if (r.Status is ReportStatus.Generated or ReportStatus.Delivered && r.Requested < DateTime.UtcNow.AddDays(-Store.ReportDocumentDays))
                r.Status = ReportStatus.ReportDocumentNoLongerExists;
        }

        /// <summary>A poll of a requested report: it is generated after ReportPollsUntilComplete polls (an emailed one is mailed then,
        /// and shows as delivered from the next poll on).</summary>
        private void Poll(Report report)
        {
            if (report.Status is ReportStatus.Pending or ReportStatus.Queued or ReportStatus.Generating)
            {
                report.Polls++;
                report.Status = report.Polls >= store.ReportPollsUntilComplete ? ReportStatus.Generated : ReportStatus.Generating;
                if (report.Status == ReportStatus.Generated && report.Request.DeliveryMethod == ReportDeliveryMethod.Email)
                    Console.WriteLine($"[mail] report {report.ReportId} '{report.Title}' to {string.Join(", ", report.Request.DeliveryRecipientEmails ?? new List<string>())}: {Links.ReportLink(report)}");
            }
            else if (report.Status == ReportStatus.Generated && report.Request.DeliveryMethod == ReportDeliveryMethod.Email)
                report.Status = ReportStatus.Delivered;
        }

        private void MapReports(RouteGroupBuilder api)
        {
            var r = api.MapGroup("/reports");
            r.MapGet("/reportTypes", (HttpContext c) => Json(store.Data.ReportTypes.Where(t => t.Mode == (ReportMode)(QInt(c, "reportMode") ?? 1)).OrderBy(t => t.SortOrder)
                .Select(t => new ReportTypeViewModel { ReportType = t.ReportType, Name = t.Name, Abbreviation = t.Abbreviation, Description = t.Description, SortOrder = t.SortOrder, SamplePageCount = t.SamplePageCount }).ToList()));
            r.MapGet("/choices", (HttpContext c) =>
            {
                var mode = (ReportMode)(QInt(c, "reportMode") ?? 1);
                var types = store.Data.ReportTypes.Where(t => t.Mode == mode && (QInt(c, "reportType") == null || (int)t.ReportType == QInt(c, "reportType"))).ToList();
                var area = new ReportRequestSearchAreaInputModel { PropertyId = QInt(c, "propertyId"), OrgId = Q(c, "orgId"), ListingId = Q(c, "listingId"), SearchAreaId = (int?)(QLong(c, "propertiesSearchCriteriaId") ?? QLong(c, "searchAreaId")) };
                if (area.PropertyId != null && Prop(area.PropertyId.Value) == null) return Results.NotFound();
                MobileReportPartViewModel Part(ReportTypeSeed t, ReportPartSeed p, ReportPartType type) => new MobileReportPartViewModel
                {
                    PartId = p.PartId, Label = p.Label, IsCoverPage = p.IsCoverPage, IsIncluded = true, ReportType = t.ReportType, PartType = type,
                    Children = p.Children.Select(ch => Part(t, ch, type == ReportPartType.Section ? ReportPartType.Element : ReportPartType.SubElement)).ToList()
                };
                return Json(new ReportMetadataViewModel
                {
                    ReportParts = types.SelectMany(t => t.Parts.Select(p => Part(t, p, ReportPartType.Section))).ToList(),
                    ReportParameters = types.SelectMany(t => t.Parameters.Select(p => new ReportMetadataParameterViewModel
                    {
                        ReportType = t.ReportType, ReportParameterId = p.Id, ReportParameterType = p.Type, Label = p.Label, IsRequired = p.IsRequired, MaxLength = p.MaxLength, IsNumericalRangeSlider = p.IsNumericalRangeSlider, IsNumericalRangeBox = p.IsNumericalRangeBox,
                        Value = Fill(p.Value, area), ResetValue = Fill(p.Value, area), Choices = p.Type == ReportParameterType.PhotoSelector ? Photos(c, area) : p.Choices, ReportSectionIds = t.Parts.Select(x => x.PartId).ToList()
                    })).ToList()
                });
            });
            r.MapPost("/request", async Task<IResult> (HttpContext c) =>
            {
                var user = U(c);
                var request = await Body<ReportRequestInputModel>(c.Request);
                var type = store.Data.ReportTypes.FirstOrDefault(t => t.ReportType == request?.ReportType);
                if (request == null || type == null) return Fail(400, "Unknown report type.");
                var area = request.SearchArea;
                var ok = type.Area switch
                {
                    "property" => area?.PropertyId is int pid && Prop(pid) != null,
                    "school" => store.School(area?.SchoolId) != null,
                    _ => store.Place(area?.PlaceId) != null || (area?.SearchAreaId is int aid && store.Criteria.ContainsKey(aid)) || (area?.PropertyId is int p2 && Prop(p2) != null)
                };
                if (!ok) return Fail(400, $"A {type.Name} needs a {type.Area}.");
                if (request.DeliveryMethod == ReportDeliveryMethod.Email && !(request.DeliveryRecipientEmails?.Any(e => e.Contains('@')) == true) && !request.DeliveryCCUser)
                    return Fail(400, "An emailed report needs a recipient.");
                var subject = Subject(area);
                var queued = store.Reports.Values.FirstOrDefault(x => x.UserId == user.UserId && x.Type == type && Subject(x.Request.SearchArea) == subject && x.Status is ReportStatus.Pending or ReportStatus.Queued or ReportStatus.Generating);
                if (queued != null) return Json(new ReportRequestViewModel { IsReportAlreadyQueued = true });
                if (store.Reports.Values.Count(x => x.UserId == user.UserId && x.Requested > DateTime.UtcNow.AddHours(-1)) >= 50) return Json(new ReportRequestViewModel { IsReportFrequencyCapped = true });
                var values = request.ReportParameterValues ?? new List<KeyValuePairOfInt32AndString>();
                var titleParameter = type.Parameters.FirstOrDefault(p => p.Type == ReportParameterType.Text);
                var title = values.FirstOrDefault(v => v.Key == titleParameter?.Id)?.Value ?? Fill(titleParameter?.Value, area) ?? type.Name;
                // a part is in the report when it is included and so is the part it belongs to
                bool Included(ReportPartSeed p) => request.IncludedReportParts == null || request.IncludedReportParts.Count == 0 || request.IncludedReportParts.Any(i => i.PartId == p.PartId);
                IEnumerable<ReportPartSeed> All(ReportPartSeed p) => Included(p) ? new[] { p }.Concat(p.Children.SelectMany(All)) : Enumerable.Empty<ReportPartSeed>();
                var parts = type.Parts.SelectMany(All).Select(p => p.Label);
                var report = new Report { ReportId = store.NewReportId(), UserId = user.UserId, Key = Auth.RandomToken(9), Request = request, Type = type, Requested = DateTime.UtcNow, Title = title };
                report.Lines.Add($"{type.Name} - {subject}");
                if (area?.PropertyId is int propId && Prop(propId) is Property prop)
                {
                    var listing = prop.Find(area.OrgId, area.ListingId);
                    report.Lines.Add($"{Search.TypeText(prop.PropertyType)}: {prop.Bedrooms?.ToString() ?? "-"} beds, {prop.Bathrooms?.ToString() ?? "-"} baths, {(prop.LivingAreaSqFt ?? prop.BuildingSizeSqFt)?.ToString("N0") ?? "-"} sq ft, built {prop.YearBuilt?.ToString() ?? "-"}");
                    report.Lines.Add($"{Search.StatusText(prop, listing)}: {Search.Money(Search.PriceOf(prop, listing))}  (estimated value {Search.Money(prop.EstimatedValue)})");
                }
                if (area?.PropertyId is int subjectId && Prop(subjectId) is Property analysed && user.State.Comps.ContainsKey(subjectId))
                {
                    // the user's comp analysis of the subject: its comps and the price the user settled on
                    var valuation = Valuation(analysed, user);
                    report.Lines.Add("Comps: " + string.Join("; ", valuation.Comps.Select(x => Prop(x.PropertyId)?.StreetAddress)));
                    report.Lines.Add($"Suggested price: {Search.Money(valuation.Value ?? 0)} ({Search.Money(valuation.ValueFrom ?? 0)} - {Search.Money(valuation.ValueTo ?? 0)})");
                }
                if (request.BuyerTourId is int tourId && user.State.BuyerTours.TryGetValue(tourId, out var tour))
                    report.Lines.AddRange(tour.Properties.Select((x, i) => $"Stop {i + 1}: {Prop(x.PropertyId)?.FullAddress}{(string.IsNullOrWhiteSpace(x.Note) ? "" : " - " + x.Note)}"));
                if (!string.IsNullOrWhiteSpace(request.RecipientName)) report.Lines.Add($"Prepared for: {request.RecipientName}");
                report.Lines.Add($"Prepared by: {user.FirstName} {user.LastName}, {store.Profile(user).OfficeName}");
                report.Lines.Add($"Requested: {report.Requested:yyyy-MM-dd HH:mm} UTC");
                if (!string.IsNullOrWhiteSpace(request.RecipientMessage)) report.Lines.Add($"Message: {request.RecipientMessage}");
                report.Lines.Add("Contents: " + string.Join(", ", parts));
                foreach (var v in values.Where(v => v.Key != titleParameter?.Id))
                    report.Lines.Add($"{type.Parameters.FirstOrDefault(p => p.Id == v.Key)?.Label ?? $"Option {v.Key}"}: {v.Value}");
                store.Reports[report.ReportId] = report;
                return Json(new ReportRequestViewModel { ReportId = report.ReportId });
            });
            r.MapGet("/{id:long}/status", (HttpContext c, long id) =>
            {
                if (!store.Reports.TryGetValue(id, out var report) || report.UserId != U(c).UserId) return Results.NotFound();
                Poll(report);
                return Json(new ReportStatusViewModel { ReportStatus = report.Status });
            });
            // the app's polling service reads the whole report: each read is a poll
            r.MapGet("/{id:long}", (HttpContext c, long id) =>
            {
                if (!store.Reports.TryGetValue(id, out var report) || report.UserId != U(c).UserId) return Results.NotFound();
                Poll(report);
                return Json(ReportView(report, Base(c)));
            });
            r.MapPut("/{id:long}/rerun", (HttpContext c, long id) =>
            {
                if (!store.Reports.TryGetValue(id, out var report) || report.UserId != U(c).UserId) return Results.NotFound();
                report.Status = ReportStatus.Pending; report.Polls = 0; report.Requested = DateTime.UtcNow; report.Key = Auth.RandomToken(9);
                return Json(new object());
            });
            r.MapGet("/recent", (HttpContext c) =>
            {
                var mode = (ReportMode)(QInt(c, "reportMode") ?? 1);
                var list = store.Reports.Values.Where(x => x.UserId == U(c).UserId && x.Type.Mode == mode).OrderByDescending(x => x.Requested).ToList();
                var paging = Search.Page(list, QInt(c, "pageIndex") ?? 0, QInt(c, "pageSize") ?? 10, out var page);
                return Json(new RecentReportsViewModel
                {
                    Paging = paging,
                    Reports = page.Select(x => { var v = ReportView(x, Base(c)); return new RecentReportViewModel { ReportId = v.ReportId, ReportType = v.ReportType, ReportStatus = v.ReportStatus, ReportUrl = v.ReportUrl, PropertyId = v.PropertyId, ReportTypeName = x.Type.Name, DisplayName = Subject(x.Request.SearchArea) ?? x.Title, LastUsed = x.Requested }; }).ToList()
                });
            });
            r.MapGet("/myReportsByProperty/{propertyId:int}", (HttpContext c, int propertyId) =>
                Json(store.Reports.Values.Where(x => x.UserId == U(c).UserId && x.PropertyId == propertyId && x.Type.Mode == (ReportMode)(QInt(c, "reportMode") ?? 1))
                    .OrderByDescending(x => x.Requested).Select(x => ReportView(x, Base(c))).ToList()));
            r.MapGet("/standardize", (HttpContext c) =>
            {
                var query = Q(c, "userQuery");
                if (string.IsNullOrWhiteSpace(query)) return Fail(400, "A query is required.");
                // a search the user ran, by the name the app shows for it (the results' report button hands it on): its place (the one
                // named, else the one its centre lies in), else the search area itself
                var ran = store.Criteria.Values.Where(x => x.UserId == U(c).UserId && x.Criteria?.AsUnambiguousString == query).OrderByDescending(x => x.Created).FirstOrDefault();
                if (ran != null)
                {
                    var centre = ran.Criteria.SearchArea?.SearchAreaCentroid;
                    var placeId = ran.Criteria.SearchArea?.AddressDetails?.Select(d => d.PlaceId).FirstOrDefault(id => store.Place(id) != null)
                        ?? (centre == null ? null : store.PlacesAt(centre).FirstOrDefault()?.PlaceId);
                    var match = new LocationModel { Description = query, PlaceId = placeId, SearchAreaId = placeId == null ? (int)ran.Id : null, Centroid = ran.Criteria.SearchArea?.SearchAreaCentroid };
                    return Json(new PropertyAddressStandardizationResultModel { Action = LocationStandardizationAction.ViewSearchResults, Matches = new List<LocationModel> { match }, SingleMatch = match });
                }
                return Json(search.Standardize(query, null, null, Point(QDec(c, "userLatitude"), QDec(c, "userLongitude")), null));
            });
        }
        #endregion

        #region Schools
        private void MapSchools(RouteGroupBuilder api)
        {
            api.MapGet("/schools/nearby", (HttpContext c) =>
            {
                var at = Point(QDec(c, "latitude"), QDec(c, "longitude"));
                if (at == null) return Fail(400, "latitude and longitude are required.");
                return Json(store.Data.Schools.OrderBy(s => Geo.Miles(s.Centroid, at)).Take(QInt(c, "schoolCountLimit") ?? 100)
                    .Select(s => new NearbySchoolViewModel { Name = s.Name, Level = s.Level, GradesServed = s.Grades, OverallGrade = s.OverallGrade, Type = s.Type.ToString(), Score = s.Score, Url = $"https://schools.service.example/{s.SchoolId}" }).ToList());
            });
            api.MapGet("/schools/property/{id:int}", (HttpContext c, int id) =>
            {
                if (Prop(id) is not Property p) return Results.NotFound();
                var schools = search.SchoolsFor(p).Select(search.SchoolView).ToList();
                return Json(new PropertySchoolsViewModel { LocationSchools = schools, ListingSchools = p.Find(Q(c, "orgId"), Q(c, "listingId")) != null ? schools : new List<SchoolViewModel>() });
            });
            api.MapGet("/schools/districts/{placeId:int}", (int placeId) =>
            {
                var inside = store.Data.Places.Where(p => p.PlaceId == placeId || p.ParentPlaceId == placeId || store.Place(p.ParentPlaceId)?.ParentPlaceId == placeId).Select(p => p.PlaceId).ToHashSet();
                return Json(store.Data.Districts.Where(d => d.PlaceId == placeId || d.CityPlaceIds.Any(inside.Contains)).Select(d => new SchoolDistrictViewModel { PlaceId = d.PlaceId, DistrictName = d.Name }).ToList());
            });
            api.MapPost("/schoolsearches/results", async Task<IResult> (HttpContext c) =>
            {
                var input = await Body<SchoolSearchInputModel>(c.Request) ?? new SchoolSearchInputModel();
                var criteria = input.UserEnteredCriteria ?? new SchoolSearchCriteriaModel();
                if (input.CustomSearchArea != null) criteria.SearchArea = input.CustomSearchArea;
                if (input.PlaceId is int placeId) criteria.SearchArea = PlaceArea(placeId) ?? criteria.SearchArea;
                if (criteria.SearchArea == null && !string.IsNullOrWhiteSpace(input.OriginalQuery)) criteria.SearchArea = new SearchAreaModel { UserQuery = input.OriginalQuery, AreaName = input.OriginalQuery };
                return RunSchoolSearch(c, criteria);
            });
            api.MapPost("/schoolsearches/results/{id:long}", async (HttpContext c, long id) =>
            {
                var previous = Criteria(U(c), id);
                if (previous?.SchoolCriteria == null) return Results.NotFound();
                var criteria = await Body<SchoolSearchCriteriaModel>(c.Request) ?? Search.Copy(previous.SchoolCriteria);
                // what the request leaves unset (a new sort or page only) stays as the search had it
                criteria.IncludeElementarySchools ??= previous.SchoolCriteria.IncludeElementarySchools;
                criteria.IncludeMiddleSchools ??= previous.SchoolCriteria.IncludeMiddleSchools;
                criteria.IncludeHighSchools ??= previous.SchoolCriteria.IncludeHighSchools;
                criteria.SchoolName ??= previous.SchoolCriteria.SchoolName;
                criteria.Sorting ??= previous.SchoolCriteria.Sorting;
                if (QBool(c, "resetFilters")) { criteria.IncludeElementarySchools = criteria.IncludeMiddleSchools = criteria.IncludeHighSchools = true; criteria.SchoolName = null; criteria.Sorting = null; }
                if (!QBool(c, "includeSearchArea") || criteria.SearchArea == null) criteria.SearchArea = Search.Copy(previous.SchoolCriteria.SearchArea);
                criteria.SourceSearchCriteriaId = id;
                return RunSchoolSearch(c, criteria);
            });
            api.MapGet("/schoolsearches/standardize", (HttpContext c) =>
            {
                var places = search.Suggest(Q(c, "userQuery"), Point(QDec(c, "userLatitude"), QDec(c, "userLongitude")), LocationSearchType.SchoolDistrict, null).Where(l => l.PlaceId != null)
                    .Select(l => new PlaceLocationViewModel { PlaceId = l.PlaceId, AsUnambiguousString = l.Description }).ToList();
                return Json(new AddressStandardizationViewModel { Places = places, PlaceId = places.Count == 1 ? places[0].PlaceId : null });
            });
        }

        private IResult RunSchoolSearch(HttpContext c, SchoolSearchCriteriaModel criteria)
        {
            var user = U(c);
            criteria.SearchType = SearchType.Schools;
            criteria.CriteriaType ??= CriteriaType.AdHocSearch;
            var stored = new StoredCriteria { Id = store.NewCriteriaId(), UserId = user.UserId, SchoolCriteria = criteria, Created = DateTime.UtcNow };
            criteria.SearchCriteriaId = stored.Id;
            var area = search.ReadArea(criteria.SearchArea);
            if (criteria.SearchArea != null) criteria.SearchArea.AreaName ??= criteria.SearchArea.UserQuery ?? "Map area";
            store.Criteria[stored.Id] = stored;
            return Json(search.RunSchools(stored, area, $"{user.FirstName} {user.LastName}"));
        }
        #endregion

        #region Places, maps, market areas
        private void MapPlacesMapsAreas(RouteGroupBuilder api)
        {
            api.MapGet("/places/suggestions", (HttpContext c) =>
            {
                var query = Q(c, "userQuery") ?? "";
                if (query.Trim().Length < 3) return Fail(400, "userQuery must be at least 3 characters.");
                var mode = (PropertyMode?)QInt(c, "propertyMode");
                return Json(search.Suggest(query, Point(QDec(c, "userLatitude"), QDec(c, "userLongitude")), (LocationSearchType)(QInt(c, "searchType") ?? 0), mode is PropertyMode.Residential or PropertyMode.Commercial ? mode : null));
            });
            api.MapGet("/places/marketData/counts", (HttpContext c) =>
            {
                var at = Point(QDec(c, "latitude"), QDec(c, "longitude"));
                var radius = QDec(c, "radiusInMiles") ?? 1;
                if (at == null) return Fail(400, "latitude and longitude are required.");
                var user = U(c); var mode = Mode(c);
                var newDays = QInt(c, "listedWithinDays") ?? store.ActiveNewDays(user, mode);
                var closedDays = QInt(c, "closedWithinDays") ?? store.RecentlyClosedDays(user, mode);
                var near = store.PropertiesIn(mode).Where(p => Geo.InCircle(p.Centroid, at, radius)).ToList();
                var active = near.SelectMany(p => p.Listings.Where(l => l.Status is ListingStatus.Active or ListingStatus.ActiveUnderContract)).ToList();
                return Json(new AmbientSearchCountsViewModel
                {
                    ForSaleCount = active.Count(l => !l.ForLease), ForLeaseCount = active.Count(l => l.ForLease),
                    NewForSaleCount = active.Count(l => !l.ForLease && l.Status == ListingStatus.Active && l.ListedDaysAgo <= newDays),
                    NewForLeaseCount = active.Count(l => l.ForLease && l.Status == ListingStatus.Active && l.ListedDaysAgo <= newDays),
                    OpenHouseCount = active.Count(l => l.OpenHouses.Any(o => o.InDays >= 0 && o.InDays <= 30)),
                    RecentlyClosedCount = near.Count(p => p.Listings.Any(l => l.Status == ListingStatus.Closed && l.ClosedDaysAgo <= closedDays) || (!p.Listings.Any() && p.LastSaleDaysAgo <= closedDays)),
                    DistressedCount = near.Count(p => p.DistressedStatus is DistressedStatus.PreForeclosure or DistressedStatus.Foreclosure or DistressedStatus.Foreclosed)
                });
            });
            api.MapGet("/places/marketData/locations", (HttpContext c) =>
            {
                var at = Point(QDec(c, "latitude"), QDec(c, "longitude"));
                return at == null ? Fail(400, "latitude and longitude are required.") : Json(store.PlacesAt(at)
                    .Select(p => new LocationModel { LocationType = p.LocationType, AddressType = p.AddressType, PlaceId = p.PlaceId, Description = p.FullName, Centroid = Geo.Copy(p.Centroid) }).ToList());
            });
            api.MapGet("/places/{placeId:int}/marketData", (HttpContext c, int placeId) =>
            {
                var place = store.Place(placeId);
                if (place == null) return Results.NotFound();
                var type = QInt(c, "propertyType");
                var props = store.PropertiesIn(Mode(c)).Where(p => Geo.InPolygon(p.Centroid, place.Polygon) && (type == null || (int)p.PropertyType == type)).ToList();
                var listed = props.SelectMany(p => p.Listings.Where(l => l.IsOnMarket && !l.ForLease)).ToList();
                var sold = props.SelectMany(p => p.Listings.Where(l => l.Status == ListingStatus.Closed && !l.ForLease && l.ClosedDaysAgo <= 365)).ToList();
                decimal? Median(IEnumerable<decimal> values) { var v = values.OrderBy(x => x).ToList(); return v.Count == 0 ? null : v.Count % 2 == 1 ? v[v.Count / 2] : (v[v.Count / 2 - 1] + v[v.Count / 2]) / 2; }
                var keys = c.Request.Query["indicatorKeys"].Select(k => int.TryParse(k, out var i) ? (IndicatorKey?)i : null).Where(k => k != null).Select(k => k.Value).ToList();
                return Json(new IndicatorsViewModel
                {
                    Indicators = keys.Select(key =>
                    {
                        var (value, money) = key switch
                        {
                            IndicatorKey.ListingListingsCountZendenix => (listed.Count, false),
                            IndicatorKey.ListingMedianListPriceZendenix => (Median(listed.Select(l => (decimal)l.ListPrice)), true),
                            IndicatorKey.ListingAverageListPriceZendenix => (listed.Count == 0 ? null : (decimal?)Math.Round(listed.Average(l => (decimal)l.ListPrice)), true),
                            IndicatorKey.ListingMedianDaysInZendenixZendenix => (Median(listed.Select(l => (decimal)l.ListedDaysAgo)), false),
                            IndicatorKey.ListingAverageDaysInZendenixZendenix => (listed.Count == 0 ? null : (decimal?)Math.Round(listed.Average(l => (decimal)l.ListedDaysAgo), 1), false),
                            IndicatorKey.ListingSaleSalesCountZendenix => (sold.Count, false),
                            IndicatorKey.ListingSaleMedianSalePriceZendenix => (Median(sold.Select(l => (decimal)(l.ClosePrice ?? l.ListPrice))), true),
                            IndicatorKey.DeedSaleSalesCountZendenix => (props.Count(p => p.LastSaleDaysAgo <= 365), false),
                            IndicatorKey.DeedSaleMedianSalePriceZendenix => (Median(props.Where(p => p.LastSaleDaysAgo <= 365).Select(p => (decimal)p.LastSalePrice)), true),
                            _ => (place.Stats.TryGetValue(key.ToString(), out var stat) ? stat : (decimal?)null, key.ToString().Contains("Dollars"))
                        };
                        return new IndicatorViewModel
                        {
                            IndicatorId = (int)key, Description = System.Text.RegularExpressions.Regex.Replace(key.ToString().Replace("Zendenix", ""), "(?<=[a-z])(?=[A-Z0-9])", " "), Value = value,
                            FormattedValue = value == null ? "N/A" : money ? Search.Money(value.Value) : value.Value.ToString(value.Value == Math.Round(value.Value) ? "N0" : "N1", CultureInfo.InvariantCulture)
                        };
                    }).ToList()
                });
            });

            api.MapGet("/maps/tools/distanceCircle", (HttpContext c) =>
            {
                var at = Point(QDec(c, "latitude"), QDec(c, "longitude"));
                var miles = QInt(c, "selectedRadiusInMiles") ?? 0;
                return at == null || miles <= 0 ? Fail(400, "A centre and a radius are required.") : Json(new MapToolPolygonViewModel { Polygons = new List<GeoPolygonModel> { Geo.Circle(at, miles) } });
            });
            api.MapGet("/maps/tools/driveTimePolygon", (HttpContext c) =>
            {
                var at = Point(QDec(c, "latitude"), QDec(c, "longitude"));
                var minutes = QInt(c, "selectedMinutes") ?? 0;
                if (at == null || minutes <= 0) return Fail(400, "A centre and a number of minutes are required.");
                // Average speed by travel mode (the app's SearchEnums.TravelMode: 1 walking, 2 driving), slower at rush hours; roads reach farther north-south and east-west.
                var mph = (QInt(c, "travelModeId") ?? 2) switch { 1 => 3.0, _ => 28.0 };
                var hour = QInt(c, "hourOfDay");
                var weekday = QInt(c, "dayOfWeek") is int day && day >= 1 && day <= 5;
                if (hour is 7 or 8 or 16 or 17 && weekday) mph *= 0.7;
                var miles = mph * minutes / 60.0;
                return Json(new MapToolPolygonViewModel { Polygons = new List<GeoPolygonModel> { Geo.Circle(at, miles, a => 0.8 + 0.2 * Math.Abs(Math.Cos(2 * a))) } });
            });
            api.MapPost("/maps/trafficPoints", async Task<IResult> (HttpContext c) =>
            {
                var input = await Body<TrafficPointsInputModel>(c.Request) ?? new TrafficPointsInputModel();
                return Json(store.Data.TrafficPoints.Where(t => (input.MapBoundingBox == null || input.MapBoundingBox.ContainsCentroid(t.Point) || (input.MapBoundingBox.SouthLatitude <= t.Point.Latitude && t.Point.Latitude <= input.MapBoundingBox.NorthLatitude && input.MapBoundingBox.WestLongitude <= t.Point.Longitude && t.Point.Longitude <= input.MapBoundingBox.EastLongitude))
                        && (input.Centroid == null || !(input.RadiusInMiles > 0) || Geo.InCircle(t.Point, input.Centroid, input.RadiusInMiles.Value))
                        && (input.TrafficCountLevels == null || input.TrafficCountLevels.Count == 0 || input.TrafficCountLevels.Contains(t.Level)))
                    .Select(t => new TrafficPointViewModel { TrafficPointId = t.TrafficPointId, Level = t.Level, Point = Geo.Copy(t.Point) }).ToList());
            });
            api.MapGet("/maps/trafficPoints/{id:int}", (int id) => store.Data.TrafficPoints.FirstOrDefault(t => t.TrafficPointId == id) is TrafficPoint t
                ? Json(new TrafficPointDetailsViewModel
                {
                    HasDetail = t.Counts.Count > 0, Street = t.Street, EstimateCrossStreet = t.CrossStreet, EstimateCrossStreetDirection = t.CrossDirection, EstimateDistanceFromCrossStreetInMiles = t.DistanceMiles,
                    PublishedCrossStreet = t.CrossStreet, PublishedCrossStreetDirection = t.CrossDirection, PublishedDistanceFromCrossStreetInMiles = t.DistanceMiles,
                    TrafficCounts = t.Counts.OrderByDescending(x => x.Year).Select(x => new TrafficCountViewModel { Year = x.Year, Count = x.Count, IsEstimate = x.IsEstimate, Level = t.Level, TrafficCountTypeAbbreviation = "AADT", TrafficCountTypeDescription = "Average daily traffic", TrafficCountTypeLongDescription = "Annual average daily traffic, both directions" }).ToList()
                })
                : Results.NotFound());

            api.MapGet("/marketAreas", (HttpContext c) => Json(U(c).State.MarketAreas.OrderByDescending(m => m.IsDefault).ThenBy(m => m.MarketName).ToList()));
            api.MapPost("/marketAreas", async Task<IResult> (HttpContext c) =>
            {
                var input = await Body<MarketAreaModel>(c.Request);
                var place = store.Place(input?.PlaceId);
                if (place == null) return Fail(400, "A market area needs a known place.");
                var areas = U(c).State.MarketAreas;
                var area = input.MarketAreaId is int id ? areas.FirstOrDefault(m => m.MarketAreaId == id) : null;
                if (input.MarketAreaId != null && area == null) return Results.NotFound();
                if (area == null) areas.Add(area = new MarketAreaModel { MarketAreaId = store.NewMarketAreaId() });
                area.PlaceId = place.PlaceId; area.MarketName = string.IsNullOrWhiteSpace(input.MarketName) ? place.FullName : input.MarketName.Trim();
                area.PropertyMode = input.PropertyMode is PropertyMode.Commercial ? PropertyMode.Commercial : PropertyMode.Residential;
                area.IsDefault = input.IsDefault || areas.Count(m => m.PropertyMode == area.PropertyMode) == 1;
                if (area.IsDefault) areas.Where(m => m != area && m.PropertyMode == area.PropertyMode).ToList().ForEach(m => m.IsDefault = false);
                return Json(area);
            });
            api.MapDelete("/marketAreas/{id:int}", (HttpContext c, int id) =>
            {
                var areas = U(c).State.MarketAreas;
                var area = areas.FirstOrDefault(m => m.MarketAreaId == id);
                if (area == null) return Results.NotFound();
                areas.Remove(area);
                if (area.IsDefault && areas.FirstOrDefault(m => m.PropertyMode == area.PropertyMode) is MarketAreaModel next) next.IsDefault = true;
                return Json(new object());
            });
        }
        #endregion
    }
}
