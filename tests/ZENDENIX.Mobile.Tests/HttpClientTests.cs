/*
 * Tests how the web API client builds each request's URL, how it reports an error status, and how
 * the data services cache and retry, all against a FakeHandler that answers each request from a
 * lambda and records it. Client wraps a fake in a fresh WebApiHttpClient, while Services.Start
 * wires the data services and ServiceLocator to a fake. Each test then checks the recorded Calls,
 * their bodies and Paths. The class shares the "AuthContext" collection, so its tests run one at a
 * time with the others that set AuthContext.RefreshToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using static ZENDENIX.Mobile.Tests.FakeHandler;

namespace ZENDENIX.Mobile.Tests;

/// <summary>Where the web api client sends a call, what it makes of an error status, and how the data services retry.</summary>
[Collection("AuthContext")]
public class HttpClientTests
{
    /// <summary>
    /// The path the settings service must reach: the relative "/settings/config" plus the version
    /// prefix that every relative URL gets.
    /// </summary>
    private const string Config = "/v20190417/settings/config";
    private const string TokenPath = "/connect/token";

    private static WebApiHttpClient Client(FakeHandler network) => new(Services.Config, network, CommonEnums.HttpAcceptValue.Json);

    /// <summary>
    /// Defaults to 200; the body sets the one flag that the settings tests read back as true.
    /// </summary>
    private static HttpResponseMessage ConfigAnswer(HttpStatusCode status = HttpStatusCode.OK) => Json(status, "{\"AuthRevealPasswordByDefaultOnSignUp\":true}");

    /// <summary>
    /// The access token expires an hour ahead, which is why IsAccessTokenExpired reads false after
    /// a renewal; the refresh token lasts thirty days.
    /// </summary>
    private static HttpResponseMessage TokenAnswer() => Json(HttpStatusCode.OK, AuthTests.TokenResponse(AuthTests.Jwt("device-1", DateTimeOffset.UtcNow.AddHours(1)), DateTime.UtcNow.AddDays(30)));

    [Theory]
    [InlineData("/settings/config?mode=1", true, "https://api.test/v20190417/settings/config?mode=1")]
    [InlineData("/settings/config", false, "http://api.test/v20190417/settings/config")]
    [InlineData("https://auth.test/connect/token?x=1", true, "https://auth.test/connect/token?x=1")]
    public async Task Url_RelativeGetsTheApiVersionAndHost_AbsoluteIsKept(string url, bool isSecure, string expected)
    {
        var network = new FakeHandler(_ => Json(HttpStatusCode.OK, "\"ok\""));

        Assert.Equal("\"ok\"", (await Client(network).GetAsync<string>(new QueryRequest { Url = url, IsSecure = isSecure })).Response);
        // Single also proves that exactly one request went out.
        Assert.Equal(expected, network.Calls.Single().Request.RequestUri.AbsoluteUri);
    }

    [Fact]
    public async Task ErrorStatus_NotAllowedIsKeptAsTheError_AllowedIsReadLikeASuccess()
    {
        var network = new FakeHandler(_ => Json(HttpStatusCode.Unauthorized, "{\"status\":1}"));

        // Without allowed codes the 401 does not throw: it comes back in Exception, and Response
        // stays null.
        var refused = await Client(network).PostAsync<TokenAuthorizationResponse>(new QueryRequest { Url = "/users/login" });
        var error = Assert.IsType<HttpRequestException>(refused.Exception);
        Assert.Contains("401 (Unauthorized)", error.Message);
        // The message carries the full versioned path, not the relative URL that was passed in.
        Assert.Contains("/v20190417/users/login", error.Message);
        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        Assert.Null(refused.Response);

        // Listing 401 as allowed makes the client deserialize the body as on success, so status 1
        // reads as PasswordOrEmailInvalid.
        var allowed = await Client(network).PostAsync<TokenAuthorizationResponse>(
            new QueryRequest { Url = "/users/login", AllowErrorStatusCodes = new List<HttpStatusCode> { HttpStatusCode.Unauthorized } });
        Assert.Null(allowed.Exception);
        Assert.Equal(HttpStatusCode.Unauthorized, allowed.StatusCode);
        Assert.Equal(AuthEnums.AuthorizationStatus.PasswordOrEmailInvalid, allowed.Response.Status);
    }

    [Fact]
    public async Task DataService_CallsItsPath_AndAnswersARepeatFromTheCache()
    {
        var network = new FakeHandler(_ => ConfigAnswer());
        Services.Start(network);
        var service = new SettingsDataService();

        Assert.True((await service.GetConfigAsync()).AuthRevealPasswordByDefaultOnSignUp);
        Assert.True((await service.GetConfigAsync()).AuthRevealPasswordByDefaultOnSignUp);
        // Single proves that the second GetConfigAsync was answered from the cache without a
        // request, and that the service asks over https.
        Assert.Equal("https://api.test" + Config, network.Calls.Single().Request.RequestUri.AbsoluteUri);
    }

    [Fact]
    public async Task Passwords_AreSentInTheBody_NotInTheUrl()
    {
        // PUT requests get an empty object; every other method gets the number 0.
        var network = new FakeHandler(r => Json(HttpStatusCode.OK, r.Method == HttpMethod.Put ? "{}" : "0"));
        Services.Start(network);

        await new UsersDataService().ChangePasswordAsync("Agent#2024", "Brandnew#2025");
        await ServiceLocator.Get<IAuthorizationDataService>().ResetPasswordAsync("token-1", "Brandnew#2025");
        Assert.All(network.Calls, c => Assert.DoesNotContain("2025", c.Request.RequestUri.AbsoluteUri));
        // The change goes as JSON, while the reset at index 1 goes form-encoded, so "#" becomes
        // %23.
        Assert.Contains("\"currentPassword\":\"Agent#2024\"", network.Calls[0].Body);
        // Exact equality shows that the reset body holds only the new password and not the reset
        // token.
        Assert.Equal("newPassword=Brandnew%232025", network.Calls[1].Body);
    }

    [Fact]
    public async Task Unauthorized_RenewsTheAccessTokenAndRetriesTheCall()
    {
        var configCalls = 0;
        // Only the first config request is refused; the token path always answers with a fresh
        // token.
        var network = new FakeHandler(r => r.RequestUri.AbsolutePath == TokenPath ? TokenAnswer()
            : ConfigAnswer(++configCalls == 1 ? HttpStatusCode.Unauthorized : HttpStatusCode.OK));
        Services.Start(network);
        // A refresh token still valid for a day is what lets the client renew after the 401.
        AuthContext.RefreshToken = new Token { Value = "refresh-0", Expiration = DateTime.UtcNow.AddDays(1) };

        Assert.True((await new SettingsDataService().GetConfigAsync()).AuthRevealPasswordByDefaultOnSignUp);
        // One renewal between two config calls: the refused call is retried exactly once.
        Assert.Equal(new[] { Config, TokenPath, Config }, network.Paths);
        // The renewal request sends the old refresh token in its form body.
        Assert.Contains("refresh_token=refresh-0", network.Calls[1].Body);
        Assert.Equal("refresh-1", AuthContext.RefreshToken.Value);
        Assert.False(AuthContext.IsAccessTokenExpired);
    }

    /// <summary>
    /// Case one: a valid refresh token gives config, token, config, and the second refusal
    /// surfaces. Case two: a refresh token that expired a day ago means no token call and a single
    /// config call.
    /// </summary>
    [Theory]
    [InlineData(true, 2)]   // renewed, retried once, refused again
    [InlineData(false, 1)]  // nothing to renew the token with
    public async Task Unauthorized_ThatRenewingDoesNotCure_IsThrown(bool hasRefreshToken, int configCalls)
    {
        var network = new FakeHandler(r => r.RequestUri.AbsolutePath == TokenPath ? TokenAnswer() : ConfigAnswer(HttpStatusCode.Unauthorized));
        Services.Start(network);
        AuthContext.RefreshToken = new Token { Value = "refresh-0", Expiration = DateTime.UtcNow.AddDays(hasRefreshToken ? 1 : -1) };

        // Unlike the raw client, the data service throws the failure; ThrowsAnyAsync also accepts
        // derived exception types.
        var error = await Assert.ThrowsAnyAsync<Exception>(() => new SettingsDataService().GetConfigAsync());
        Assert.Contains("401 (Unauthorized)", error.Message);
        Assert.Equal(configCalls, network.Paths.Count(p => p == Config));
        Assert.Equal(hasRefreshToken, network.Paths.Contains(TokenPath));
    }
}
