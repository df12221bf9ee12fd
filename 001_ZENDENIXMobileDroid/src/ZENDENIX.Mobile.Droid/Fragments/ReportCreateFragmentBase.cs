/*
 * Base for the report wizard steps. It holds the wizard bundle passed from step to step and a
 * builder wired to the step's Next, Back and BackToStart(true) for header and navigation setup.
 * Subclasses supply Next and their layout, then call SetupHeader and SetupNavigationEvents. On
 * phones navigation is attached to the custom action bar; tablets attach it to a container in
 * their own layout.
 */
using Android.App;
using Android.Views;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Droid.Adapters;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public abstract class ReportCreateFragmentBase : DataFragmentBase<ReportCreateFragmentBundle>
    {
        private ReportCreateFragmentBuilder builder;

        protected abstract void Next();

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Built after base.OnCreate, so subclasses must call base.OnCreate before SetupHeader
            // or SetupNavigationEvents, which would otherwise find builder null.
            builder = new ReportCreateFragmentBuilder(data, Next, Back, () => BackToStart(true));
        }

        protected void SetupHeader(View layoutView, ReportWizardStepArgs args)
        {
            builder.SetupHeader(layoutView, args);
        }

        protected override void Display()
        {
            // Tablets only: the header update is queued from a pool task onto the UI thread, and
            // it is skipped if cts is already cancelled when the task would start.
            if (ScreenHelper.IsTablet)
            {
                TaskActionsDroid.LogExceptions(Task.Run(() =>
                {
                    RunOnUi(() =>
                    {
                        builder.UpdateHeader();
                    });
                }, cts.Token));
            }
        }

        protected void SetupNavigationEvents(View layoutView)
        {
            builder.SetupNavigationEvents(layoutView);
        }

        protected virtual void Back()
        {
            NavigationHelper.Back(false, false);
        }

        protected void BackToStart(bool exitReports = false)
        {
            // For example, with both screens on the stack the destination is the create-type
            // screen; with neither, it is the config screen.
            bool isFromConfirmHomeFacts = NavigationHelper.Contains(typeof(ConfirmHomeFactsFragment).FullName);
            bool isFromCreateType = NavigationHelper.Contains(typeof(ReportCreateTypeFragment).FullName);

            // back to start is conditional
            // from confirm home facts (not via create type), back to confirm home facts
            // from create type, always back to create type
            // otherwise, back to config screen
            string destination = isFromConfirmHomeFacts && !isFromCreateType ? typeof(ConfirmHomeFactsFragment).FullName : 
                                isFromCreateType ? typeof(ReportCreateTypeFragment).FullName :                  
                                typeof(ReportCreateConfigFragment).FullName;

            NavigationHelper.Back(destination, exitReports);
        }

        /// <summary>
        /// Passes the same bundle onward, so every step reads and writes one shared wizard state.
        /// </summary>
        protected void Next<T>() where T : FragmentBase
        {
            NavigationContext parameters = NavigationContext.Default();
            parameters.Data.PutObject(EXTRA_DATA, data);

            NavigationHelper.Redirect<T>(parameters);
        }

        protected override void UpdateActionBarView(ActionBar actionBar)
        {
            // The custom view is set before base.UpdateActionBarView so the base works on this
            // step's layout.
            if (!ScreenHelper.IsTablet)
            {
                actionBar.SetCustomView(Resource.Layout.action_bar_create_report_wizard);
            }
            else
            {
                actionBar.SetCustomView(Resource.Layout.action_bar_create_report);
            }

            base.UpdateActionBarView(actionBar);
            SetTitle();
        }

        protected override void SetupCustomActionBarEvents(ActionBar actionBar)
        {
            // Phones wire navigation to buttons in the custom action bar; tablets do it from their
            // own layout.
            if (!ScreenHelper.IsTablet)
            {
                SetupNavigationEvents(actionBar.CustomView);
            }
        }

        public override string Title => ScreenHelper.IsTablet ? "Create a Report" : "Reports";
    }
}
