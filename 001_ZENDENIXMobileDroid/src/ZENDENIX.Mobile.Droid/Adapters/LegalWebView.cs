/*
 * WebView client that hands every link navigation to the supplied callback and returns true, so
 * the WebView itself never loads the URL.
 */
using System;
using Android.Webkit;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    class LegalWebView : WebViewClient
    {
        private Action<string> loadUrl;

        public LegalWebView(Action<string> loadUrl)
        {
            this.loadUrl = loadUrl;
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            var url = request.Url.ToString();

            this.loadUrl.Invoke(url);

            return true;
        }

    }
}
