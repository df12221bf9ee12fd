/*
 * Fluent contract that assembles an HttpMessageHandler: each AddHandler returns the builder so
 * calls chain, and Build yields the result.
 */
using System;
using System.Net.Http;

namespace ZENDENIX.Mobile.Shared
{
    public interface IDelegatingHandlerChainBuilder
    {
        IDelegatingHandlerChainBuilder AddHandler(Func<HttpMessageHandler> handlerFactory);

        IDelegatingHandlerChainBuilder AddHandler(Func<HttpMessageHandler, HttpMessageHandler> handlerFactory);

        HttpMessageHandler Build();
    }
}
