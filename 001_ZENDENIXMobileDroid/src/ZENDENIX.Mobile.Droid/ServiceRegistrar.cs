/*
 * Builds the app's dependency container once at start-up and hands it to ServiceLocator. Every app
 * service is a singleton, so all callers share one instance. The data layers add their own
 * registrations before the provider is built.
 */
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Android.Net;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Registers the app's services at start-up, for ServiceLocator to hand out
    /// </summary>
    public static class ServiceRegistrar
    {
        public static void Startup()
        {
            var services = new ServiceCollection();

            services.AddSingleton<ITinyMessengerHub, TinyMessengerHub>();
            // Two ILoggingSink entries: resolving all of them yields both sinks, while resolving
            // just one gives the last one registered.
            services.AddSingleton<ILoggingSink>(provider => new AndroidLoggingSink { MessageFilter = new WellKnownExceptionFilter() });
            services.AddSingleton<ILoggingSink>(provider => new AppCenterLoggingSink { MessageFilter = new WellKnownExceptionFilter() });
            services.AddSingleton<ILoggingService, LoggingService>();
            services.AddSingleton<ICacheService, CacheService>();
            services.AddSingleton<IDurableStorage, SettingsStorage>();
            services.AddSingleton<ISettingsService, SettingsService>();
            services.AddSingleton<ISettingsFactory, DroidSettingsFactory>();
            services.AddSingleton<IAppDataUpdateService, AppDataUpdateService>();
            services.AddSingleton<ISystemMessagesService, SystemMessagesService>();
            services.AddSingleton<IAnalyticsService, AnalyticsService>();
            services.AddSingleton<IDeviceContextService, DeviceContextService>();
            // LifetimeMonitor is registered once and the two interface entries below hand out that
            // same instance, so activity tracking and the top-activity lookup share one state.
            services.AddSingleton<LifetimeMonitor>();
            services.AddSingleton<ICurrentTopActivity>(provider => provider.GetService<LifetimeMonitor>());
            services.AddSingleton<IActivityLifetimeListener>(provider => provider.GetService<LifetimeMonitor>());
            services.AddSingleton<ILocationService, LocationService>();
            services.AddSingleton<IBearingService, BearingService>();

            // The web api clients run on the platform's HTTP handler, with the user's token added to each call
            services.AddSingleton<IWebApiHttpClientFactory>(provider => new WebApiHttpClientFactory(
                (DelegatingHandlerChainBuilder)new DelegatingHandlerChainBuilder()
                    .AddHandler(() => new AndroidMessageHandler())
                    .AddHandler(inner => new AuthorizationHandler(inner))));

            // These must come before BuildServiceProvider; anything registered afterwards isn't in
            // the provider.
            DataService.Register(services);
            DataSdk.Register(services);

            // Must run before any ServiceLocator.Get call, or those lookups find no container.
            ServiceLocator.Initialize(services.BuildServiceProvider());
        }
    }
}
