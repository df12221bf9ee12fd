/*
 * Shows the e-book request page in an embedded WebView. The view is looked up before Display,
 * which configures it and loads the page. OnDestroy then clears its history and cache and destroys
 * it before the base teardown runs.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Activities
{
    [Activity(Theme ="@style/Theme.ZENDENIX.NoActionBar")]
    public class PromosELearningActivity : PromosActivityBase
    {
        private WebView webView;

        protected override void OnCreate(Bundle bundle)
        {
            analyticsView = "Promos E-Learning";
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PromosELearningActivity);
            // Must be assigned before Display, which uses it without a null check.
            webView = FindViewById<WebView>(Resource.Id.webView);

            Display();
            SetupEvents();
        }

        protected override void Display()
        {
            base.Display();

            // A plain WebViewClient keeps link taps inside this WebView instead of passing them to
            // a browser. The page runs with JavaScript, DOM storage and database storage enabled.
            webView.SetWebViewClient(new WebViewClient());
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.DatabaseEnabled = true;
            webView.LoadUrl("http://blog.propertydata.example/ebook-request-app/");
        }

        protected override void OnDestroy()
        {
            // Clears history and the cache, including files on disk, loads a blank page and then
            // destroys the view, all before base.OnDestroy.
            if(webView != null)
            {
                webView.ClearHistory();
                webView.ClearCache(true);
                webView.LoadUrl("about:blank");
                webView.Destroy();
            }
            base.OnDestroy();
        }
    }
}
