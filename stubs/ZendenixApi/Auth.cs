// Stand-in for ZENDENIX's back-end: the token endpoint's work (sign-in, refresh, JWT access tokens) and the account rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using JWT.Algorithms;
using JWT.Builder;
using Microsoft.AspNetCore.Http;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZendenixApi
{
    public class Auth
    {
        public const int MaxAttempts = 5;
        public const int MaxLinkedDevices = 4;
        public const int DeviceLifeDays = 90;

        private readonly Store store;
        private readonly string secret;
        private readonly TimeSpan accessLife, refreshLife;
        private readonly Dictionary<string, (string UserId, string DeviceId, DateTime Expires)> refreshTokens = new();

        public Auth(Store store, string secret, TimeSpan accessLife, TimeSpan refreshLife)
        {
            this.store = store; this.secret = secret; this.accessLife = accessLife; this.refreshLife = refreshLife;
        }

        public static string RandomToken(int bytes = 24) =>
            Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>grant_type=device_password: checks the password, counts failures, records the device, issues the tokens.</summary>
        public (int Http, TokenAuthorizationResponse Body) SignIn(IFormCollection form)
        {
            var user = store.UserByEmail(form["username"]);
            var deviceId = (string)form["device_id"];
            if (user == null)
            {
                return (400, new TokenAuthorizationResponse { Status = AuthEnums.AuthorizationStatus.PasswordOrEmailInvalid });
            }
            if (user.RemainingAttempts <= 0)
            {
                return (400, new TokenAuthorizationResponse { Status = AuthEnums.AuthorizationStatus.AccountLockedOut, RemainingAttempts = 0 });
            }
            if (user.Password != form["password"])
            {
                user.RemainingAttempts--;
                var status = user.RemainingAttempts <= 0 ? AuthEnums.AuthorizationStatus.AccountLockedOut : AuthEnums.AuthorizationStatus.PasswordOrEmailInvalid;
                return (400, new TokenAuthorizationResponse { Status = status, RemainingAttempts = user.RemainingAttempts });
            }
            if (string.IsNullOrEmpty(deviceId))
            {
                return (400, new TokenAuthorizationResponse { Status = AuthEnums.AuthorizationStatus.Failure });
            }

            user.RemainingAttempts = MaxAttempts;
            var device = user.Devices.FirstOrDefault(d => d.DeviceId == deviceId);
            if (device == null)
            {
                device = new Device { DeviceId = deviceId, Created = DateTime.UtcNow };
                user.Devices.Add(device);
            }
            device.DeviceName = string.IsNullOrEmpty(form["device_name"]) ? device.DeviceName ?? deviceId : (string)form["device_name"];
            device.Expiration = DateTime.UtcNow.AddDays(DeviceLifeDays);
            if (string.Equals(form["increment_all_device_expiration_dates"], "true", StringComparison.OrdinalIgnoreCase))
            {
                user.Devices.ForEach(d => d.Expiration = DateTime.UtcNow.AddDays(DeviceLifeDays));
            }
            // A user without linked devices, or allowed any number of them, has the signing-in device linked at once.
            if (!device.IsLinked && (user.UnlimitedDevices || !user.Devices.Any(d => d.IsLinked)))
            {
                device.IsLinked = true;
            }
            return (200, Issue(user, deviceId));
        }

        /// <summary>grant_type=refresh_token: a stored, unexpired refresh token of the same device gives new tokens (the old one is spent).</summary>
        public (int Http, TokenAuthorizationResponse Body) Refresh(IFormCollection form)
        {
            var token = (string)form["refresh_token"];
            if (string.IsNullOrEmpty(token) || !refreshTokens.TryGetValue(token, out var stored) || stored.Expires <= DateTime.UtcNow
                || (!string.IsNullOrEmpty(form["device_id"]) && form["device_id"] != stored.DeviceId))
            {
                return (400, new TokenAuthorizationResponse { Status = AuthEnums.AuthorizationStatus.InvalidToken });
            }
            refreshTokens.Remove(token);
            var user = store.Data.Users.FirstOrDefault(u => u.UserId == stored.UserId);
            if (user == null)
            {
                return (400, new TokenAuthorizationResponse { Status = AuthEnums.AuthorizationStatus.InvalidToken });
            }
            return (200, Issue(user, stored.DeviceId));
        }

        private TokenAuthorizationResponse Issue(User user, string deviceId)
        {
            var linked = user.Devices.Any(d => d.DeviceId == deviceId && d.IsLinked);
            var refresh = RandomToken(32);
            var refreshExpires = DateTime.UtcNow.Add(refreshLife);
            refreshTokens[refresh] = (user.UserId, deviceId, refreshExpires);
            return new TokenAuthorizationResponse
            {
                Status = AuthEnums.AuthorizationStatus.Success,
                RemainingAttempts = user.RemainingAttempts,
                IsDeviceNotLinked = !linked,
                IsPasswordChangeRequired = user.IsPasswordChangeRequired,
                AccessToken = AccessToken(user, deviceId),
                RefreshToken = refresh,
                RefreshTokenExpirationDate = refreshExpires,
                UserId = user.UserId
            };
        }

        /// <summary>The JWT the app decodes: its device_id is the signing device when linked to the user, else the user's linked device.</summary>
        public string AccessToken(User user, string deviceId)
        {
            var linked = user.Devices.Any(d => d.DeviceId == deviceId && d.IsLinked);
            var tokenDevice = linked ? deviceId : user.Devices.Where(d => d.IsLinked).OrderBy(d => d.Created).Select(d => d.DeviceId).FirstOrDefault() ?? "";
            return new JwtBuilder()
                .WithAlgorithm(new HMACSHA256Algorithm())
                .WithSecret(secret)
                .AddClaim("sub", user.UserId)
                .AddClaim("email", user.Email)
                .AddClaim("exp", DateTimeOffset.UtcNow.Add(accessLife).ToUnixTimeSeconds())
                .AddClaim("device_id", tokenDevice)
                .AddClaim("signed_in_device_id", deviceId ?? "")
                .AddClaim("is_password_change_required", user.IsPasswordChangeRequired)
                .AddClaim("is_realtor_assistant", user.IsRealtorAssistant)
                .Encode();
        }

        /// <summary>The user of the request's bearer token, or null when it is missing, forged or expired.</summary>
        public (User User, string DeviceId) Authenticate(HttpRequest request)
        {
            var header = (string)request.Headers.Authorization;
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return (null, null);
            }
            try
            {
                var claims = new JwtBuilder()
                    .WithAlgorithm(new HMACSHA256Algorithm())
                    .WithSecret(secret)
                    .MustVerifySignature()
                    .Decode<Dictionary<string, object>>(header.Substring(7).Trim());
                var user = store.Data.Users.FirstOrDefault(u => u.UserId == claims["sub"]?.ToString());
                return (user, claims.TryGetValue("signed_in_device_id", out var d) ? d?.ToString() : null);
            }
            catch (Exception)
            {
                return (null, null);
            }
        }

        /// <summary>The rule for new passwords: 8 to 64 characters with a letter and a digit.</summary>
        public static bool IsPasswordAllowed(string password) =>
            !string.IsNullOrEmpty(password) && password.Length >= 8 && password.Length <= 64 && password.Any(char.IsLetter) && password.Any(char.IsDigit);

        public static string SamplePassword()
        {
            string[] words = { "Maple", "Harbor", "Cedar", "Falcon", "Quartz", "Meadow", "Summit", "Willow", "Ember", "Granite" };
            return words[RandomNumberGenerator.GetInt32(words.Length)] + words[RandomNumberGenerator.GetInt32(words.Length)].ToLowerInvariant()
                + RandomNumberGenerator.GetInt32(10, 100) + "!#$%"[RandomNumberGenerator.GetInt32(4)];
        }
    }
}
