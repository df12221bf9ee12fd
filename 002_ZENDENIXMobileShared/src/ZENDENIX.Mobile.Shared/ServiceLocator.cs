/*
 * Holds the one IServiceProvider handed to Initialize and resolves services from it; Get returns
 * default, which is null for services, until Initialize has run.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Gives access to the services registered at start-up
    /// </summary>
    public static class ServiceLocator
    {
        private static IServiceProvider provider;

        public static void Initialize(IServiceProvider serviceProvider)
        {
            provider = serviceProvider;
        }

        public static T Get<T>()
        {
            return provider == null ? default : provider.GetService<T>();
        }
    }
}
