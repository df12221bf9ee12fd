/*
 * Shows the bundle's Url in a WebView with the bundle's Title in the action bar. The title also
 * picks the analytics view name and, for "Investor Analysis", shows a feature dialog.
 * CustomWebViewClient hides the progress bar when loading finishes, and OnDestroy clears and
 * destroys the WebView.
 */
using Android.OS;
using Android.App;
using Android.Webkit;
using Android.Graphics;
using Android.Views;
using Android.Content;
using Android.Widget;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class WebFragment : DataFragmentBase<WebBundle>
    {
        private WebView webView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.layoutResourceId = Resource.Layout.fragment_web;
            // An exact, case-sensitive match on "Investor Analysis"; any other title is reported
            // as the virtual tour view.
            this.analyticsView = this.data.Title == "Investor Analysis" ? "Property Details Investor Analysis" : "Property Details Virtual Tour";
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            this.webView = layoutView.FindViewById<WebView>(Resource.Id.WebView);
            this.webView.SetWebViewClient(new CustomWebViewClient());
            // JavaScript, DOM storage and database storage are all enabled for the loaded page.
            this.webView.Settings.JavaScriptEnabled = true;
            this.webView.Settings.DomStorageEnabled = true;
            this.webView.Settings.DatabaseEnabled = true;
            this.webView.LoadUrl(this.data.Url);

            if (this.data.Title == "Investor Analysis")
            {
                var notificationBuilder = this.Activity.FeatureDialogBuilder();
                notificationBuilder.Show(DialogKey.PropertyDetailsInvestorAnalysis);
            }
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.component_actionbar_gray_with_back_button);

            this.SetTitle(this.data.Title);
        }

        public override void OnDestroy()
        {
            // The WebView is null when Initialize never ran, so cleanup is skipped.
            if (this.webView != null)
            {
                this.webView.ClearHistory();
                this.webView.ClearCache(true);
                // Replaces the page with a blank one after clearing history and cache, and before
                // Destroy.
                this.webView.LoadUrl("about:blank");
                this.webView.Destroy();
            }

            base.OnDestroy();
        }
    }

    public class WebBundle : FragmentBundle
    {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    internal class CustomWebViewClient : WebViewClient
    {
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            // Finds the ProgressBar by id in the WebView's parent, which must be a ViewGroup; it
            // is hidden after each finished page load and never shown again here.
            var progressBar = ((view.Parent as ViewGroup).FindViewById<ProgressBar>(Resource.Id.ProgressBar));

            progressBar.Visibility = ViewStates.Gone;
        }
    }
}
