/*
 * Registers the data service interfaces as singletons in a service collection and exposes them
 * through static properties. Each property resolves its service through ServiceLocator on every
 * read, so the properties only work once ServiceLocator resolves from a container that holds these
 * registrations. Adding a data service takes both a registration in Register and, for static
 * access, a property.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The data services of the mobile api
    /// </summary>
    public static class DataSdk
    {
        /// <summary>
        /// AddSingleton gives one shared instance per built container; each implementation's
        /// dependencies are resolved by that container.
        /// </summary>
        public static void Register(ServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IContentDataService, ContentDataService>();
            serviceCollection.AddSingleton<IMapsDataService, MapsDataService>();
            serviceCollection.AddSingleton<IMarketAreasDataService, MarketAreasDataService>();
            serviceCollection.AddSingleton<IOrgsDataService, OrgsDataService>();
            serviceCollection.AddSingleton<IPlacesDataService, PlacesDataService>();
            serviceCollection.AddSingleton<IPropertiesDataService, PropertiesDataService>();
            serviceCollection.AddSingleton<IPropertyNotesDataService, PropertyNotesDataService>();
            serviceCollection.AddSingleton<IPropertySearchesDataService, PropertySearchesDataService>();
            serviceCollection.AddSingleton<IRecentDataService, RecentDataService>();
            serviceCollection.AddSingleton<IReportsDataService, ReportsDataService>();
            serviceCollection.AddSingleton<ISavedDataService, SavedDataService>();
            serviceCollection.AddSingleton<ISchoolSearchesDataService, SchoolSearchesDataService>();
            serviceCollection.AddSingleton<ISchoolsDataService, SchoolsDataService>();
            serviceCollection.AddSingleton<ISettingsDataService, SettingsDataService>();
            serviceCollection.AddSingleton<IUsageDataService, UsageDataService>();
            serviceCollection.AddSingleton<IUsersDataService, UsersDataService>();
        }

        /// <summary>
        /// Nothing is cached here. Each read asks ServiceLocator again, which returns the
        /// container's single instance under the singleton registration.
        /// </summary>
        public static IMapsDataService Maps => ServiceLocator.Get<IMapsDataService>();
        public static IMarketAreasDataService MarketAreas => ServiceLocator.Get<IMarketAreasDataService>();
        public static IOrgsDataService Orgs => ServiceLocator.Get<IOrgsDataService>();
        public static IPlacesDataService Places => ServiceLocator.Get<IPlacesDataService>();
        public static IPropertiesDataService Properties => ServiceLocator.Get<IPropertiesDataService>();
        public static IPropertyNotesDataService PropertyNotes => ServiceLocator.Get<IPropertyNotesDataService>();
        public static IPropertySearchesDataService PropertySearches => ServiceLocator.Get<IPropertySearchesDataService>();
        public static IRecentDataService Recent => ServiceLocator.Get<IRecentDataService>();
        public static IReportsDataService Reports => ServiceLocator.Get<IReportsDataService>();
        public static ISavedDataService Saved => ServiceLocator.Get<ISavedDataService>();
        public static ISchoolSearchesDataService SchoolSearches => ServiceLocator.Get<ISchoolSearchesDataService>();
        public static ISchoolsDataService Schools => ServiceLocator.Get<ISchoolsDataService>();
        public static ISettingsDataService Settings => ServiceLocator.Get<ISettingsDataService>();
        public static IUsageDataService Usage => ServiceLocator.Get<IUsageDataService>();
        public static IUsersDataService Users => ServiceLocator.Get<IUsersDataService>();
    }
}
