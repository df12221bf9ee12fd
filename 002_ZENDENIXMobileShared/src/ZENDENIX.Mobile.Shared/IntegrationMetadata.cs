/*
 * Turns incoming deep-link, app-shortcut, report and reset-password URLs into typed metadata
 * objects. Each kind is built through a static Parse that stores the URL and then reads path
 * segments and query-string values from it. The shared base supplies a host check against the
 * site's subdomain pattern, a case-insensitive query lookup that logs failures and returns an
 * empty string instead of throwing, and a test for the find path.
 * PropertyDetailsIntegrationMetadata sends a URL either to details parsing (a numeric id in the
 * summary path) or to find parsing (action, tab and report-type values), then records a partner
 * referrer on the analytics service. JSON constructors let parsed instances be restored from
 * serialized state without parsing again, and two GenerateDeepLink helpers build URLs under the
 * query keys their own Parse reads.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Common base for the metadata kinds below. Uri is set by a subclass's parsing or JSON
    /// constructor, and the members that read it (ToString, IsFindUrl, GetContextType's path test
    /// aside) need it set first.
    /// </summary>
    public class IntegrationMetadataBase
    {
        public const string DeepLinkHost = "www.propertydata.example";
        public const string DeepLinkHostQa = "qa.propertydata.example";
        public const string DeepLinkHostQa2 = "qa2.propertydata.example";
        public const string DeepLinkHostQa3 = "qa-ext.propertydata.example";
        public const string DeepLinkHostInt = "int.propertydata.example";
        /// <summary>
        /// Matches a host that is one label of up to 63 letters, digits or hyphens directly under
        /// the site domain. The named hosts above match, and so do other single-label subdomains.
        /// The bare domain does not match, because the dot before it is required, and nested labels
        /// such as a.b under the domain are rejected.
        /// </summary>
        protected const string DeepLinkHostRegex = @"^[a-zA-Z0-9-]{0,63}\.propertydata\.example$";

        public Uri Uri { get; protected set; }

        public bool IsDeepLinkHostMatch(string host)
        {
            return Regex.IsMatch(host, DeepLinkHostRegex);
        }

        protected static string GetQueryStringValue(NameValueCollection querystring, string keyName)
        {
            // Breadcrumb string: each step appends a marker number, so the logged exception shows
            // how far the lookup got before it failed.
            var forensics = "";

            try
            {
                forensics += "1,";
                // A missing collection yields an empty string rather than null, so callers can
                // chain ToLowerInvariant on the result.
                if (querystring == null || querystring.AllKeys == null)
                {
                    forensics += "2,";
                    return "";
                }

                forensics += "3,";
                if (string.IsNullOrEmpty(keyName))
                {
                    // This is thrown inside the try, so it is caught below, logged with the
                    // breadcrumbs and turned into an empty string like any other failure.
                    throw new ForensicsException("You must pass a keyName into GetQueryStringValue");
                }

                forensics += "4,";

                // The key match ignores case, so a URL key 'ListingID' is found for 'listingId'.
                // Null keys, which the null-conditional maps to null, never match.
                var lookupKey = querystring.AllKeys.FirstOrDefault(k => k?.ToLower() == keyName.ToLower());

                forensics += "5,";

                if (lookupKey == null)
                {
                    forensics += "6,";
                    // Fallback for query strings whose ampersands were HTML-encoded:
                    // 'a=1&amp;listingId=5' splits on '&' and leaves a key 'amp;listingId'. Unlike
                    // the first lookup, this one is case-sensitive.
                    lookupKey = querystring.AllKeys.FirstOrDefault(k => k == "amp;" + keyName);
                    forensics += "7,";
                }

                forensics += "8,";

                // When a key appears more than once in the query, the NameValueCollection indexer
                // returns its values joined with commas.
                return lookupKey != null ? querystring[lookupKey] : "";
            }
            catch (Exception ex)
            {
                // Any failure is logged through the service locator and swallowed, so the caller
                // gets an empty string instead of an exception.
                var forensicsEx = new ForensicsException("IntegrationMetadataBase GetQueryStringValue, forensics: " + forensics, ex);
                ServiceLocator.Get<ILoggingService>().Log(forensicsEx);
                return "";
            }
        }

        public override string ToString()
        {
            // Precondition: Uri must already be assigned, either by parsing or by a JSON
            // constructor.
            return Uri.ToString();
        }

        public bool IsFindUrl
        {
            get { return UrlMatchesFind(Uri); }
        }

        private static bool UrlMatchesFind(Uri uri)
        {
            // Exact comparison on the path only. '/find/' and '/find.aspx' match, but '/find'
            // without the trailing slash, or a different letter case, does not.
            return uri.AbsolutePath == "/find/" || uri.AbsolutePath == "/find.aspx";
        }

        /// <summary>
        /// Classifies a raw URL without building a metadata object. Only find URLs can yield a
        /// context, and the lowercased action picks it: '/find/?action=Reports' gives
        /// PropertyDetails.
        /// </summary>
        public static CommonEnums.IntegrationContextType GetContextType(string metadataUri)
        {
            var uri = new Uri(metadataUri ?? "");
            if (string.IsNullOrEmpty(metadataUri))
            {
                throw new ArgumentNullException(nameof(metadataUri));
            }

            var querystring = HttpUtility.ParseQueryString(uri.Query);
            if (UrlMatchesFind(uri))
            {
                switch (GetQueryStringValue(querystring, "action").ToLowerInvariant())
                {
                    case "propertydetails":
                    case "reports":
                        return CommonEnums.IntegrationContextType.PropertyDetails;
                    case "searches":
                        return CommonEnums.IntegrationContextType.SearchResults;
                    default:
                        // An unknown or missing action gives None. A missing key comes back as an
                        // empty string, so ToLowerInvariant never sees null here.
                        return CommonEnums.IntegrationContextType.None;
                }
            }

            return CommonEnums.IntegrationContextType.None;
        }
    }

    /// <summary>
    /// Metadata for app-shortcut URLs, where the last path segment names the shortcut and selects
    /// the ContextType.
    /// </summary>
    public class AppShortcutIntegrationMetadata : IntegrationMetadataBase
    {
        public AppShortcutIntegrationMetadata()
        {
        }

        /// <summary>
        /// Json.NET uses this constructor to restore Uri and ContextType, which have no public
        /// setters.
        /// </summary>
        [JsonConstructor]
        private AppShortcutIntegrationMetadata(
            Uri uri, string address, string listingId,
            CommonEnums.IntegrationPartner partner, CommonEnums.IntegrationContextType contextType)
        {
            Uri = uri;
            ContextType = contextType;
        }

        public CommonEnums.IntegrationContextType ContextType { get; private set; }
        public string Action { get; set; }

        public static AppShortcutIntegrationMetadata Parse(string uri)
        {
            var metadata = new AppShortcutIntegrationMetadata();
            metadata.ParseData(uri);
            return metadata;
        }

        private void ParseData(string metadataUri)
        {
            // The whole string is unescaped before the Uri is built, so a link with
            // percent-encoded separators parses as a normal path.
            Uri = new Uri(Uri.UnescapeDataString(metadataUri ?? ""));

            if (string.IsNullOrEmpty(metadataUri))
            {
                throw new ArgumentNullException(nameof(metadataUri));
            }

            // Action is the text after the last '/', cut at any '?', and it is taken from the raw
            // string rather than from the unescaped Uri. For example,
            // '.../shortcut/mylistings?y=1' gives 'mylistings', and a URL ending in '/' gives an
            // empty Action.
            Action = metadataUri.Split('/').Last().Split('?').First();

            // Settings-type pages are matched by substring anywhere in the URL. They are checked
            // first and return before the analytics service is resolved, so they record no
            // shortcut event.
            if (metadataUri.Contains("/settings/") || metadataUri.Contains("/privacy-policy") || metadataUri.Contains("/terms-of-use") ||
                metadataUri.Contains("/ca-policy"))
            {
                ContextType = CommonEnums.IntegrationContextType.Settings;
                return;
            }

            var analyticsService = ServiceLocator.Get<IAnalyticsService>();
            // The comparison is case-sensitive. Any other Action leaves ContextType as it was and
            // records no event.
            switch (Action)
            {
                case "thisproperty":
                    {
                        ContextType = CommonEnums.IntegrationContextType.ThisProperty;
                        // One event is recorded per parse, so parsing the same link twice records
                        // it twice.
                        analyticsService.Event(new AnalyticsEvent("This Property Shortcut Viewed"), true);
                        break;
                    }
                case "mylistings":
                    {
                        ContextType = CommonEnums.IntegrationContextType.MyListings;
                        analyticsService.Event(new AnalyticsEvent("My Listings Shortcut Viewed"), true);
                        break;
                    }
                case "recentreports":
                    {
                        ContextType = CommonEnums.IntegrationContextType.RecentReports;
                        analyticsService.Event(new AnalyticsEvent("Recent Reports Shortcut Viewed"), true);
                        break;
                    }
                case "savedsearches":
                    {
                        ContextType = CommonEnums.IntegrationContextType.SavedSearches;
                        analyticsService.Event(new AnalyticsEvent("Saved Searches Shortcut Viewed"), true);
                        break;
                    }
            }
        }

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                return ContextType != CommonEnums.IntegrationContextType.None;
            }
        }
    }

    /// <summary>
    /// Metadata for property deep links in two URL shapes: a details page whose last path segment
    /// is '&lt;id&gt;-summary.aspx', and a find URL driven by query values.
    /// </summary>
    public class PropertyDetailsIntegrationMetadata : SearchIntegrationMetadataBase
    {
        public PropertyDetailsIntegrationMetadata()
        {
        }

        /// <summary>
        /// Json.NET restore path. It passes the shared fields to the search base and sets the rest
        /// directly, so the analytics referrer is not touched when restoring.
        /// </summary>
        [JsonConstructor]
        private PropertyDetailsIntegrationMetadata(Uri uri, string address, PropertyMode propertyMode, int propertyId,
            string orgId, string listingId, string apn,
            PropertyDetailsEnums.Section section, ReportType? reportType, bool isCompAnalysisReport, string reportEmail,
            CommonEnums.IntegrationPartner partner, CommonEnums.IntegrationContextType contextType)
            : base(uri, address, propertyMode, contextType)
        {
            PropertyId = propertyId;
            OrgId = orgId;
            ListingId = listingId;
            Apn = apn;
            Section = section;
            PropertyReportType = reportType;
            IsCompAnalysisReport = isCompAnalysisReport;
            ReportEmail = reportEmail;
            Partner = partner;
        }

        public int PropertyId { get; set; }
        public string OrgId { get; set; }
        public string ListingId { get; set; }
        public string Apn { get; set; }
        public PropertyDetailsEnums.Section Section { get; set; }
        public ReportType? PropertyReportType { get; set; }
        public bool IsCompAnalysisReport { get; set; }
        public string ReportEmail { get; set; }
        public CommonEnums.IntegrationPartner Partner { get; set; }

        public static PropertyDetailsIntegrationMetadata Parse(string uri)
        {
            var metadata = new PropertyDetailsIntegrationMetadata();
            metadata.ParseData(uri);
            return metadata;
        }

        private void ParseData(string metadataUri)
        {
            // Uri is assigned first because IsDetailsUrl and IsFindUrl below read it.
            Uri = new Uri(metadataUri ?? "");

            if (string.IsNullOrEmpty(metadataUri))
            {
                throw new ArgumentNullException(nameof(metadataUri));
            }

            var querystring = HttpUtility.ParseQueryString(Uri.Query);

            // Defensive branch: it logs the URL and which part was null, then returns with only
            // Uri set, skipping the context and partner steps.
            if (querystring == null || querystring.AllKeys == null)
            {
                var forensicsEx = new ForensicsException($"IntegrationMetadataBase GetQueryStringValue Crash, metadataUri: {metadataUri}, querystring == null: {querystring == null}, querystring.AllKeys == null: {querystring != null && querystring.AllKeys == null}");
                ServiceLocator.Get<ILoggingService>().Log(forensicsEx);
                return;
            }

            // The details shape is tested first, so a path containing 'summary.aspx' never reaches
            // find parsing. A URL matching neither shape still goes on to the partner check.
            if (IsDetailsUrl)
            {
                ParseDetailsUrl(querystring);
            }
            else if (IsFindUrl)
            {
                ParseFindUrl(querystring);
            }

            var analyticsService = ServiceLocator.Get<IAnalyticsService>();

            // The partner value is compared in lower case, so any casing of the one recognized
            // name sets Partner and the analytics referrer. Other values leave Partner unchanged.
            string partnerParam = GetQueryStringValue(querystring, QueryStringKeys.PartnerKey).ToLowerInvariant();
            switch (partnerParam)
            {
                case "sentrilock":
                    {
                        Partner = CommonEnums.IntegrationPartner.SentriLock;
                        analyticsService.Referrer = "SentriLock";
                        break;
                    }
            }
        }

        private void ParseDetailsUrl(NameValueCollection querystring)
        {
            // The context is set optimistically here and cleared below if the id in the path does
            // not parse.
            ContextType = CommonEnums.IntegrationContextType.PropertyDetails;
            OrgId = GetQueryStringValue(querystring, QueryStringKeys.OrgIdKey);
            ListingId = GetQueryStringValue(querystring, QueryStringKeys.ListingIdKey);
            var segments = Uri.AbsolutePath.Split('/');
            // '/x/12345-summary.aspx' gives 12345. A segment that is not a whole number once the
            // suffix is removed, or a number past Int32.MaxValue such as 2147483648, resets
            // ContextType to None, which makes IsValid false.
            if (int.TryParse(segments.Last().Replace("-summary.aspx", ""), out var propertyId))
            {
                PropertyId = propertyId;
            }
            else
            {
                ContextType = CommonEnums.IntegrationContextType.None;
            }
        }

        /// <summary>
        /// Fills ids, address and APN from the query, then sets the context and report details from
        /// the action, then maps detailstab to a Section. The tab step runs last and can overwrite
        /// the Section and report type that the action chose.
        /// </summary>
        private void ParseFindUrl(NameValueCollection querystring)
        {
            OrgId = GetQueryStringValue(querystring, QueryStringKeys.OrgIdKey);
            ListingId = GetQueryStringValue(querystring, QueryStringKeys.ListingIdKey);
            Address = GetQueryStringValue(querystring, QueryStringKeys.AddressKey);
            Apn = GetQueryStringValue(querystring, QueryStringKeys.ApnKey);

            // An unrecognized or missing action sets no context.
            var action = GetQueryStringValue(querystring, QueryStringKeys.ActionKey).ToLowerInvariant();
            switch (action)
            {
                case "propertydetails":
                    ContextType = CommonEnums.IntegrationContextType.PropertyDetails;
                    break;
                case "reports":
                    ContextType = CommonEnums.IntegrationContextType.PropertyDetails;
                    Section = PropertyDetailsEnums.Section.MyReports;
                    // The report type only applies to the reports action. An unrecognized value
                    // leaves PropertyReportType unset.
                    var reportType = GetQueryStringValue(querystring, QueryStringKeys.ReportTypeKey).ToLowerInvariant();
                    switch (reportType)
                    {
                        case "residentialpropertyreport":
                            PropertyReportType = ReportType.ResidentialPropertyReport;
                            break;
                        case "residentialminipropertyreport":
                            PropertyReportType = ReportType.ResidentialMiniPropertyReport;
                            break;
                        case "residentialneighborhoodreport":
                            PropertyReportType = ReportType.ResidentialNeighborhoodReport;
                            break;
                        case "residentialsellersreport":
                            PropertyReportType = ReportType.ResidentialSellersReport;
                            break;
                        case "residentialvaluationworkbookreport":
                            PropertyReportType = ReportType.ResidentialValuationWorkbookReport;
                            break;
                        case "residentialpropertyflyer":
                            PropertyReportType = ReportType.ResidentialPropertyFlyer;
                            break;
                        case "residentialmarketactivityreport":
                            PropertyReportType = ReportType.ResidentialMarketActivityReport;
                            break;
                    }
                    // The email is read only for the reports action, so the other actions leave
                    // ReportEmail null.
                    ReportEmail = GetQueryStringValue(querystring, QueryStringKeys.ReportEmailKey);
                    break;
                case "searches":
                    ContextType = CommonEnums.IntegrationContextType.PropertyDetails;
                    break;
            }

            // Examples: 'action=reports' with no detailstab keeps MyReports through the default
            // branch. 'action=reports&detailstab=history' moves the section to
            // PriorSalesTransactions but keeps the report type. 'detailstab=comps' forces
            // MyReports with the sellers report and the comp-analysis flag, whatever the action.
            var detailsTabParam = GetQueryStringValue(querystring, QueryStringKeys.DetailsTabKey).ToLowerInvariant();
            switch (detailsTabParam)
            {
                case "summary":
                    Section = PropertyDetailsEnums.Section.PhotoGallery;
                    break;
                case "history":
                    Section = PropertyDetailsEnums.Section.PriorSalesTransactions;
                    break;
                case "charts":
                    Section = PropertyDetailsEnums.Section.EstimatedHomeValues;
                    break;
                case "comps":
                    Section = PropertyDetailsEnums.Section.MyReports;
                    PropertyReportType = ReportType.ResidentialSellersReport;
                    IsCompAnalysisReport = true;
                    break;
                default:
                    // Keeps the MyReports section that the reports action chose; every other case
                    // falls back to the photo gallery.
                    if (Section != PropertyDetailsEnums.Section.MyReports)
                    {
                        Section = PropertyDetailsEnums.Section.PhotoGallery;
                    }
                    break;
            }
        }

        public bool IsDetailsUrl
        {
            // This is a substring test, so any path containing 'summary.aspx' counts, not only
            // '<id>-summary.aspx'.
            get { return Uri.AbsolutePath.Contains("summary.aspx"); }
        }

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                // Valid only when a context was set, the host fits the subdomain pattern, the path
                // is a details or find path, and the query is non-empty. A details URL with no
                // query fails even if its id parsed.
                if (ContextType == CommonEnums.IntegrationContextType.None || !IsDeepLinkHostMatch(Host))
                {
                    return false;
                }

                return ((IsFindUrl || IsDetailsUrl) && !string.IsNullOrWhiteSpace(Uri.Query));
            }
        }

        /// <summary>
        /// Builds a find URL that ParseFindUrl reads back as a propertydetails action, with the
        /// address under 'query' and the listing id under 'listingid'; the case-insensitive lookup
        /// matches that key to 'listingId'. Commas are stripped before escaping, so 'A, B' becomes
        /// 'A%20B'. A null listingId becomes an empty value, and a null address throws from
        /// Replace.
        /// </summary>
        public static string GenerateDeepLink(string address, string listingId)
        {
            var properUrl = Uri.EscapeDataString(address.Replace(",", ""));
            var uri = $@"https://www.propertydata.example/find/?action=propertydetails&query={properUrl}&listingid={Uri.EscapeDataString(listingId ?? "")}";
            return uri;
        }

        /// <summary>
        /// The casing of these keys need not match the URL, because lookups through
        /// GetQueryStringValue ignore case.
        /// </summary>
        static class QueryStringKeys
        {
            public const string PartnerKey = "_partner";
            public const string OrgIdKey = "orgId";
            public const string ListingIdKey = "listingId";
            public const string ApnKey = "apn";
            public const string AddressKey = "query";
            public const string ActionKey = "action";
            public const string DetailsTabKey = "detailstab";
            public const string ReportTypeKey = "reporttype";
            public const string ReportEmailKey = "email";
        }
    }

    /// <summary>
    /// Holds a report URL converted by UriUtility.ToExternalUrl, together with the numeric id taken
    /// from its last path segment.
    /// </summary>
    public class ReportIntegrationMetadata : IntegrationMetadataBase
    {
        public long ReportId { get; set; }
        public string ReportUrl { get; set; }

        public static ReportIntegrationMetadata Parse(string uri)
        {
            return new ReportIntegrationMetadata(uri);
        }

        /// <summary>
        /// Private, so instances come only from Parse.
        /// </summary>
        private ReportIntegrationMetadata(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            url = UriUtility.ToExternalUrl(url);

            ReportUrl = url;
            var segments = url.Split('/');
            var lastSegment = segments.LastOrDefault();
            // '.../reports/987?x=1' gives 987. A non-numeric last segment leaves ReportId at 0.
            var lastSegmentFirstPart = lastSegment?.Split('?').FirstOrDefault();
            if (long.TryParse(lastSegmentFirstPart, out var reportId))
            {
                ReportId = reportId;
            }
        }
    }

    /// <summary>
    /// Parses a reset-password link for its token. A URL without a query returns early and leaves
    /// Token null.
    /// </summary>
    public class ResetPasswordIntegrationMetadata : IntegrationMetadataBase
    {
        public string Token { get; private set; }

        public static ResetPasswordIntegrationMetadata Parse(string uri)
        {
            return new ResetPasswordIntegrationMetadata(uri);
        }

        private ResetPasswordIntegrationMetadata(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            Uri = new Uri(url);
            if (string.IsNullOrWhiteSpace(Uri.Query))
            {
                return;
            }

            var querystring = HttpUtility.ParseQueryString(Uri.Query);
            // ParseQueryString returns the value URL-decoded. A missing token key gives an empty
            // string rather than null.
            this.Token = GetQueryStringValue(querystring, QueryStringKeys.TokenKey);
        }

        /// <summary>
        /// Builds a link whose 'token' value Parse reads back. The token is inserted as given,
        /// without escaping.
        /// </summary>
        public static string GenerateDeepLink(string token)
        {
            var uri =
                $@"https://www.propertydata.example/reset-password?tokentype=ResetPassword&{QueryStringKeys.TokenKey}={token}";
            return uri;
        }

        static class QueryStringKeys
        {
            public const string TokenKey = "token";
        }
    }

    /// <summary>
    /// Adds address, property mode, context type and host to the base. Its protected JSON
    /// constructor lets subclasses restore these from serialized data.
    /// </summary>
    public class SearchIntegrationMetadataBase : IntegrationMetadataBase
    {
        public SearchIntegrationMetadataBase()
        {
        }

        [JsonConstructor]
        protected SearchIntegrationMetadataBase(Uri uri, string address, PropertyMode propertyMode, CommonEnums.IntegrationContextType contextType)
        {
            Uri = uri;
            Address = address;
            PropertyMode = propertyMode;
            ContextType = contextType;
        }

        public string Address { get; protected set; }
        public PropertyMode PropertyMode { get; protected set; }
        public CommonEnums.IntegrationContextType ContextType { get; protected set; }
        /// <summary>
        /// Host is derived from Uri, so it is left out of JSON. IsValid checks it against the host
        /// pattern.
        /// </summary>
        [JsonIgnore]
        public string Host { get { return Uri.Host; } }
    }
}
