using System;
using System.Collections.Generic;
using System.Net.Http;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Builds the message handler chain of the web api clients: the first handler added is the innermost
    /// (the platform's handler), each handler added after it wraps the chain built so far.
    /// </summary>
    public class DelegatingHandlerChainBuilder : IDelegatingHandlerChainBuilder
    {
        private readonly List<Func<HttpMessageHandler, HttpMessageHandler>> factories = new List<Func<HttpMessageHandler, HttpMessageHandler>>();

        public IDelegatingHandlerChainBuilder AddHandler(Func<HttpMessageHandler> handlerFactory)
        {
            // This form ignores the inner handler. Added after other handlers, it replaces
            // everything added before it, so it belongs first.
            factories.Add(inner => handlerFactory());
            return this;
        }

        public IDelegatingHandlerChainBuilder AddHandler(Func<HttpMessageHandler, HttpMessageHandler> handlerFactory)
        {
            factories.Add(handlerFactory);
            return this;
        }

        public HttpMessageHandler Build()
        {
            HttpMessageHandler handler = null;
            foreach (var factory in factories)
            {
                // The first factory receives null, since nothing sits inside it yet.
                handler = factory(handler);
            }

            // With no handlers added, a plain HttpClientHandler is used.
            return handler ?? new HttpClientHandler();
        }
    }
}
