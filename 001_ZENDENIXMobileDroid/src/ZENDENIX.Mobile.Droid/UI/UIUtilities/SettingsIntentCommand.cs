/*
 * Opens the settings page named by a shortcut action string. GetSettingsType maps the string to a
 * settings group, plus a legal-document index for legal pages. Phones open the page through
 * SettingsHelper. Tablets redirect to the settings fragment, passing the group's position and the
 * legal index in its bundle.
 */
using System;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid
{
    public class SettingsIntentCommand : IIntegrationIntentCommand
    {
        private string action;
        
        public SettingsIntentCommand(string action)
        {
            this.action = action;
        }
        
        public void Execute()
        {
            UIEnums.SettingsGroupType settingsType = GetSettingsType(out int? legalIndex);

            if (!ScreenHelper.IsTablet)
            {
                SettingsHelper.Open(settingsType, legalIndex);
                return;
            }
            
            NavigationContext context = NavigationContext.Default();
            // SelectedIndex is the group's position in the array from Enum.GetValues, which is
            // sorted by underlying value; settingsType is always a member of the enum, so it is
            // found.
            context.Data.PutObject("zendenix:fragment_data", (new SettingsFragmentBundle
            {
                SelectedIndex = Array.IndexOf(Enum.GetValues(typeof(UIEnums.SettingsGroupType)), settingsType),
                SelectedLegalIndex = legalIndex
            })); 

            NavigationHelper.Redirect<SettingsFragment>(context);
        }

        private UIEnums.SettingsGroupType GetSettingsType(out int? legalIndex)
        {
            legalIndex = null;

            // Matching is exact and case-sensitive; both spellings of the terms and privacy
            // actions lead to the same page.
            switch (action)
            {
            case "welcomeguide":
                return UIEnums.SettingsGroupType.Welcome_Guide;

            case "profile":
                return UIEnums.SettingsGroupType.Profile;
                    
            case "usersettings":
                return UIEnums.SettingsGroupType.User_Settings;

            case "accesstorpr":
                return UIEnums.SettingsGroupType.Access_To_ZENDENIX;
                    
            case "listingsources":
                return UIEnums.SettingsGroupType.MLS_CIE_Sources;

            case "faqs":
                return UIEnums.SettingsGroupType.FAQs;
                    
            case "termsofuse":
            case "terms-of-use":
                // legalIndex picks the document within the Legal group: 0 for terms, 1 for privacy
                // and 2 for ca-policy.
                legalIndex = 0;
                return UIEnums.SettingsGroupType.Legal;
                    
            case "privacypolicy":
            case "privacy-policy":
                legalIndex = 1;
                return UIEnums.SettingsGroupType.Legal;
                    
            case "ca-policy":
                legalIndex = 2;
                return UIEnums.SettingsGroupType.Legal;

            case "testing":
                return UIEnums.SettingsGroupType.Testing;
            }

            // An unknown or null action falls back to the welcome guide with no legal index.
            return  UIEnums.SettingsGroupType.Welcome_Guide;
        }
    }
}
