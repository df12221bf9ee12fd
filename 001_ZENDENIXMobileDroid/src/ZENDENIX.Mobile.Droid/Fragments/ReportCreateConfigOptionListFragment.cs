/*
 * Shows the included items of one report configuration option as a list and, on the cancel button,
 * publishes that option through the message hub before navigating back. The list adapter and the
 * published message both receive the same option object taken from the bundle.
 */
using Android.App;
using Android.OS;
using Android.Widget;

using ZENDENIX.Mobile.Droid.Adapters;
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class ReportConfigOptionListFragmentBundle : FragmentBundle
    {
        public ReportConfigurationOption Option { get; set; }
    }

    public class ReportCreateConfigOptionListFragment : DataFragmentBase<ReportConfigOptionListFragmentBundle>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Initialize looks up the list and the cancel button by id inside layoutView, so this
            // layout must contain both ids.
            layoutResourceId = Resource.Layout.ReportConfigOptionList;
        }

        protected override void Initialize(Bundle savedInstanceState)
        {
            var list = layoutView.FindViewById<ListView>(Resource.Id.list);

            list.Adapter = new ReportConfigurationOptionListAdapter(Resource.Layout.ReportConfigOptionListRow, data.Option);

            SetupEvents();
        }

        void SetupEvents()
        {
            var cancelButton = layoutView.FindViewById<Button>(Resource.Id.cancelButton);
            cancelButton.Click += (sender, e) => 
            {
                // The cancel button is the only exit wired here. It publishes the option as
                // changed before going back, with a new bare object as the sender rather than this
                // fragment.
                MessageHub.PublishAsync(new ReportConfigurationOptionChangedMessage(new object(), data.Option));

                NavigationHelper.Back();
            };
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            actionBar.SetCustomView(Resource.Layout.EditStandardActionBarView);
            SetTitle("Edit Included Items");
        }
    }
}
