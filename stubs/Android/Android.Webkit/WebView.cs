// Stand-in for Android.Webkit.WebView, WebViewClient, WebSettings and IWebResourceRequest (Mono.Android):
// nothing is fetched or drawn; the view keeps the address (or data) it shows and tells its client the page finished.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    public abstract partial class WebSettings : Java.Lang.Object
    {
        public abstract bool JavaScriptEnabled { get; set; }
        public abstract bool DomStorageEnabled { get; set; }
        public abstract bool DatabaseEnabled { get; set; }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            return false;
        }

        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public partial class WebView : AbsoluteLayout
    {
        private readonly DefaultSettings settings = new DefaultSettings();
        private WebViewClient client;

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WebSettings Settings => settings;
        public WebViewClient WebViewClient => client;
        public string Url { get; private set; }
        public string Data { get; private set; }
        public string DataMimeType { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public void LoadUrl(string url)
        {
            Url = url;
            Data = null;
            DataMimeType = null;
            PageLoaded(url);
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            Url = "data:" + mimeType;
            Data = string.Equals(encoding, "base64", StringComparison.OrdinalIgnoreCase) ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(data)) : data;
            DataMimeType = mimeType;
            PageLoaded(Url);
        }

        // Follows a link in the page, as a tap on it would: the client may take it over.
        public void FollowLink(string url)
        {
            if (client != null && client.ShouldOverrideUrlLoading(this, new Request(Android.Net.Uri.Parse(url))))
            {
                return;
            }
            LoadUrl(url);
        }

        private void PageLoaded(string url)
        {
            WebViewClient current = client;
            if (current == null)
            {
                return;
            }
            // Nothing is fetched, so both callbacks come together on a later turn of the UI queue
            // with a null favicon; Android calls OnPageFinished only after the page has loaded.
            Android.OS.UiQueue.Post(() =>
            {
                current.OnPageStarted(this, url, null);
                current.OnPageFinished(this, url);
            });
        }

        public void ClearHistory()
        {
        }

        public void ClearCache(bool includeDiskFiles)
        {
        }

        /// <summary>
        /// Only the client is dropped: the view keeps its address and data and still accepts loads,
        /// while Android's destroyed WebView must not be used again.
        /// </summary>
        public void Destroy()
        {
            client = null;
        }

        private sealed class DefaultSettings : WebSettings
        {
            public override bool JavaScriptEnabled { get; set; }
            public override bool DomStorageEnabled { get; set; }
            public override bool DatabaseEnabled { get; set; }
        }

        private sealed class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(Android.Net.Uri url)
            {
                Url = url;
            }

            public Android.Net.Uri Url { get; }
            public bool IsForMainFrame => true;
            public string Method => "GET";
            public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
        }
    }
}
