/*
 * Maps integration metadata to the command that performs the matching in-app navigation, or
 * returns null when nothing applies. Only ACTION_VIEW metadata is considered: search results are
 * checked first, then property details, then app shortcuts by context type.
 */
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid
{
    public static class IntentCommandFactory
    {
        public static IIntegrationIntentCommand CreateCommand(IntegrationIntentMetadata metadata)
        {
            if (metadata == null)
            {
                return null;
            }

            if (metadata.Action == Android.Content.Intent.ActionView)
            {
                // The metadata must also carry the expected context type; a parsed value with any
                // other type falls through to the next check.
                if (metadata.PropertySearchResultsMetadata != null && metadata.PropertySearchResultsMetadata.ContextType == CommonEnums.IntegrationContextType.SearchResults)
                {
                    return new SearchResultsIntentCommand(metadata.PropertySearchResultsMetadata);
                }
                
                if (metadata.PropertyDetailsMetadata != null && metadata.PropertyDetailsMetadata.ContextType == CommonEnums.IntegrationContextType.PropertyDetails)
                {
                    return new PropertyDetailsIntentCommand(metadata.PropertyDetailsMetadata);
                }

                if (metadata.AppShortcutMetadata != null)
                {
                    // Shortcut context types other than these five produce no command.
                    switch (metadata.AppShortcutMetadata.ContextType)
                    {
                    case CommonEnums.IntegrationContextType.ThisProperty:
                        return new ThisPropertyIntentCommand();

                    case CommonEnums.IntegrationContextType.MyListings:
                        return new MyListingsIntentCommand();

                    case CommonEnums.IntegrationContextType.RecentReports:
                        return new RecentReportsIntentCommand();

                    case CommonEnums.IntegrationContextType.SavedSearches:
                        return new SavedSearchesIntentCommand();

                    case CommonEnums.IntegrationContextType.Settings:
                        // Settings receives the shortcut's own action string, which selects the
                        // settings page to open.
                        return new SettingsIntentCommand(metadata.AppShortcutMetadata.Action);
                    }
                }
            }
            
            return null;
        }
    }
}
