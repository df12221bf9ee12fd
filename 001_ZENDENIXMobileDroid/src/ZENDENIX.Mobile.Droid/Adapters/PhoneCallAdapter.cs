/*
 * Shows a list of strings, each enabled in its row's message text view, with the base adapter's
 * no-results message turned off.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class PhoneCallAdapter: BaseListAdapter<string>
    {
        public PhoneCallAdapter(int rowResourceId, List<string> results):
            base(rowResourceId, results)
        {
            disableNoResultsMessage = true;
        }

        protected override void UpdateView(View view, string result, int position, ViewGroup parent)
        {
            var textView = view.FindViewById<TextView>(Resource.Id.message_text_view);

            textView.Text = result;
            textView.Enabled = true;
        }
    }
}
