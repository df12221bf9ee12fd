// Stand-in for Java.Net (Mono.Android): URL and the network exceptions the app tells apart.
using System;

namespace Java.Net
{
    public partial class URL : Java.Lang.Object
    {
        private readonly Uri uri;

        public URL(string spec)
        {
            if (!Uri.TryCreate(spec, UriKind.Absolute, out uri))
            {
                throw new MalformedURLException("no protocol: " + spec);
            }
        }

        public string Protocol => uri.Scheme;
        public string Host => uri.Host;
        public int Port => uri.IsDefaultPort ? -1 : uri.Port;
        public string Path => uri.AbsolutePath;
        public string Query => string.IsNullOrEmpty(uri.Query) ? null : uri.Query.TrimStart('?');
        public override string ToString() => uri.OriginalString;

        public URLConnection OpenConnection() => new URLConnection(this);
    }

    // Reads the URL through the device's network (Xamarin.Android.Net.AndroidMessageHandler).
    public partial class URLConnection : Java.Lang.Object
    {
        private System.IO.Stream inputStream;

        public URLConnection(URL url) { URL = url; }

        public URL URL { get; }
        /// <summary>
        /// Java's URLConnection defaults both timeouts to 0, meaning no limit; here they start at
        /// 15 seconds and are summed into one limit for the whole request.
        /// </summary>
        public int ConnectTimeout { get; set; } = 15000;
        public int ReadTimeout { get; set; } = 15000;

        public System.IO.Stream InputStream
        {
            get
            {
                if (inputStream == null)
                {
                    try
                    {
                        using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(new Xamarin.Android.Net.AndroidMessageHandler()))
                        {
                            client.Timeout = TimeSpan.FromMilliseconds(Math.Max(1, ConnectTimeout + ReadTimeout));
                            byte[] body = client.GetByteArrayAsync(URL.ToString()).GetAwaiter().GetResult();
                            inputStream = new System.IO.MemoryStream(body);
                        }
                    }
                    catch (Exception e) when (e is System.Net.Http.HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
                    {
                        // A 404 also becomes a plain IOException here, while Java's
                        // HttpURLConnection throws FileNotFoundException for it.
                        throw new Java.IO.IOException(e.Message, e);
                    }
                }
                return inputStream;
            }
        }
    }

    // The device's network is this machine's: a name resolves through its resolver
    public partial class InetAddress : Java.Lang.Object
    {
        private readonly System.Net.IPAddress address;

        private InetAddress(System.Net.IPAddress address) { this.address = address; }

        public static InetAddress GetByName(string host)
        {
            try
            {
                return new InetAddress(System.Net.Dns.GetHostAddresses(host)[0]);
            }
            catch (System.Exception e)
            {
                throw new UnknownHostException(e.Message);
            }
        }

        public string HostAddress => address.ToString();
        public override string ToString() => "/" + address;
    }

    public partial class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException() { }
        public MalformedURLException(string message) : base(message) { }
    }

    public partial class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException() { }
        public UnknownHostException(string message) : base(message) { }
    }

    public partial class SocketException : Java.IO.IOException
    {
        public SocketException() { }
        public SocketException(string message) : base(message) { }
    }

    public partial class ConnectException : SocketException
    {
        public ConnectException() { }
        public ConnectException(string message) : base(message) { }
    }

    public partial class SocketTimeoutException : Java.IO.InterruptedIOException
    {
        public SocketTimeoutException() { }
        public SocketTimeoutException(string message) : base(message) { }
    }
}

namespace Javax.Net.Ssl
{
    public partial class SSLException : Java.IO.IOException
    {
        public SSLException() { }
        public SSLException(string message) : base(message) { }
    }

    public partial class SSLHandshakeException : SSLException
    {
        public SSLHandshakeException() { }
        public SSLHandshakeException(string message) : base(message) { }
    }

    public partial class SSLPeerUnverifiedException : SSLException
    {
        public SSLPeerUnverifiedException() { }
        public SSLPeerUnverifiedException(string message) : base(message) { }
    }

    public partial class SSLProtocolException : SSLException
    {
        public SSLProtocolException() { }
        public SSLProtocolException(string message) : base(message) { }
    }
}
