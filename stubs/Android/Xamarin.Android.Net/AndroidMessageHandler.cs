// Stand-in for Xamarin.Android.Net.AndroidMessageHandler (Mono.Android), the handler an Android app's
// HttpClient runs on. The device's network points at this machine: every request goes to the base
// address in the setting ZENDENIX_API_URL (default http://127.0.0.1:5080), its path and query kept.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
    public partial class AndroidMessageHandler : HttpClientHandler
    {
        public const string BaseAddressSetting = "ZENDENIX_API_URL";
        public const string DefaultBaseAddress = "http://127.0.0.1:5080";

        public static Uri BaseAddress
        {
            get
            {
                var value = Environment.GetEnvironmentVariable(BaseAddressSetting);
                return Uri.TryCreate(string.IsNullOrWhiteSpace(value) ? DefaultBaseAddress : value.Trim(), UriKind.Absolute, out var uri)
                    ? uri
                    : new Uri(DefaultBaseAddress);
            }
        }

        protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Redirect(request);
            return base.Send(request, cancellationToken);
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Redirect(request);
            return base.SendAsync(request, cancellationToken);
        }

        private static void Redirect(HttpRequestMessage request)
        {
            if (request.RequestUri == null || !request.RequestUri.IsAbsoluteUri)
            {
                return;
            }
            var target = BaseAddress;
            var builder = new UriBuilder(request.RequestUri)
            {
                Scheme = target.Scheme,
                Host = target.Host,
                Port = target.Port
            };
            request.RequestUri = builder.Uri;
        }
    }
}
