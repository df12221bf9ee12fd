/*
 * Models for tokens: Token as kept on the device, TokenAuthorizationResponse as Newtonsoft.Json
 * reads it from the endpoint's snake_case fields, and TokenDetails holding the claims read from an
 * access token.
 */
using System;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// A token as kept on the device
    /// </summary>
    public class Token
    {
        public string Value { get; set; }

        public DateTime Expiration { get; set; }
    }

    /// <summary>
    /// The answer of the token endpoint
    /// </summary>
    public class TokenAuthorizationResponse
    {
        /// <summary>
        /// Nullable, so a response without a status leaves null rather than the enum's zero value.
        /// </summary>
        [JsonProperty("status")]
        public AuthEnums.AuthorizationStatus? Status { get; set; }

        [JsonProperty("remaining_attempts")]
        public int? RemainingAttempts { get; set; }

        /// <summary>
        /// A missing flag stays false.
        /// </summary>
        [JsonProperty("is_device_not_linked")]
        public bool IsDeviceNotLinked { get; set; }

        [JsonProperty("is_password_change_required")]
        public bool IsPasswordChangeRequired { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Not nullable, so a missing date leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("refresh_token_expiration_date")]
        public DateTime RefreshTokenExpirationDate { get; set; }

        [JsonProperty("user_id")]
        public string UserId { get; set; }
    }

    /// <summary>
    /// The claims of an access token
    /// </summary>
    public class TokenDetails
    {
        [JsonProperty("email")]
        public string EmailAddress { get; set; }

        [JsonProperty("exp")]
        public long Expiration { get; set; }

        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("is_password_change_required")]
        public bool IsPasswordChangeRequired { get; set; }

        [JsonProperty("is_realtor_assistant")]
        public bool IsRealtorAssistant { get; set; }

        /// <summary>
        /// Expiration counts seconds since 1970-01-01 UTC, so 0 gives that instant and 60 a minute
        /// later; JsonIgnore keeps this derived value out of serialization.
        /// </summary>
        [JsonIgnore]
        public DateTime ExpirationDate => DateTimeOffset.FromUnixTimeSeconds(Expiration).UtcDateTime;
    }
}
