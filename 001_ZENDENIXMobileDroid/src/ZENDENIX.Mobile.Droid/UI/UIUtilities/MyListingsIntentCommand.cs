/*
 * A shortcut command that redirects to the listings fragment with the default navigation context.
 */
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;


namespace ZENDENIX.Mobile.Droid
{
    public class MyListingsIntentCommand : IIntegrationIntentCommand
    {
        public void Execute()
        {
            NavigationHelper.Redirect<MyListingsFragment>();
        }
    }
}
