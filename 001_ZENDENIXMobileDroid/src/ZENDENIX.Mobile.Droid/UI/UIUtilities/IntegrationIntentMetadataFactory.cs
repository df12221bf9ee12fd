/*
 * Builds integration metadata from a launch intent and attaches it to another intent under
 * EXTRA_METADATA. A view intent whose data URI parses as search results, property details or an
 * app shortcut, tried in that order, yields new metadata. Otherwise, metadata already carried in
 * the launch intent's extras is passed through. Otherwise, the metadata is null.
 */
using System;

using Android.Content;
using ZENDENIX.Mobile.Shared;


namespace ZENDENIX.Mobile.Droid
{
    
    public static class IntegrationIntentMetadataFactory
    {
        #region Public
            
        /// <summary>
        /// Attaches the integration metadata found in the launch intent to the specified intent.
        /// </summary>
        /// <param name="intent">The intent used to launch the app.</param>
        /// <param name="launchIntent">The original launch intent.</param>
        public static Intent WithIntegrationMetadata(this Intent intent, Intent launchIntent)
        {
            IntegrationIntentMetadata metadata = Create(launchIntent);
            // Create reads the same key back with GetObject, so forwarded metadata survives into
            // the next intent.
            return intent.WithObject(IntegrationIntentMetadata.EXTRA_METADATA, metadata);
        }
        
        #endregion

        #region Internal atttribute setting methods

        private static IntegrationIntentMetadata Create(Intent launchIntent)
        {
            #region ZENDENIX data evaluations

            // A recognised URI takes precedence over metadata already present in the extras.
            if (launchIntent.ContainsIntegrationLaunchMetadata(out PropertyDetailsIntegrationMetadata propertyDetailsMetadata, out AppShortcutIntegrationMetadata appShortcutMetadata, out SearchResultsIntegrationMetadata propertySearchResultsMetadata))
            {
                string raw = launchIntent.Data.ToString();

                return new IntegrationIntentMetadata
                {
                    Action = launchIntent.Action,
                    PropertyDetailsMetadata = propertyDetailsMetadata,
                    AppShortcutMetadata = appShortcutMetadata,
                    PropertySearchResultsMetadata = propertySearchResultsMetadata
                };
            }

            #endregion

            #region Wormhole data evaluations

            if (launchIntent.ContainsIntegrationMetadata())
            {
                // Metadata forwarded from an earlier intent is reused as stored.
                return launchIntent.GetObject<IntegrationIntentMetadata>(IntegrationIntentMetadata.EXTRA_METADATA);
            }

            #endregion

            return null;
        }

        private static bool ContainsIntegrationLaunchMetadata(this Intent intent, out PropertyDetailsIntegrationMetadata propertyDetailsMetadata, out AppShortcutIntegrationMetadata appShortcutMetadata, out SearchResultsIntegrationMetadata propertySearchResultsMetadata)
        {
            // The out values start null, so callers see null for every format that was not tried
            // or did not match.
            propertyDetailsMetadata = null;
            appShortcutMetadata = null;
            propertySearchResultsMetadata = null;

            if (intent == null || intent.Data == null)
            {
                return false;
            }

            // Only ACTION_VIEW intents have their data URI parsed.
            if (intent.Action != Intent.ActionView)
            {
                return false;
            }

            try
            {
                string raw = intent.Data.ToString();

                // The parsers are tried in a fixed order and the first valid result wins. For
                // example, a URI that is valid as search results is never parsed as property
                // details, so that out value stays null.
                propertySearchResultsMetadata = SearchResultsIntegrationMetadata.Parse(raw);

                if (propertySearchResultsMetadata.IsValid)
                {
                    return true;
                }

                propertyDetailsMetadata = PropertyDetailsIntegrationMetadata.Parse(raw);

                if (propertyDetailsMetadata.IsValid)
                {
                    return true;
                }

                appShortcutMetadata = AppShortcutIntegrationMetadata.Parse(raw);

                if (appShortcutMetadata.IsValid)
                {
                    return true;
                }
            }
            catch (UriFormatException) {}

            // A malformed URI, caught as a UriFormatException, is treated like an unrecognised
            // one.
            return false;
        }

        /// <summary>
        /// Returns whether the launching <see cref="Intent"/> contains the
        /// <see cref="IntegrationIntentMetadata.EXTRA_METADATA"/>
        /// key which indicates that the destination should follow a certain path.
        /// </summary>
        public static bool ContainsIntegrationMetadata(this Intent intent)
        {
            // A null intent, or one without extras, counts as having no metadata.
            if (intent == null || intent.Extras == null)
            {
                return false;
            }
            
            return intent.Extras.ContainsKey(IntegrationIntentMetadata.EXTRA_METADATA);
        }

        #endregion
    }
}
