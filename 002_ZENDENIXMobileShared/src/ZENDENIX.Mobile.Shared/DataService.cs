/*
 * Registers AuthorizationDataService as the single IAuthorizationDataService and exposes the
 * service locator's instance through Auth.
 */
using Microsoft.Extensions.DependencyInjection;

namespace ZENDENIX.Mobile.Shared
{
    public static class DataService
    {
        public static void Register(ServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IAuthorizationDataService, AuthorizationDataService>();
        }

        public static IAuthorizationDataService Auth => ServiceLocator.Get<IAuthorizationDataService>();
    }
}
