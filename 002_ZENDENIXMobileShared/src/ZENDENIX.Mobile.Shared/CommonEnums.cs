/*
 * Nested enums shared across the app for icons, build environments, cache expiry, error kinds,
 * screen transitions, HTTP accept types, integration contexts, log levels, map styles, picture
 * quality, refresh kinds and tab kinds. Members without explicit numbers take 0, 1, 2 and so on in
 * declaration order, so inserting or reordering them changes the values they stand for.
 */
namespace ZENDENIX.Mobile.Shared
{
    public static class CommonEnums
    {
        public enum ActivityIcon
        {
            None,
            Home,
            Location,
            Search
        }

        public enum BuildEnvironment
        {
            Dev,
            Test,
            Prod
        }
        
        public enum CacheExpirationType
        {
            None,
            Indefinite,
            Sliding,
            Absolute
        }

        /// <summary>
        /// Starts at 1, so default(ErrorType) is 0 and matches no member.
        /// </summary>
        public enum ErrorType
        {
            TemporaryLockout = 1,
            PermanentLockout = 2,
            ServerNotification = 3,
            VersionUpdate = 4,
            Unknown = 5
        }

        public enum FragmentTransitionStyle
        {
            Default,
            FlipCard,
            SlideRight,
            SlideLeft,
            Horizontal,
            AmbientFromLeft,
            AmbientFromRight,
            Fade
        }

        /// <summary>
        /// Selects the client kind in IWebApiHttpClientFactory.Create and Get, and is passed with
        /// each GetBytesAsync download.
        /// </summary>
        public enum HttpAcceptValue
        {
            All,
            Json,
            Image,
            Pdf
        }

        public enum IntegrationContextType
        {
            None,
            PropertyDetails,
            ThisProperty,
            MyListings,
            RecentReports,
            SavedSearches,
            Settings,
            SearchResults
        }

        public enum IntegrationPartner
        {
            Unknown,
            SentriLock
        }

        /// <summary>
        /// Numbers rank severity from Verbose at 0 up to None at 20. Members are listed highest
        /// first, so declaration order is the reverse of numeric order. Each ILoggingSink holds one
        /// of these as its own LogLevel.
        /// </summary>
        public enum LogLevel
        {
            None = 20,
            Error = 10,
            Info = 7,
            Debug = 5,
            Trace = 3,
            Verbose = 0
        }

        public enum MapType
        {
            Standard,
            Hybrid,
            Satellite
        }

        public enum PictureQuality
        {
            StandardDefinition,
            HighDefinition
        }

        /// <summary>
        /// Starts at 1, so default(RefreshType) is 0 with no member name; the values then run
        /// without gaps up to 21.
        /// </summary>
        public enum RefreshType
        {
            NotesChanged = 1,
            ReportsChanged = 2,
            SavedPropertyChanged = 3,
            SavedSearchChanged = 4,
            RecentPropertyChanged = 5,
            RecentSearchChanged = 6,
            MarketAreaChanged = 7,
            ReportPropertyChanged = 8,
            ReportCompAnalysisPriceChanged = 9,
            HomeFactsChanged = 10,
            Properties = 11,
            Markers = 12,
            Criteria = 13,
            RecentSearchesAndProperties = 14,
            SavedSearchesAndProperties = 15,
            ClearDetailsBackStack = 16,
            ClearResultsBackStack = 17,
            MyBackYardDetails = 18,
            ForModalFragment = 19,
            HeaderDetails = 20,
            PropertyModeSwitch = 21
        }

        /// <summary>
        /// Implicit numbering gives SearchSuggestions 0 and SettingsCaPrivacy 22; the blank lines
        /// only group related tabs and leave the values unchanged.
        /// </summary>
        public enum TabType
        {
            SearchSuggestions,
            SearchRecent,
            SearchSaved,
            SearchAdvanced,

            SavedProperties,
            SavedSearches,
            RecentProperties,
            RecentSearches,

            RecentReports,
            RecentNotes,

            SchoolSearchNearby,
            SchoolSearchGeography,
            SchoolSearchSchoolDistrict,

            HomeFactsPublic,
            HomeFactsListing,
            HomeFactsYourChanges,

            SchoolsListing,
            SchoolsLocation,

            SearchAdvancedOwnerName,
            SearchAdvancedAPNs,

            SettingsTermsOfUse,
            SettingsPrivacyPolicy,
            SettingsCaPrivacy
        }
    }
}
