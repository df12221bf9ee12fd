/*
 * Redirects to the recent-activity fragment, passing a bundle under the fragment-data key that
 * selects its recent-reports tab.
 */
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid
{
    public class RecentReportsIntentCommand : IIntegrationIntentCommand
    {
        public void Execute()
        {
            // Starts from a default navigation context and adds only the tab selection.
            NavigationContext context = NavigationContext.Default();
            context.Data.PutObject("zendenix:fragment_data", new RecentActivityFragmentBundle
            {
                VisibleTab = CommonEnums.TabType.RecentReports
            });
            
            NavigationHelper.Redirect<RecentActivityFragment>(context);
        }
    }
}
