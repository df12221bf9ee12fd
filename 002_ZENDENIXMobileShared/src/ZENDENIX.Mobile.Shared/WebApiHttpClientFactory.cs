/*
 * Hands out WebApiHttpClient instances, caching one per Accept value. Each client is built with
 * the current HttpConfiguration and a fresh handler chain from DelegatingHandlerChainBuilder. Get
 * returns the cached client or creates one, and recycleClient forces a replacement.
 * ResetConfiguration reloads the configuration, disposes every cached client and starts an empty
 * cache, so later Get calls build clients with the new settings.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using JWT;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    public class WebApiHttpClientFactory : IWebApiHttpClientFactory
    {
        private HttpConfiguration configuration;
        private DelegatingHandlerChainBuilder builder;
        private Dictionary<CommonEnums.HttpAcceptValue, IWebApiHttpClient> clients;

        public WebApiHttpClientFactory(DelegatingHandlerChainBuilder builder)
            : this(HttpConfigurationFactory.Instance.Create(), builder)
        {
        }

        public WebApiHttpClientFactory(HttpConfiguration configuration, DelegatingHandlerChainBuilder builder)
        {
            this.configuration = configuration;
            this.builder = builder;
            this.clients = new Dictionary<CommonEnums.HttpAcceptValue, IWebApiHttpClient>();
        }

        /// <summary>
        /// Builds a new handler chain for each client and overwrites any cached client for the same
        /// Accept value. Remove-then-Add avoids a duplicate-key exception. Called directly, it
        /// takes no lock.
        /// </summary>
        public virtual IWebApiHttpClient Create(CommonEnums.HttpAcceptValue acceptValue)
        {
            var client = new WebApiHttpClient(configuration, builder.Build(), acceptValue);
            clients.Remove(acceptValue);
            clients.Add(acceptValue, client);
            return client;
        }

        public IWebApiHttpClient Get(CommonEnums.HttpAcceptValue acceptValue, bool recycleClient = false)
        {
            lock (clients)
            {
                IWebApiHttpClient client = null;
                // When recycleClient is true the lookup is skipped, so a new instance is always
                // returned.
                if (recycleClient || !clients.TryGetValue(acceptValue, out client))
                {
                    client = Create(acceptValue);
                }

                return client;
            }
        }

        public void ResetConfiguration()
        {
            configuration = HttpConfigurationFactory.Instance.Create();
            // Clients handed out earlier are disposed here, so callers must fetch a new one
            // through Get after a reset.
            clients.ForEach(c =>
            {
                c.Value.Dispose();
            });

            // A new dictionary is created rather than clearing the old one, so Get locks a
            // different object after the reset.
            clients = new Dictionary<CommonEnums.HttpAcceptValue, IWebApiHttpClient>();
        }
    }
}
