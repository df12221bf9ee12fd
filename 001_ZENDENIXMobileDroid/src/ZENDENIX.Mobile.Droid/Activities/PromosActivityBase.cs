/*
 * Base class for the promo screens. It supplies the optional close button and blog footer that
 * some layouts contain. Display looks both views up and restyles them for Commercial mode.
 * SetupEvents attaches their click handlers. Subclasses must call Display first, because
 * SetupEvents reads the fields Display sets; if it runs first, no handlers are attached.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Activities
{
    public class PromosActivityBase : AccountActivityBase
    {
        private ImageButton closeButtonTop;
        private ViewGroup footer;

        protected virtual void Display()
        {
            // Either view may be missing from a subclass layout, so both are checked for null
            // before use.
            closeButtonTop = FindViewById<ImageButton>(Resource.Id.closeButtonTop);
            footer = FindViewById<ViewGroup>(Resource.Id.footer);
            if (AuthContext.AnonymousPropertyMode == PropertyMode.Commercial)
            {
                if (closeButtonTop != null)
                    closeButtonTop.SetImageResource(Resource.Drawable.close_button_purple);
                if (footer != null)
                {
                    // The footer's children are looked up only when the footer itself exists,
                    // since they are assumed to sit inside it.
                    FindViewById<CachedImageView>(Resource.Id.learnMoreArrowLtoR).SetImageResource(Resource.Drawable.promos_footer_purple);
                    FindViewById<View>(Resource.Id.promosMoreSeparator).SetBackgroundColor(Resource.Color.white);
                    FindViewById<TextView>(Resource.Id.promosMoreLbl).SetTextColor(Resource.Color.white);
                    FindViewById<CachedImageView>(Resource.Id.learnMoreArrow).SetImageResource(Resource.Drawable.arrow_right_white);
                }
            }
        }

        /// <summary>
        /// The close button finishes the screen. The footer opens the blog link through a VIEW
        /// intent, so it is handled by another app, such as a browser.
        /// </summary>
        protected virtual void SetupEvents()
        {
            if (closeButtonTop != null)
                closeButtonTop.Click += (sender, e) => Finish();
            if (footer != null)
                footer.Click += (sender, e) =>
                {
                    var url = new Intent(Intent.ActionView, Uri.Parse("http://blog.propertydata.example"));
                    StartActivity(url);
                };
        }
    }
}
