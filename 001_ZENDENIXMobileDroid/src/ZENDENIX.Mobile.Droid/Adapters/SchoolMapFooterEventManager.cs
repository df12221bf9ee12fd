/*
 * Adds an about button to the school map footer and keeps the footer hidden while search results
 * are shown as a list. The button opens a text screen describing the schools data. The button
 * handler is wired after the base footer attachment; when layoutView is null, no handler is added.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared.Sdk;
using Task = System.Threading.Tasks.Task;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class SchoolMapFooterEventManager : MapFooterEventManagerBase
    {
        public override void AttachEvents(Android.Views.View layoutView, MapAdapter adapter, bool hideLegend)
        {
            base.AttachEvents(layoutView, adapter, hideLegend);
            this.AttachAboutEvent();
        }

        private void AttachAboutEvent()
        {
            if (this.layoutView == null)
            {
                return;
            }

            var aboutButton = this.layoutView.FindViewById<Button>(Resource.Id.map_overlay_about);
            aboutButton.Click += (sender, e) =>
            {
                var ct = new CancellationTokenSource();
                var activity = ApplicationContext.Activity;
                // The intent is built and started inside a task passed to the activity's wait
                // helper, together with a loading message, an error message and a cancellation
                // source.
                activity.WaitForTask(Task.Run(() =>
                {                        
                    var intent = new Intent(activity, typeof(SettingsTextActivity));
                    intent.PutExtra(SettingsTextActivity.EXTRA_TITLE, "About Schools Data");
                    // The text is HTML markup with bold labels, line breaks and a source link.
                    intent.PutExtra(SettingsTextActivity.EXTRA_TEXT, @"<b>About this data:</b> Facts and proficiency scores are provided by Niche, which compiles scores, community reviews and other data about schools across the United States. Ratings for this school are based on the most recent available facts for each school and district. Data compiled from the U.S. Department of Education, Private School Universe Survey, Common Core Data and others.
                                        <br/><br/><b>Source:</b> <a href='https://www.niche.com'>Niche.com</a>
                                        <br/><b>Update Frequency:</b> Quarterly");
                    activity.StartActivity(intent);
                }).LogExceptions(), "Loading...", "Error loading about schools data", cancellationTokenSource: ct);
            };
        }

        /// <summary>
        /// Returns false when the bundle, the plugin or the plugin data is missing; otherwise it
        /// allows the overlay in every results view except List.
        /// </summary>
        public override bool CanShowOverlay()
        {
            if (this.bundle == null || this.bundle.Plugin == null)
            {
                return false;
            }

            var schoolMapPlugin = this.bundle.Plugin as SchoolMapPlugin;

            if (schoolMapPlugin.Data == null)
            {
                return false;
            }

            return schoolMapPlugin.Data.SearchResultsView != CompositeFragmentType.List;
        }
    }
}
