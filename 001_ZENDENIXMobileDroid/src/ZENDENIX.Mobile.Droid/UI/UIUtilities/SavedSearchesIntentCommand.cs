/*
 * Redirects to the saved fragment with a bundle, under the fragment-data key, that opens its
 * saved-searches tab.
 */
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid
{
    public class SavedSearchesIntentCommand : IIntegrationIntentCommand
    {
        public void Execute()
        {
            // Starts from a default navigation context; only the fragment data is added.
            NavigationContext context = NavigationContext.Default();
            
            context.Data.PutObject("zendenix:fragment_data", new SavedFragmentBundle
            {
                VisibleTab = CommonEnums.TabType.SavedSearches
            });
            
            NavigationHelper.Redirect<SavedFragment>(context);
        }
    }
}
