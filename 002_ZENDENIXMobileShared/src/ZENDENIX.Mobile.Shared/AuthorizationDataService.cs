/*
 * Signs a user in against the auth host's token endpoint, keeps the resulting access and refresh
 * tokens and decoded claims in AuthContext, and then loads the user's profile and settings. Both
 * the sign-in path and the app-start path run the token step first, then call GetSigninDataAsync,
 * but only when the status is Success and the device is linked. Token acquisition and token
 * refresh both store the new tokens and then call GetAccessTokenDetailsAsync. That method decodes
 * the token to set the email, expiry, password-change and device-link flags, and for assistant
 * users it fetches a second token. The remaining methods are single password-reset, sign-up and
 * byte-download requests built as QueryRequest objects, sent to the host that AuthApiHost picks
 * from the environment setting.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JWT;
using JWT.Algorithms;
using JWT.Builder;
using JWT.Serializers;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Keeps no token state of its own. Every token and flag is read from and written to
    /// AuthContext, and requests go through the BaseDataService helpers PostAsync, GetAsync and
    /// PutAsync.
    /// </summary>
    public class AuthorizationDataService : BaseDataService, IAuthorizationDataService
    {
        /// <summary>
        /// Supplies DeviceName, DeviceId and IsDeviceSecure for the token form values, and the
        /// DeviceId that decoded tokens are compared against.
        /// </summary>
        private readonly IDeviceContextService deviceContextService;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AuthorizationDataService()
            : this(ServiceLocator.Get<IWebApiHttpClientFactory>(), 
                  ServiceLocator.Get<IDeviceContextService>(),
                  ServiceLocator.Get<ILoggingService>())
        {
        }

        /// <summary>
        /// Provides client details to consuming services
        /// </summary>
        /// <param name="clientFactory"></param>
        /// <param name="deviceContextService"></param>
        /// <param name="loggingService"></param>
        public AuthorizationDataService(IWebApiHttpClientFactory clientFactory, 
                                        IDeviceContextService deviceContextService,
                                        ILoggingService loggingService)
            : base(clientFactory, loggingService, ServiceLocator.Get<ICacheService>())
        {
            this.deviceContextService = deviceContextService;
        }

        /// <summary>
        /// Signin the user, and if sucessful, also grab the initial data
        /// </summary>
        /// <returns></returns>
        public async Task<SigninDataResponse> SignInAndGetRequiredDataAsync(string username, string password, bool incrementAllDeviceExpirationDates = false, CancellationToken cancellationToken = default)
        {
            var result = new SigninDataResponse();

            // The token request does not receive cancellationToken; only the later login-data load
            // can be cancelled.
            var authResponse = await GetAccessAndRefreshTokensAsync(username, password, incrementAllDeviceExpirationDates);

            // Status.Value holds a value here because GetAccessAndRefreshTokensAsync turns a
            // missing response or status into Unknown.
            result.Status = authResponse.Status.Value;
            result.RemainingAttempts = authResponse.RemainingAttempts;
            result.IsDeviceNotLinked = authResponse.IsDeviceNotLinked;
            result.IsPasswordChangeRequired = authResponse.IsPasswordChangeRequired;

            // Data is loaded only on full success. A user who must change their password or whose
            // device is not linked still gets those flags back, but Profile and the settings
            // fields stay unset.
            if (result.Status == AuthEnums.AuthorizationStatus.Success
                && !result.IsDeviceNotLinked
                && !result.IsPasswordChangeRequired)
            {
                await GetSigninDataAsync(result, cancellationToken);
            }

            return result;
        }

        /// <summary>
        /// Tries to obtain/refresh authorization
        /// Then gathers data that may be missing from the cache
        /// Can be used during app start
        /// </summary>
        /// <param name="refreshAndInspectToken"></param>
        /// <returns></returns>
        public async Task<SigninDataResponse> CheckAuthorizationAndGetRequiredDataAsync(bool refreshAndInspectToken = true, CancellationToken cancellationToken = default)
        {
            // When the refresh token has expired, no refresh is attempted, and the status below is
            // judged from whatever access token is already loaded.
            if (refreshAndInspectToken && !AuthContext.IsRefreshTokenExpired)
            {
                // Before we do anything else, make sure tokens are loaded and refreshed
                await RefreshAccessTokenAsync();
            }

            // The status is chosen in order: no access token gives Failure, an expired one gives
            // SessionTimedOut, and anything else gives Success.
            var result = new SigninDataResponse
            {
                Status = AuthContext.AccessToken == null ? AuthEnums.AuthorizationStatus.Failure : AuthContext.IsAccessTokenExpired ? AuthEnums.AuthorizationStatus.SessionTimedOut : AuthEnums.AuthorizationStatus.Success,
                EmailAddress = AuthContext.EmailAddress,
                IsDeviceNotLinked = AuthContext.IsDeviceNotLinked,
                IsPasswordChangeRequired = AuthContext.IsPasswordChangeRequired
            };

            // Unlike sign-in, this check does not look at IsPasswordChangeRequired, so login data
            // is still loaded when a password change is pending.
            if (result.Status == AuthEnums.AuthorizationStatus.Success && !result.IsDeviceNotLinked)
            {
                await GetSigninDataAsync(result, cancellationToken);
            }
            return result;

        }

        public async Task<TokenAuthorizationResponse> GetAccessAndRefreshTokensAsync(string username, string password, bool incrementAllDeviceExpirationDates = false)
        {
            // The context is cleared with the true flag, the same call SignOut makes, before the
            // new username is recorded as the email address.
            AuthContext.Clear(true);
            AuthContext.EmailAddress = username;

            // Sends a form-encoded device_password grant with basic auth. BadRequest is listed as
            // an allowed status so that a rejected sign-in can still be read as a
            // TokenAuthorizationResponse carrying its status and remaining attempts.
            var response = await PostAsync<TokenAuthorizationResponse>(new QueryRequest
            {
                Method = nameof(GetAccessAndRefreshTokensAsync),
                Url = $"https://{AuthApiHost}/connect/token",
                CacheExpiration = TimeSpan.Zero,
                ContentType = "application/x-www-form-urlencoded",
                FormValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("grant_type", "device_password"),
                    new KeyValuePair<string, string>("scope", "openid email zendenix_contact zendenix_current_user zendenix_permissions zendenix_roles zendenix_mobile_device mobile_api_access auth_api_access offline_access"),
                    new KeyValuePair<string, string>("username", username),
                    new KeyValuePair<string, string>("password", password),
                    new KeyValuePair<string, string>("device_name", deviceContextService.DeviceName),
                    new KeyValuePair<string, string>("increment_all_device_expiration_dates", FormatBool(incrementAllDeviceExpirationDates)),
                    new KeyValuePair<string, string>("is_device_secure", FormatBool(deviceContextService.IsDeviceSecure)),
                    new KeyValuePair<string, string>("device_id", deviceContextService.DeviceId)
                },
                UseBasicAuth = true,
                AllowErrorStatusCodes = new List<HttpStatusCode> { HttpStatusCode.BadRequest }
            }, false);

            // Returning an explicit Unknown lets callers read Status without a null check.
            if (response == null || response.Status == null)
            {
                return new TokenAuthorizationResponse { Status = AuthEnums.AuthorizationStatus.Unknown };
            }

            // This is stored before the success check, so the remaining attempt count is also kept
            // after a failed sign-in.
            AuthContext.RemainingSigninAttempts = response.RemainingAttempts;

            if (response.Status == AuthEnums.AuthorizationStatus.Success)
            {
                // MinValue is only a placeholder expiry. GetAccessTokenDetailsAsync replaces it
                // with the expiry decoded from the token, while the refresh token's expiry comes
                // straight from the response.
                AuthContext.AccessToken = new Token { Value = response.AccessToken, Expiration = DateTime.MinValue };
                AuthContext.RefreshToken = new Token { Value = response.RefreshToken, Expiration = response.RefreshTokenExpirationDate };
                AuthContext.UserId = response.UserId;
                await GetAccessTokenDetailsAsync();
            }

            return response;
        }

        public async Task<AuthEnums.AuthorizationStatus> RefreshAccessTokenAsync()
        {
            // Breadcrumb string: each step appends a marker so that a logged crash shows how far
            // execution got. For example, "1,2,3,4,5," means the post returned and the failure
            // came while checking or storing the result.
            var forensics = "";
            try
            {
                forensics += "1,";
                var refreshToken = AuthContext.RefreshToken;
                forensics += "2,";
                // This exception is caught below, so a missing refresh token is logged and the
                // method returns Unknown instead of throwing to the caller.
                if (refreshToken == null || string.IsNullOrEmpty(refreshToken.Value))
                {
                    throw new NotSupportedException("Can't refresh access token without a refresh token");
                }
                forensics += "3,";

                // The context is cleared before the request, but the refresh token was already
                // copied into a local variable, so its value is still sent in the form.
                AuthContext.Clear(false);
                forensics += "4,";
                if (deviceContextService == null)
                {
                    forensics += "deviceContextService is null,";
                }
                // The refresh_token grant sends the stored refresh token and this device's id,
                // with basic auth and the UseRealtorAssistantsAccessToken flag set.
                var response = await PostAsync<TokenAuthorizationResponse>(new QueryRequest
                {
                    Method = nameof(RefreshAccessTokenAsync),
                    Url = $"https://{AuthApiHost}/connect/token",
                    CacheExpiration = TimeSpan.Zero,
                    ContentType = "application/x-www-form-urlencoded",
                    FormValues = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("grant_type", "refresh_token"),
                        new KeyValuePair<string, string>("scope", "openid email zendenix_contact zendenix_current_user zendenix_permissions zendenix_roles zendenix_mobile_device mobile_api_access auth_api_access offline_access"),
                        new KeyValuePair<string, string>("refresh_token", refreshToken.Value),
                        new KeyValuePair<string, string>("device_id", deviceContextService.DeviceId)
                    },
                    UseBasicAuth = true,
                    UseRealtorAssistantsAccessToken = true
                }, false);

                forensics += "5,";
                // Both tokens must be non-empty. A response missing either one falls through to
                // Unknown without an exception being logged.
                if (response != null 
                    && !string.IsNullOrEmpty(response.AccessToken) 
                    && !string.IsNullOrEmpty(response.RefreshToken))
                {
                    forensics += "6,";
                    AuthContext.AccessToken = new Token { Value = response.AccessToken, Expiration = DateTime.MinValue };
                    forensics += "7,";
                    AuthContext.RefreshToken = new Token { Value = response.RefreshToken, Expiration = response.RefreshTokenExpirationDate };
                    forensics += "8,";
                    await GetAccessTokenDetailsAsync();
                    forensics += "9,";
                    return AuthEnums.AuthorizationStatus.Success;
                }
                forensics += "9,";
            }
            catch (Exception exc)
            {
                var fe = new ForensicsException($"AuthorizationDateService RefreshAccessTokenAsync crash: {forensics}", exc);
                ServiceLocator.Get<ILoggingService>().Log(fe);
            }

            // Unknown covers a missing or incomplete response and any caught exception; Success is
            // returned only from inside the try block.
            return AuthEnums.AuthorizationStatus.Unknown;
        }

        private async Task<TokenDetails> GetAccessTokenDetailsAsync()
        {
            var forensics = "";
            try
            {
                var accessToken = AuthContext.AccessToken;
                forensics += "1,";
                // Without an access token value there is nothing to decode, so no AuthContext
                // field is touched.
                if (accessToken == null || string.IsNullOrEmpty(accessToken.Value))
                {
                    return null;
                }

                forensics += "2,";

                // Decodes the JWT into its JSON payload with an HMACSHA256 algorithm configured,
                // then maps the claims onto TokenDetails.
                var json = new JwtBuilder()
                    .WithAlgorithm(new HMACSHA256Algorithm())
                    .Decode(accessToken.Value);

                forensics += "3,";
                var tokenDetails = JsonConvert.DeserializeObject<TokenDetails>(json);
                forensics += "4,";
                if (tokenDetails != null)
                {
                    forensics += "5,";
                    AuthContext.EmailAddress = tokenDetails.EmailAddress;
                    forensics += "6,";
                    // The expiry is written onto the same Token instance and assigned back, so
                    // AuthContext holds the decoded expiry instead of the MinValue placeholder.
                    accessToken.Expiration = tokenDetails.ExpirationDate;
                    forensics += "7,";
                    AuthContext.AccessToken = accessToken;

                    forensics += "8,";

                    AuthContext.IsPasswordChangeRequired = tokenDetails.IsPasswordChangeRequired;

                    forensics += "9,";

                    // A token issued for a different DeviceId marks the device as not linked. That
                    // flag blocks login-data loading in both sign-in paths and skips the assistant
                    // token fetch below.
                    AuthContext.IsDeviceNotLinked = tokenDetails.DeviceId != deviceContextService.DeviceId;

                    forensics += "10,";

                    AuthContext.IsRealtorAssistant = tokenDetails.IsRealtorAssistant;

                    forensics += "11,";

                    if (AuthContext.IsAccessTokenExpired)
                    {
                        forensics += "12,";
                        /* If we have an expired access token, but the refresh token is still good,
                            * then the contents of the token aren't trustworthy. (They're only trustworthy for 3 seconds past expiration)
                            * and the refresh token may have been redeemed for something else.
                            * In that scenario, leave the token loaded & associated with the expiration date from the token,
                            * should the refresh be successful and we receive an even newer access token.
                            * However when we realize that we have an expired access token & active refresh token,
                            * we tell this client that the access token expired right away. Then they would issue a refresh.
                            */
                        accessToken.Expiration = DateTime.MinValue;
                        forensics += "13,";
                        AuthContext.AccessToken = accessToken;
                        forensics += "14,";
                    }
                    forensics += "15,";

                    // This runs after any expiry reset above, so the assistant token copies the
                    // final expiry of the main access token.
                    if(tokenDetails.IsRealtorAssistant && !AuthContext.IsDeviceNotLinked)
                    {
                        forensics += "16,";
                        await GetAccessTokenOfAssistantsRealtorAsync();
                        forensics += "17,";
                    }
                    forensics += "18,";
                }
                forensics += "19,";
                return tokenDetails;
            }
            catch (Exception exc)
            {
                var fe = new ForensicsException($"AuthorizationDataService GetAccessTokenDetailsAsync Crash: {forensics}", exc);
                ServiceLocator.Get<ILoggingService>().Log(fe);
                // Any failure is logged and yields null. Both callers ignore the return value, so
                // the tokens already stored stay in AuthContext with whatever expiry they had
                // reached.
                return null;
            }

        }

        private async Task<string> GetAccessTokenOfAssistantsRealtorAsync()
        {
            // Uses a relative Url, unlike the absolute auth-host URLs elsewhere in this class, and
            // always bypasses caching.
            var result = await GetAsync<string>(new QueryRequest<string>
            {
                Method = nameof(GetAccessTokenOfAssistantsRealtorAsync),
                Url = "/users/tokens/assistants-realtor",
                CacheExpiration = TimeSpan.Zero
            }, false);

            if(result != null)
            {
                // The raw string result is passed through StripDoubleQuotes before storage, and
                // its expiry mirrors the main access token's.
                AuthContext.AccessTokenOfAssistantsRealtor = new Token { Value = StripDoubleQuotes(result), Expiration = AuthContext.AccessToken.Expiration};
            }
            return result;
        }

        private async Task<SigninDataResponse> GetSigninDataAsync(SigninDataResponse result, CancellationToken cancellationToken = default)
        {
            // One login-data call supplies settings, centroid, status-duration settings and, for
            // most users, the profile.
            var response = await DataSdk.Users.GetLoginDataAsync(cancellationToken);

            if (response != null)
            {
                 // Assistant users get their profile from a separate GetProfileAsync call instead
                 // of the profile in the login data.
                 result.Profile = AuthContext.IsRealtorAssistant ? await DataSdk.Users.GetProfileAsync(cancellationToken) : response.Profile;
                result.UserSettings = response.UserSettings;
                result.UserCentroid = response.UserCentroid;
                result.ResidentialPropertyStatusDurationSettings = response.ResidentialPropertyStatusDurationSettings;
                result.CommercialPropertyStatusDurationSettings = response.CommercialPropertyStatusDurationSettings;
            }

            // AuthContext.Update runs even when the login-data response is null, so the context
            // receives the result with its data fields left unset.
            AuthContext.Update(result);

            // Analytics and Insights: 
            // Log after data has been fetched, we know connecting is working, but only if the data
            // hasn't become invalid somehow.
            if (!result.IsMissingData)
            {
                ServiceLocator.Get<IAnalyticsService>().SignIn();
            }

            return result;
        }

        public void SignOut()
        {
            LoggingService.LogBeginExecute(this, "SignOutAsync");
            // The auth context is cleared first, then analytics is told about the sign-out, then
            // the shared cache is emptied so the next user sees no cached responses.
            AuthContext.Clear(true);
            ServiceLocator.Get<IAnalyticsService>().SignOut();
            ServiceLocator.Get<ICacheService>().Clear();
            LoggingService.LogCompleteExecute(this, "SignOutAsync");
        }

        public async Task<AuthEnums.ForgotPasswordStatus?> RequestPasswordResetAsync(string emailAddress)
        {
            // The email address is URL-encoded into the query string. The result is nullable so
            // that an empty response can come back as null instead of a default enum value.
            return await PostAsync<AuthEnums.ForgotPasswordStatus?>(new QueryRequest
            {
                Method = nameof(RequestPasswordResetAsync),
                Url = $"https://{AuthApiHost}/v20190417/accounts/passwords/reset-password-token?emailAddress={WebUtility.UrlEncode(emailAddress)}",
                CacheExpiration = TimeSpan.Zero,
                UseRealtorAssistantsAccessToken = true
            });
        }

        public async Task<bool> IsPasswordResetTokenValid(string token)
        {
            return await PostAsync<bool>(new QueryRequest
            {
                Method = nameof(IsPasswordResetTokenValid),
                Url = $"https://{AuthApiHost}/v20190417/accounts/passwords/token/{token}/validate",
                CacheExpiration = TimeSpan.Zero,
                UseRealtorAssistantsAccessToken = true
            });
        }

        public async Task<PasswordResetResponse> ResetPasswordAsync(string token, string password)
        {
            return await PutAsync<PasswordResetResponse>(new QueryRequest
            {
                Method = nameof(ResetPasswordAsync),
                Url = $"https://{AuthApiHost}/v20190417/accounts/passwords/reset?resetPasswordToken={token}",
                ContentType = "application/x-www-form-urlencoded",
                FormValues = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("newPassword", password) },
                CacheExpiration = TimeSpan.Zero,
                UseRealtorAssistantsAccessToken = true
            });
        }

        public async Task<NrdsMemberStep1Response> CreateAccountStep1Async(int? nrdsId, string nrdsLastName, string nrdsEmailAddress)
        {
            // A null nrdsId interpolates as an empty string, giving "nrdsId=&..." in the query;
            // the name and email are URL-encoded.
            return await PostAsync<NrdsMemberStep1Response>(new QueryRequest
            {
                Method = nameof(CreateAccountStep1Async),
                Url = $"https://{AuthApiHost}/v20190417/accounts/sign-up/validate-and-send-email?nrdsId={nrdsId}&nrdsLastName={WebUtility.UrlEncode(nrdsLastName)}&nrdsEmailAddress={WebUtility.UrlEncode(nrdsEmailAddress)}",
                CacheExpiration = TimeSpan.Zero
            }, false);
        }

        public async Task<NrdsMemberResponse> GetNrdsMemberAsync(string token)
        {
            // Cached for one minute under a key that includes the token, so repeated lookups of
            // the same sign-up token within that minute can reuse the response.
            return await GetAsync<NrdsMemberResponse>(new QueryRequest
            {
                Method = nameof(GetNrdsMemberAsync),
                Url = $"https://{AuthApiHost}/v20190417/accounts/sign-up/sign-up-token-info?signUpToken={token}",
                CacheExpiration = TimeSpan.FromMinutes(1),
                CacheKey = $"{nameof(GetNrdsMemberAsync)}-{token}"
            }, false);
        }

        public async Task<AuthEnums.SignUpStatus> CreateUserAsync(CreateUserAndProfileRequest request)
        {
            // The context is cleared before the account is created, so a new account never starts
            // with a previous user's tokens.
            AuthContext.Clear(true);
            return await PostAsync<CreateUserAndProfileRequest, AuthEnums.SignUpStatus>(new QueryRequest<CreateUserAndProfileRequest>
            {
                Method = nameof(CreateUserAsync),
                Url = $"https://{AuthApiHost}/v20190417/accounts/sign-up/create-user",
                Body = request,
                CacheExpiration = TimeSpan.Zero
            }, false);
        }

        public async Task<byte[]> GetBytesAsync(string url, CommonEnums.HttpAcceptValue acceptValue, CancellationToken cancellationToken = default)
        {
            // Wraps the url and cancellation token into a QueryRequest and hands it to the base
            // GetBytesAsync overload with the requested Accept value.
            return await GetBytesAsync(new QueryRequest<byte[]> { Method = nameof(GetBytesAsync), CancellationToken = cancellationToken, Url = url }, acceptValue);
        }

        private string AuthApiHost
        {
            get
            {
                // Without loaded settings, a new UserSettings supplies its default ApiEnvironment.
                // Dev and Test map to their own hosts, and every other value falls through to the
                // default host.
                var settings = AuthContext.HasSettings ? AuthContext.Settings : new UserSettings();
                switch (settings.ApiEnvironment)
                {
                    case CommonEnums.BuildEnvironment.Dev:
                        return "auth-int.service.example";
                    case CommonEnums.BuildEnvironment.Test:
                        return "auth-qa.service.example";
                }
                return "auth.service.example";
            }
        }
    }
}
