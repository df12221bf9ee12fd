/*
 * Signs in through DataService.Auth against a FakeHandler that returns one canned token-endpoint
 * answer, then checks what the static AuthContext kept. Jwt builds an HMAC-SHA256 token carrying
 * email, device id and expiry claims, and TokenResponse wraps it in the endpoint's JSON body.
 * SignIn restarts Services with that handler and the device "device-1", so each test begins from a
 * cleared AuthContext. Because the class is in the "AuthContext" collection, xUnit does not run it
 * in parallel with other classes of that collection that share this static state.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using JWT.Algorithms;
using JWT.Builder;
using Newtonsoft.Json;
using Xunit;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Tests;

/// <summary>Signing in at the token endpoint: what the app keeps of the tokens it gets.</summary>
[Collection("AuthContext")]
public class AuthTests
{
    /// <summary>
    /// The exp claim is stored in whole Unix seconds, so any fraction of a second in expires is
    /// lost in the token.
    /// </summary>
    public static string Jwt(string deviceId, DateTimeOffset expires) => new JwtBuilder()
        .WithAlgorithm(new HMACSHA256Algorithm())
        .WithSecret("test-secret")
        .AddClaim("email", "agent@zendenix.test")
        .AddClaim("device_id", deviceId)
        .AddClaim("exp", expires.ToUnixTimeSeconds())
        .Encode();

    /// <summary>
    /// The refresh token value "refresh-1" and the user id "user-1" are fixed, so tests can compare
    /// them directly; status 0 is the success answer used in both sign-in tests.
    /// </summary>
    public static string TokenResponse(string accessToken, DateTime refreshTokenExpires) => JsonConvert.SerializeObject(new
    {
        status = 0,
        access_token = accessToken,
        refresh_token = "refresh-1",
        refresh_token_expiration_date = refreshTokenExpires,
        user_id = "user-1",
    });

    /// <summary>
    /// Returns the handler as well, so a test can read the request that was actually sent.
    /// </summary>
    private static async Task<(TokenAuthorizationResponse Response, FakeHandler Network)> SignIn(HttpStatusCode status, string body)
    {
        var network = new FakeHandler(_ => FakeHandler.Json(status, body));
        // The device id given here is the one compared with the token's device_id claim; a
        // mismatch is what makes IsDeviceNotLinked true.
        Services.Start(network, deviceId: "device-1");
        var response = await DataService.Auth.GetAccessAndRefreshTokensAsync("Agent@Zendenix.test", "secret");
        return (response, network);
    }

    [Fact]
    public async Task SignIn_KeepsTheTokensWithTheAccessTokensExpiryAndEmail()
    {
        // The expiry is rounded to whole seconds first, so that it equals exactly the value read
        // back from the token's exp claim.
        var expires = DateTimeOffset.FromUnixTimeSeconds(DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds());
        var (response, network) = await SignIn(HttpStatusCode.OK, TokenResponse(Jwt("device-1", expires), DateTime.UtcNow.AddDays(30)));

        Assert.Equal(AuthEnums.AuthorizationStatus.Success, response.Status);
        Assert.Equal("https://auth.service.example/connect/token", network.Calls[0].Request.RequestUri.AbsoluteUri);
        Assert.Contains("grant_type=device_password", network.Calls[0].Body);
        Assert.Contains("device_id=device-1", network.Calls[0].Body);
        Assert.Equal(expires.UtcDateTime, AuthContext.AccessToken.Expiration);
        // The kept address is the lower-case form, not the mixed-case one passed to SignIn.
        Assert.Equal(("agent@zendenix.test", "user-1", "refresh-1"), (AuthContext.EmailAddress, AuthContext.UserId, AuthContext.RefreshToken.Value));
        Assert.False(AuthContext.IsDeviceNotLinked);
        Assert.False(AuthContext.IsAccessTokenExpired);
        Assert.False(AuthContext.IsRefreshTokenExpired);
    }

    [Fact]
    public async Task SignIn_WithATokenOfAnotherDevice_AlreadyExpired_MarksTheDeviceNotLinkedAndTheTokensExpired()
    {
        // The token names device-2 while the device is device-1, the access token ran out a minute
        // ago and the refresh token a day ago, yet the sign-in itself still counts as Success.
        var (response, _) = await SignIn(HttpStatusCode.OK, TokenResponse(Jwt("device-2", DateTimeOffset.UtcNow.AddMinutes(-1)), DateTime.UtcNow.AddDays(-1)));

        Assert.Equal(AuthEnums.AuthorizationStatus.Success, response.Status);
        Assert.True(AuthContext.IsDeviceNotLinked);
        Assert.True(AuthContext.IsAccessTokenExpired);
        Assert.True(AuthContext.IsRefreshTokenExpired);
    }

    [Fact]
    public async Task SignIn_Refused_GivesTheReasonAndTheAttemptsLeft_AndKeepsNoToken()
    {
        // A 400 answer with status 1 maps to PasswordOrEmailInvalid, and remaining_attempts is
        // copied both into the response and into AuthContext.
        var (response, _) = await SignIn(HttpStatusCode.BadRequest, "{\"status\":1,\"remaining_attempts\":2}");

        Assert.Equal((AuthEnums.AuthorizationStatus.PasswordOrEmailInvalid, 2), (response.Status, response.RemainingAttempts));
        Assert.Equal(2, AuthContext.RemainingSigninAttempts);
        Assert.Null(AuthContext.AccessToken);
        // With no access token kept, both expiry flags read true.
        Assert.True(AuthContext.IsAccessTokenExpired);
        Assert.True(AuthContext.IsRefreshTokenExpired);
    }
}
