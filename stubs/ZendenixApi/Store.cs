// Stand-in for ZENDENIX's back-end: the data seeded from data/seed.json and the state kept per signed-in user, all in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZendenixApi
{
    public class Seed
    {
        public ConfigViewModel Config;
        public List<User> Users = new();
        public List<NrdsSeed> NrdsMembers = new();
        public List<Place> Places = new();
        public List<District> Districts = new();
        public List<Org> Orgs = new();
        public List<School> Schools = new();
        public List<Property> Properties = new();
        public List<TrafficPoint> TrafficPoints = new();
        public List<SortColumn> SortColumns = new();
        public List<ReportTypeSeed> ReportTypes = new();
        public List<UserSettingViewModel> UserSettingDefaults = new();
        public Dictionary<int, PropertyStatusDurationSettingsViewModel> StatusDurations = new();
        public LookupsViewModel Lookups;
        public List<MaintenanceSeed> MaintenanceMessages = new();
        public string SpatialStreamDomain;
        public List<ReportSeed> Reports = new();
    }

    /// <summary>A report the user requested before (its document kept ReportDocumentDays).</summary>
    public class ReportSeed { public string UserId; public ReportType ReportType; public int PropertyId; public string Title; public int RequestedDaysAgo; }

    public class OrgAgentRef { public string OrgId; public string AgentId; }

    public class Device
    {
        public string DeviceId; public string DeviceName; public bool IsLinked;
        public DateTime Created; public DateTime? Expiration; public int CreatedDaysAgo;
        public DeviceViewModel ToView() => new DeviceViewModel { DeviceId = DeviceId, DeviceName = DeviceName, IsLinked = IsLinked, CreatedDateTime = Created, ExpirationDateTime = Expiration };
    }

    public class User
    {
        public string UserId, Email, Password, FirstName, LastName, Title, OfficeName, OfficePhone, MobilePhone, AssistantOf;
        public int? NrdsId; public bool UnlimitedDevices, IsPasswordChangeRequired, IsRealtorAssistant;
        public int? HomePlaceId; public PropertyMode? PreferredPropertyMode;
        public List<OrgAgentRef> OrgAgents = new();
        public List<Permission> Permissions = new();
        [JsonProperty("linkedDevices")] public List<Device> Devices = new();
        /// <summary>The MLS orgs whose office broker opted out of sharing listings, on whose opt-in this user (a broker) has a vote to cast.</summary>
        public List<string> BrokerOptOutOrgIds = new();
        /// <summary>Residential settings the user starts with (key to value), over the defaults.</summary>
        [JsonProperty("settings")] public Dictionary<string, string> SeedSettings = new();
        [JsonProperty("notes")] public List<NoteSeed> SeedNotes = new();
        [JsonIgnore] public int RemainingAttempts = Auth.MaxAttempts;
        [JsonIgnore] public UserState State = new();
    }

    /// <summary>What the API keeps for one user between calls.</summary>
    public class UserState
    {
        public ProfileModel Profile;
        public byte[] Photo, Logo;
        public Dictionary<string, string> Settings = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<int, PropertyStatusDurationSettingsViewModel> StatusDurations = new();
        public Dictionary<int, SavedProperty> SavedProperties = new();
        public Dictionary<long, SavedSearch> SavedSearches = new();
        public List<RecentProperty> RecentProperties = new();
        public List<RecentSearchViewModel> RecentSearches = new();
        public List<Note> Notes = new();
        public Dictionary<int, Dictionary<int, string>> FactOverrides = new();
        public Dictionary<int, PropertyValuationRequestInputModel> Valuations = new();
        public Dictionary<int, PropertyAnalysisCompsInputModel> Comps = new();
        public Dictionary<int, BuyerTourModel> BuyerTours = new();
        public List<MarketAreaModel> MarketAreas = new();
        public Dictionary<int, int> CoverPhotoNotes = new();
        public List<MobileFeedbackInputModel> Feedback = new();
        public int RevisitLogins, Sessions; public bool? MlsOfficeBrokerOptInVote;
        public string SpatialStreamCandy;
    }

    public class SavedProperty { public int PropertyId; public string DisplayName; public PropertyMode Mode; public DateTime Saved; }
    public class SavedSearch { public long SearchCriteriaId; public string Name; public DateTime Modified; }
    public class RecentProperty { public int PropertyId; public string OrgId, ListingId, Description; public PropertyMode Mode; public DeviceMode DeviceMode; public DateTime Viewed; }
    public class Note { public int NoteId, PropertyId; public string PropertyAddress; public PropertyNoteViewModel View; public byte[] Binary; }
    public class NoteSeed { public int PropertyId, DaysAgo; public NoteType NoteType; public string NoteText; }

    public class NrdsSeed { public int NrdsId; public string FirstName, LastName, EmailAddress; public List<OrgAgentRef> OrgAgents = new(); }

    public class Place
    {
        public int PlaceId; public string Name, State, Zip; public AddressType AddressType; public int? ParentPlaceId;
        public GeoPointModel Centroid; public List<GeoPointModel> Polygon = new();
        public Dictionary<string, decimal> Stats = new(); public decimal ValueChange12MonthPercent;
        public string FullName => AddressType == AddressType.State ? Name : AddressType == AddressType.Zip ? $"{Name}, {State}" : $"{Name}, {State}";
        public LocationType LocationType => AddressType == AddressType.Zip ? LocationType.ZipPlace : LocationType.NonZipPlace;
        public GeoPolygonModel ToPolygon() => new GeoPolygonModel { Points = Polygon.Select(Geo.Copy).ToList() };
    }

    public class District { public int PlaceId; public string Name; public List<int> CityPlaceIds = new(); }

    public class OrgAgent { public string AgentId, LastName, Name, Email, Phone, Office, OfficePhone; public int NrdsId; }
    public class Org { public string OrgId, Name; public int StatePlaceId; public OrgStatusType StatusType; public List<OrgAgent> Agents = new(); }

    public class School
    {
        public int SchoolId; public string Name, StreetAddress, City, State, Zip, Phone, Grades, OverallGrade;
        public SchoolLevelFlag Level; public SchoolType Type; public GeoPointModel Centroid; public int Score, DistrictPlaceId;
    }

    public class TrafficCountSeed { public int Year, Count; public bool IsEstimate; }
    public class TrafficPoint
    {
        public int TrafficPointId; public TrafficCountLevel Level; public GeoPointModel Point; public string Street, CrossStreet, CrossDirection;
        public decimal DistanceMiles; public List<TrafficCountSeed> Counts = new();
    }

    public class SortColumn { public int Id; public string Description, Field; public SortDirection Direction; public List<int> Modes = new(); public List<int> SearchTypes = new(); }

    public class ReportPartSeed { public int PartId; public string Label; public bool IsCoverPage; public List<ReportPartSeed> Children = new(); }
    public class ReportParameterSeed { public int Id; public ReportParameterType Type; public string Label, Value; public bool IsRequired, IsNumericalRangeSlider, IsNumericalRangeBox; public int? MaxLength; public List<LookupViewModelOfString> Choices; }
    public class ReportTypeSeed
    {
        public ReportType ReportType; public ReportMode Mode; public string Name, Abbreviation, Description, Area; public int SortOrder, SamplePageCount;
        public List<ReportPartSeed> Parts = new(); public List<ReportParameterSeed> Parameters = new();
    }

    public class MaintenanceSeed : MaintenanceMessageViewModel
    {
        public int? Platform; public string BelowVersion; public double? StartsInDays, EndsInDays;
    }

    public class Listing
    {
        public string OrgId, ListingId, AgentId, AgentName, AgentEmail, AgentPhone, OfficeName, OfficePhone, Remarks, ShowingInstructions, VirtualTourUrl;
        public ListingStatus Status; public bool ForLease; public int ListPrice, OriginalListPrice, PhotoCount;
        public int? ClosePrice, ClosedDaysAgo; public int ListedDaysAgo;
        public List<PriceChangeSeed> PriceChanges = new(); public List<OpenHouseSeed> OpenHouses = new();
        public DateTime ListDate => Store.Today.AddDays(-ListedDaysAgo);
        public DateTime? CloseDate => ClosedDaysAgo.HasValue ? Store.Today.AddDays(-ClosedDaysAgo.Value) : null;
        public int CurrentPrice => Status == ListingStatus.Closed && ClosePrice.HasValue ? ClosePrice.Value : ListPrice;
        public bool IsOnMarket => Status is ListingStatus.Active or ListingStatus.ComingSoon or ListingStatus.ActiveUnderContract or ListingStatus.Pending;
    }
    public class PriceChangeSeed { public int DaysAgo, Price; public string Description; }
    public class OpenHouseSeed { public int InDays; public string Start, End; public DateTime Date => Store.Today.AddDays(InDays); }

    public class Property
    {
        public int PropertyId, ZipPlaceId, CityPlaceId; public string StreetAddress, City, State, Zip, Zoning, LandUseCode, Apn, Owner1, Owner2, PlatMapUrl;
        public GeoPointModel Centroid; public PropertyMode PropertyMode; public PropertyType PropertyType;
        public int? Bedrooms, Bathrooms, LivingAreaSqFt, BuildingSizeSqFt, YearBuilt, Units, HoaDues, DistressedDaysAgo;
        public long? LotSizeSqFt; public bool OwnerOccupied; public int OwnedSinceYear, EstimatedValue, LastSalePrice, LastSaleDaysAgo;
        public DistressedStatus DistressedStatus; public List<string> InteriorFeatures = new(), ExteriorFeatures = new();
        public List<Listing> Listings = new();
        public string CityStateZip => $"{City}, {State} {Zip}";
        public string FullAddress => $"{StreetAddress}, {CityStateZip}";
        public DateTime LastSaleDate => Store.Today.AddDays(-LastSaleDaysAgo);
        /// <summary>The listing the property shows by default: the newest one still on the market, else the newest.</summary>
        public Listing Primary => Listings.Where(l => l.IsOnMarket).OrderBy(l => l.ListedDaysAgo).FirstOrDefault()
            ?? Listings.Where(l => l.Status == ListingStatus.Closed).OrderBy(l => l.ListedDaysAgo).FirstOrDefault();
        public Listing Find(string orgId, string listingId) =>
            string.IsNullOrEmpty(listingId) ? Primary : Listings.FirstOrDefault(l => l.ListingId == listingId && (string.IsNullOrEmpty(orgId) || l.OrgId == orgId)) ?? Primary;
    }

    public class StoredCriteria { public long Id; public string UserId; public PropertySearchCriteriaModel Criteria; public SchoolSearchCriteriaModel SchoolCriteria; public DateTime Created; }

    public class Report
    {
        public long ReportId; public string UserId, Key; public ReportRequestInputModel Request; public ReportTypeSeed Type;
        public ReportStatus Status = ReportStatus.Pending; public int Polls; public DateTime Requested; public string Title; public List<string> Lines = new();
        public int? PropertyId => Request.SearchArea?.PropertyId;
    }

    public class Store
    {
        public static DateTime Today => DateTime.UtcNow.Date;
        public readonly object Sync = new();
        public Seed Data;
        public readonly Dictionary<long, StoredCriteria> Criteria = new();
        public readonly Dictionary<long, Report> Reports = new();
        public readonly Dictionary<string, (string UserId, DateTime Expires)> ResetTokens = new();
        public readonly Dictionary<string, (NrdsSeed Member, DateTime Expires)> SignUpTokens = new();
        public int ReportPollsUntilComplete = 2;
        public const int ReportDocumentDays = 30;
        private long nextCriteriaId = 5001, nextReportId = 70001; private int nextNoteId = 1, nextTourId = 1, nextMarketAreaId = 1, nextUserId = 2001;

        public static Store Load(string path)
        {
            var store = new Store { Data = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(path)) };
            foreach (var user in store.Data.Users)
            {
                foreach (var setting in user.SeedSettings)
                {
                    user.State.Settings[SettingKey(setting.Key, PropertyMode.Residential)] = setting.Value;
                }
                foreach (var device in user.Devices)
                {
                    device.IsLinked = true;
                    device.Created = DateTime.UtcNow.AddDays(-device.CreatedDaysAgo);
                    device.Expiration = device.Created.AddDays(Auth.DeviceLifeDays);
                }
                foreach (var seed in user.SeedNotes)
                {
                    var property = store.Data.Properties.FirstOrDefault(p => p.PropertyId == seed.PropertyId);
                    var when = DateTime.UtcNow.AddDays(-seed.DaysAgo);
                    var id = store.NewNoteId();
                    user.State.Notes.Add(new Note { NoteId = id, PropertyId = seed.PropertyId, PropertyAddress = property?.FullAddress, View = new PropertyNoteViewModel
                    {
                        NoteId = id, NoteType = seed.NoteType, ContentType = ContentType.Text, NoteText = seed.NoteText, Product = Product.MobileApp,
                        IsNotePublic = true, BatchId = Guid.NewGuid(), CreatedDateTime = when, LastModifiedDateTime = when
                    } });
                }
            }
            foreach (var r in store.Data.Reports)
            {
                var type = store.Data.ReportTypes.First(t => t.ReportType == r.ReportType);
                var report = new Report
                {
                    ReportId = store.NewReportId(), UserId = r.UserId, Key = Auth.RandomToken(9), Type = type, Title = r.Title, Status = ReportStatus.Generated,
                    Requested = DateTime.UtcNow.AddDays(-r.RequestedDaysAgo),
                    Request = new ReportRequestInputModel { ReportType = r.ReportType, DeliveryMethod = ReportDeliveryMethod.DisplayNow, SearchArea = new ReportRequestSearchAreaInputModel { PropertyId = r.PropertyId } }
                };
                report.Lines.Add($"{type.Name} - {store.Property(r.PropertyId)?.FullAddress}");
                store.Reports[report.ReportId] = report;
            }
            return store;
        }

        public long NewCriteriaId() => nextCriteriaId++;
        public long NewReportId() => nextReportId++;
        public int NewNoteId() => nextNoteId++;
        public int NewTourId() => nextTourId++;
        public int NewMarketAreaId() => nextMarketAreaId++;
        public string NewUserId() => $"u-{nextUserId++}";

        public User UserByEmail(string email) => Data.Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
        public Property Property(int id) => Data.Properties.FirstOrDefault(p => p.PropertyId == id);
        public Place Place(int? id) => id == null ? null : Data.Places.FirstOrDefault(p => p.PlaceId == id);
        public School School(int? id) => id == null ? null : Data.Schools.FirstOrDefault(s => s.SchoolId == id);
        public IEnumerable<Property> PropertiesIn(PropertyMode? mode) => Data.Properties.Where(p => mode == null || mode == PropertyMode.All || p.PropertyMode == mode);

        /// <summary>The places (smallest first) whose outline holds the point.</summary>
        public List<Place> PlacesAt(GeoPointModel point) => Data.Places.Where(p => Geo.InPolygon(point, p.Polygon))
            .OrderByDescending(p => p.AddressType == AddressType.Zip ? 10 : (int)p.AddressType).ToList();

        public StoredCriteria SaveCriteria(string userId, PropertySearchCriteriaModel criteria)
        {
            var stored = new StoredCriteria { Id = NewCriteriaId(), UserId = userId, Criteria = criteria, Created = DateTime.UtcNow };
            criteria.SearchCriteriaId = stored.Id;
            Criteria[stored.Id] = stored;
            return stored;
        }

        public PropertyStatusDurationSettingsViewModel Durations(User user, PropertyMode mode)
        {
            var key = mode == PropertyMode.Commercial ? 2 : 1;
            var defaults = Data.StatusDurations.TryGetValue(key, out var d) ? d : new PropertyStatusDurationSettingsViewModel();
            var mine = user != null && user.State.StatusDurations.TryGetValue(key, out var m) ? m : null;
            return new PropertyStatusDurationSettingsViewModel
            {
                DefaultActiveNewWithinDurationInDays = defaults.DefaultActiveNewWithinDurationInDays,
                DefaultRecentlyClosedWithinDays = defaults.DefaultRecentlyClosedWithinDays,
                DefaultNoLongerOffMarketListingOrSaleAfterDays = defaults.DefaultNoLongerOffMarketListingOrSaleAfterDays,
                ActiveNewWithinDurationInDays = mine?.ActiveNewWithinDurationInDays,
                RecentlyClosedWithinDurationInDays = mine?.RecentlyClosedWithinDurationInDays,
                NoLongerOffMarketListingOrSaleAfterDays = mine?.NoLongerOffMarketListingOrSaleAfterDays
            };
        }

        public int ActiveNewDays(User user, PropertyMode mode) { var d = Durations(user, mode); return d.ActiveNewWithinDurationInDays ?? d.DefaultActiveNewWithinDurationInDays ?? 7; }
        public int RecentlyClosedDays(User user, PropertyMode mode) { var d = Durations(user, mode); return d.RecentlyClosedWithinDurationInDays ?? d.DefaultRecentlyClosedWithinDays ?? 90; }

        /// <summary>The user's settings: the seeded defaults of the mode overlaid by what the user saved.</summary>
        public List<UserSettingViewModel> Settings(User user, PropertyMode mode) => Data.UserSettingDefaults.Select(d => new UserSettingViewModel
        {
            Key = d.Key,
            ResidentialDefaultValue = d.ResidentialDefaultValue,
            CommercialDefaultValue = d.CommercialDefaultValue,
            Value = user.State.Settings.TryGetValue(SettingKey(d.Key, mode), out var v) ? v : (mode == PropertyMode.Commercial ? d.CommercialDefaultValue : d.ResidentialDefaultValue)
        }).Concat(user.State.Settings.Where(s => s.Key.StartsWith($"{(int)mode}:") && Data.UserSettingDefaults.All(d => SettingKey(d.Key, mode) != s.Key))
            .Select(s => new UserSettingViewModel { Key = s.Key.Substring(s.Key.IndexOf(':') + 1), Value = s.Value })).ToList();

        public static string SettingKey(string key, PropertyMode mode) => $"{(int)(mode == PropertyMode.Commercial ? PropertyMode.Commercial : PropertyMode.Residential)}:{key}";

        public ProfileModel Profile(User user)
        {
            var p = user.State.Profile ??= new ProfileModel
            {
                FirstName = user.FirstName, LastName = user.LastName, Title = user.Title, PrimaryEmailAddress = user.Email,
                OfficeName = user.OfficeName, OfficePhoneNumber = user.OfficePhone, MobilePhoneNumber = user.MobilePhone,
                NrdsId = user.NrdsId, NrdsLastName = user.LastName, IsRealtorUser = user.NrdsId != null,
                UnlimitedDevices = user.UnlimitedDevices, PreferredPropertyMode = user.PreferredPropertyMode ?? PropertyMode.Residential,
                HasAgreedToTermsOfUseAndPrivacyPolicy = true, Permissions = user.Permissions.ToList(), NrdsDesignationCodes = new List<string>(),
                RealEstateLicenses = new List<RealEstateLicenseModel>(), OrgNamesForMlsOfficeBrokerOptOuts = new List<string>(),
                OfficeAddress = new ProfileAddressViewModel(), BrandAddress = new ProfileAddressViewModel(),
                OrgAgents = user.OrgAgents.Select(OrgAgentModel).ToList(),
                HomeSearchAreaId = null
            };
            p.OrgNamesForMlsOfficeBrokerOptOuts = user.BrokerOptOutOrgIds.Select(id => Data.Orgs.FirstOrDefault(o => o.OrgId == id)?.Name ?? id).ToList();
            p.HasMlsOfficeBrokerOptInVotes = user.BrokerOptOutOrgIds.Count > 0 && user.State.MlsOfficeBrokerOptInVote == null;
            return p;
        }

        public WebOrgAgentModel OrgAgentModel(OrgAgentRef r)
        {
            var org = Data.Orgs.FirstOrDefault(o => o.OrgId == r.OrgId);
            return new WebOrgAgentModel { OrgId = r.OrgId, AgentId = r.AgentId, OrgName = org?.Name, OrgStatusType = org?.StatusType ?? OrgStatusType.Other, IsValid = org?.Agents.Any(a => a.AgentId == r.AgentId) ?? false };
        }

        /// <summary>Whether a listing is the user's own: its agent is one of the user's agent ids, or has the user's email.</summary>
        public bool IsUsersListing(User user, Listing listing) => user != null && listing != null &&
            (user.OrgAgents.Any(a => a.OrgId == listing.OrgId && a.AgentId == listing.AgentId) || string.Equals(listing.AgentEmail, user.Email, StringComparison.OrdinalIgnoreCase));
    }
}
