// Stand-in for the Android runtime's default HttpClient handler: on Android a plain `new HttpClient()` runs on the
// handler the project's AndroidHttpClientHandlerType names (Xamarin.Android.Net.AndroidMessageHandler). A desktop
// HttpClient has no such hook, so Resources.targets points the app's `HttpClient` at this class, THandler being that type.
using System.Net.Http;

namespace Xamarin.Android.Net
{
    public class PlatformHttpClient<THandler> : HttpClient where THandler : HttpMessageHandler, new()
    {
        public PlatformHttpClient() : base(new THandler()) { }

        public PlatformHttpClient(HttpMessageHandler handler) : base(handler) { }

        public PlatformHttpClient(HttpMessageHandler handler, bool disposeHandler) : base(handler, disposeHandler) { }
    }
}
