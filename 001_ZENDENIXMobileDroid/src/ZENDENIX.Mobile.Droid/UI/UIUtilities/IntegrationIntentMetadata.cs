/*
 * Carries the launch action and whichever parsed integration metadata applies, serialized into an
 * intent extra under EXTRA_METADATA.
 */
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid
{
    public class IntegrationIntentMetadata
    {
        /// <summary>
        /// Extra key used both to write and to read this object.
        /// </summary>
        public const string EXTRA_METADATA = "zendenix:intent_metadata";
        
        // Launch arguments
        public string Action { get; set; }
        
        public PropertyDetailsIntegrationMetadata PropertyDetailsMetadata { get; set; }
        public AppShortcutIntegrationMetadata AppShortcutMetadata { get; set; }
        public SearchResultsIntegrationMetadata PropertySearchResultsMetadata { get; set; }
        
    }
}
