/*
 * Supplies the test doubles and the start-up helper the tests share. FakeHandler stands in for the
 * network, FakeDevice gives fixed device details, and MemoryStorage keeps settings in a
 * dictionary. Services.Start registers them, in the same way as the app's services, with
 * ServiceLocator and signs the user out. It must run before any call that goes through
 * ServiceLocator, DataService or AuthContext, and each call replaces the previous provider and
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The network: answers each request with <c>answer</c> and keeps what was sent.</summary>
class FakeHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
{
    /// <summary>
    /// Holds requests in the order they were sent, each with its body read as text.
    /// </summary>
    public List<(HttpRequestMessage Request, string Body)> Calls { get; } = new();

    public IEnumerable<string> Paths => Calls.Select(c => c.Request.RequestUri.AbsolutePath);

    public static HttpResponseMessage Json(HttpStatusCode status, string json) =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read before answering and is null when the request has no content.
        Calls.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
        // The same answer function is called for every request, so one test gets one kind of reply
        // throughout.
        return answer(request);
    }
}

/// <summary>
/// Only the device id varies; the device always reports being online and secure, and GetDevice
/// returns null.
/// </summary>
class FakeDevice(string deviceId) : IDeviceContextService
{
    public string DeviceId => deviceId;
    public string DeviceName => "Test phone";
    public string ModelName => "Test";
    public MobileDeviceFormat Format => default;
    public string OSName => "Android";
    public string OSVersion => "14";
    public bool IsOnline => true;
    public DeviceViewModel GetDevice() => null;
    public string AppVersion => "1.0";
    public bool IsDeviceSecure => true;
}

class MemoryStorage : IDurableStorage
{
    private readonly Dictionary<string, object> values = new();

    public bool TryGet<T>(string key, out T value)
    {
        // Reports false, with value set to default, when the key is missing or the stored value is
        // not a T.
        var found = values.TryGetValue(key, out var stored) && stored is T;
        value = found ? (T)stored : default;
        return found;
    }

    /// <summary>
    /// Overwrites any value already stored under the key.
    /// </summary>
    public void Set<T>(string key, T value) => values[key] = value;

    public void Remove(string key) => values.Remove(key);
}

/// <summary>The app's services as registered at start-up, over a fake network; a signed-out user.</summary>
static class Services
{
    public static readonly HttpConfiguration Config = new() { ApiVersion = ApiVersions.Beta_20190417, HostName = "api.test" };

    public static void Start(FakeHandler network, string deviceId = "device-1")
    {
        var chain = new DelegatingHandlerChainBuilder();
        // The fake is the only handler in the chain, so every API request ends in it.
        chain.AddHandler(() => network);
        var services = new ServiceCollection();
        services.AddSingleton<IWebApiHttpClientFactory>(new WebApiHttpClientFactory(Config, chain));
        services.AddSingleton<ILoggingService>(new LoggingService());
        services.AddSingleton<ICacheService>(new CacheService());
        services.AddSingleton<ISettingsService>(new SettingsService(new MemoryStorage()));
        // Built on first request from the provider, with the factory and logging registered above
        // and a device carrying the given id.
        services.AddSingleton<IAuthorizationDataService>(sp => new AuthorizationDataService(
            sp.GetService<IWebApiHttpClientFactory>(), new FakeDevice(deviceId), sp.GetService<ILoggingService>()));
        ServiceLocator.Initialize(services.BuildServiceProvider());
        // Clears the signed-in state and the values this clear call leaves alone, so no user,
        // email or attempt count carries over from a previous test.
        AuthContext.Clear(true);
        AuthContext.EmailAddress = null;
        AuthContext.RemainingSigninAttempts = null;
        AuthContext.AnonymousPropertyMode = PropertyMode.Residential;
    }
}
