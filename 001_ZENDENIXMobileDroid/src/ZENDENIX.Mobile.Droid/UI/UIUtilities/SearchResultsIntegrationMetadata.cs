/*
 * Turns a link into search-result metadata. Defaults are set first: the current mode from
 * AuthContext and the Properties search type. Only a find link whose query has action=searches
 * also sets the context type, address, search type, list view and mode. IsValid accepts the result
 * only when it is a search-results context, the host matches, and the address is not blank. The
 * JSON constructor rebuilds the same state from saved values.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// A link to search results (.../find/?action=searches&amp;query=...&amp;searchtype=schools&amp;view=list&amp;propertymode=commercial)
    /// </summary>
    public class SearchResultsIntegrationMetadata : SearchIntegrationMetadataBase
    {
        public SearchResultsIntegrationMetadata()
        {
        }

        /// <summary>
        /// Json.NET calls this private constructor and matches its parameters to the JSON by name.
        /// </summary>
        [JsonConstructor]
        private SearchResultsIntegrationMetadata(Uri uri, string address, PropertyMode propertyMode, SearchType searchType, bool isListView,
            CommonEnums.IntegrationContextType contextType)
            : base(uri, address, propertyMode, contextType)
        {
            SearchType = searchType;
            IsListView = isListView;
        }

        public SearchType SearchType { get; set; }
        public bool IsListView { get; set; }

        public static SearchResultsIntegrationMetadata Parse(string uri)
        {
            var metadata = new SearchResultsIntegrationMetadata();
            metadata.ParseData(uri);
            return metadata;
        }

        private void ParseData(string metadataUri)
        {
            if (string.IsNullOrEmpty(metadataUri))
            {
                // An empty string is rejected here too; a string that is not an absolute URI fails
                // in the Uri constructor.
                throw new ArgumentNullException(nameof(metadataUri));
            }

            Uri = new Uri(metadataUri);
            // The defaults are set before the early returns, so a link that is not a search still
            // carries a mode and a search type.
            PropertyMode = AuthContext.PropertyMode;
            SearchType = SearchType.Properties;

            if (!IsFindUrl || string.IsNullOrWhiteSpace(Uri.Query))
            {
                return;
            }

            var querystring = HttpUtility.ParseQueryString(Uri.Query);
            // The action value is lowercased, so "Searches" also matches.
            if (GetQueryStringValue(querystring, QueryStringKeys.ActionKey).ToLowerInvariant() != "searches")
            {
                return;
            }

            ContextType = CommonEnums.IntegrationContextType.SearchResults;
            Address = GetQueryStringValue(querystring, QueryStringKeys.AddressKey);

            // Both "school" and "schools" select Schools; any other value keeps Properties.
            switch (GetQueryStringValue(querystring, QueryStringKeys.SearchTypeKey).ToLowerInvariant())
            {
                case "school":
                case "schools":
                    SearchType = SearchType.Schools;
                    break;
            }

            // Only view=list, in any case, gives the list view; any other value, or none, gives
            // false.
            IsListView = GetQueryStringValue(querystring, QueryStringKeys.ViewKey).ToLowerInvariant() == "list";

            ParsePropertyMode(querystring);
        }

        private void ParsePropertyMode(NameValueCollection querystring)
        {
            // The mode is accepted by name or number, so propertymode=2 gives Commercial. Any
            // other value keeps the mode taken from AuthContext.
            switch (GetQueryStringValue(querystring, QueryStringKeys.PropertyModeKey).ToLowerInvariant())
            {
                case "residential":
                case "1":
                    PropertyMode = PropertyMode.Residential;
                    break;
                case "commercial":
                case "2":
                    PropertyMode = PropertyMode.Commercial;
                    break;
            }
        }

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                return ContextType == CommonEnums.IntegrationContextType.SearchResults
                    && IsDeepLinkHostMatch(Host)
                    && !string.IsNullOrWhiteSpace(Address);
            }
        }

        static class QueryStringKeys
        {
            public const string ActionKey = "action";
            /// <summary>
            /// The address is read from the "query" parameter.
            /// </summary>
            public const string AddressKey = "query";
            public const string SearchTypeKey = "searchtype";
            public const string ViewKey = "view";
            public const string PropertyModeKey = "propertymode";
        }
    }
}
