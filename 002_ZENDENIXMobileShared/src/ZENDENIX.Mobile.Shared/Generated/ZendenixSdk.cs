/*
 * Plain data carriers for property, listing, device and chart data. Each class is a set of public
 * auto-properties with no constructor, validation or behaviour beyond a ToString override, so any
 * mix of values, nulls and defaults can be stored. Types nest by reference: chart areas hold
 * series that hold points, polygons and rectangles hold GeoPointModel, and several wrappers hold
 * lists of other view models. Every ToString follows one pattern: the class name, then each field
 * as "Name: value". Each list is replaced by its count and each nested object by "<object>", so
 * the output never goes into children.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    /// <summary>
    /// Identifies one property on a buyer tour. PropertyId is a non-nullable int and reads 0 when
    /// unset, while ZipPlaceId is nullable so its absence can be told apart from a value.
    /// </summary>
    public class BuyerTourPropertyModel
    {
        public int PropertyId { get; set; }

        public string OrgId { get; set; }

        public string ListingId { get; set; }

        public int? ZipPlaceId { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Nulls concatenate as empty text. A model with PropertyId 12, OrgId "A" and everything
        /// else null prints "BuyerTourPropertyModel { PropertyId: 12, OrgId: A, ListingId: ,
        /// ZipPlaceId: , Note:  }".
        /// </summary>
        public override string ToString()
        {
            return "BuyerTourPropertyModel { PropertyId: " + PropertyId + ", OrgId: " + OrgId + ", ListingId: " + ListingId + ", ZipPlaceId: " + ZipPlaceId + ", Note: " + Note + " }"; 
        }

    }

    /// <summary>
    /// Top of the chart hierarchy: one named area holding series, each of which holds its own
    /// points.
    /// </summary>
    public class ChartAreaViewModel
    {
        public string AreaName { get; set; }

        public List<ChartSeriesViewModel> Series { get; set; }

        /// <summary>
        /// Prints the series count rather than the series. With three series and AreaName "Sales"
        /// the result is "ChartAreaViewModel { AreaName: Sales, Series: &lt;list with count 3&gt;
        /// }", and a null list prints "Series: null".
        /// </summary>
        public override string ToString()
        {
            return "ChartAreaViewModel { AreaName: " + AreaName + ", Series: " + (Series != null ? "<list with count " + Series.Count + ">" : "null") + " }"; 
        }

    }

    /// <summary>
    /// One chart point with numeric X and Y positions and optional text labels for each axis.
    /// IsEmpty is a separate flag because the double values default to 0 and cannot by themselves
    /// show that a point has no data.
    /// </summary>
    public class ChartPointViewModel
    {
        public double X_Value { get; set; }

        public double Y_Value { get; set; }

        public string X_Label { get; set; }

        public string Y_Label { get; set; }

        public bool IsEmpty { get; set; }

        /// <summary>
        /// Doubles and bools format through the current culture, so 1.5 can print as "1,5" where a
        /// comma is the decimal separator.
        /// </summary>
        public override string ToString()
        {
            return "ChartPointViewModel { X_Value: " + X_Value + ", Y_Value: " + Y_Value + ", X_Label: " + X_Label + ", Y_Label: " + Y_Label + ", IsEmpty: " + IsEmpty + " }"; 
        }

    }

    /// <summary>
    /// A named series of points. ChartSeriesType is a non-nullable enum, so an unset series carries
    /// that enum's zero value.
    /// </summary>
    public class ChartSeriesViewModel
    {
        public string SeriesName { get; set; }

        public ChartSeriesType ChartSeriesType { get; set; }

        public List<ChartPointViewModel> DataPoints { get; set; }

        public bool Highlight { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Highlight and Enabled print as "True" or "False". DataPoints collapses to its count, so
        /// the points themselves never appear here.
        /// </summary>
        public override string ToString()
        {
            return "ChartSeriesViewModel { SeriesName: " + SeriesName + ", ChartSeriesType: " + ChartSeriesType + ", DataPoints: " + (DataPoints != null ? "<list with count " + DataPoints.Count + ">" : "null") + ", Highlight: " + Highlight + ", Enabled: " + Enabled + " }"; 
        }

    }

    /// <summary>
    /// Adds a criteria object on top of the inherited PropertySearchViewModel.
    /// </summary>
    public class CompPropertySearchViewModel : PropertySearchViewModel
    {
        public PropertySearchCriteriaModel Criteria { get; set; }

        /// <summary>
        /// Prints only Criteria, and only as "&lt;object&gt;" or "null". Nothing inherited from the
        /// base class and none of the criteria's own values appear in the text.
        /// </summary>
        public override string ToString()
        {
            return "CompPropertySearchViewModel { Criteria: " + (Criteria != null ? "<object>" : "null") + " }"; 
        }

    }

    /// <summary>
    /// Carries a single boolean setting; an instance that was never set reads false.
    /// </summary>
    public class ConfigViewModel
    {
        public bool AuthRevealPasswordByDefaultOnSignUp { get; set; }

        public override string ToString()
        {
            return "ConfigViewModel { AuthRevealPasswordByDefaultOnSignUp: " + AuthRevealPasswordByDefaultOnSignUp + " }"; 
        }

    }

    /// <summary>
    /// Names the note to delete by its id alone; an unset NoteId is 0.
    /// </summary>
    public class DeletePropertyNoteViewModel
    {
        public int NoteId { get; set; }

        public override string ToString()
        {
            return "DeletePropertyNoteViewModel { NoteId: " + NoteId + " }"; 
        }

    }

    /// <summary>
    /// Device description for input. Both dates are non-nullable and read DateTime.MinValue when
    /// never set. MobileDevicePlatform is nullable and MobileDeviceFormat is not, so only the
    /// platform can be absent.
    /// </summary>
    public class DeviceInputModel
    {
        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public bool IsLinked { get; set; }

        public string OSVersion { get; set; }

        public string ModelName { get; set; }

        public MobileDeviceFormat MobileDeviceFormat { get; set; }

        /// <summary>
        /// A float, so density values are held at single precision.
        /// </summary>
        public float DisplayDensity { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public DateTime ExpirationDateTime { get; set; }

        public MobileDevicePlatform? MobileDevicePlatform { get; set; }

        /// <summary>
        /// Dates and the float format with the current culture. A null MobileDevicePlatform prints
        /// as nothing after its label.
        /// </summary>
        public override string ToString()
        {
            return "DeviceInputModel { DeviceId: " + DeviceId + ", DeviceName: " + DeviceName + ", IsLinked: " + IsLinked + ", OSVersion: " + OSVersion + ", ModelName: " + ModelName + ", MobileDeviceFormat: " + MobileDeviceFormat + ", DisplayDensity: " + DisplayDensity + ", CreatedDateTime: " + CreatedDateTime + ", ExpirationDateTime: " + ExpirationDateTime + ", MobileDevicePlatform: " + MobileDevicePlatform + " }"; 
        }

    }

    /// <summary>
    /// Wraps a list of DeviceViewModel; the list itself may be null, which ToString prints as
    /// "null".
    /// </summary>
    public class DevicesViewModel
    {
        public List<DeviceViewModel> Devices { get; set; }

        public override string ToString()
        {
            return "DevicesViewModel { Devices: " + (Devices != null ? "<list with count " + Devices.Count + ">" : "null") + " }"; 
        }

    }

    /// <summary>
    /// Device record for display. Unlike DeviceInputModel, its ExpirationDateTime is nullable, so a
    /// device with no expiry can hold null rather than a minimum date.
    /// </summary>
    public class DeviceViewModel
    {
        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public bool IsLinked { get; set; }

        public DateTime? ExpirationDateTime { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public override string ToString()
        {
            // A null ExpirationDateTime leaves its label empty; CreatedDateTime always prints a
            // date, DateTime.MinValue if unset.
            return "DeviceViewModel { DeviceId: " + DeviceId + ", DeviceName: " + DeviceName + ", IsLinked: " + IsLinked + ", ExpirationDateTime: " + ExpirationDateTime + ", CreatedDateTime: " + CreatedDateTime + " }"; 
        }

    }

    /// <summary>
    /// Record of a distressed-property filing. Recording, auction and contract dates are nullable,
    /// while AuctionTime is plain text kept apart from AuctionDate.
    /// </summary>
    public class DistressedRecordViewModel
    {
        public DateTime? RecordingDate { get; set; }

        public string AuctionCityName { get; set; }

        public DateTime? AuctionDate { get; set; }

        public string AuctionTime { get; set; }

        public string AuctionLocation { get; set; }

        public string ContactName { get; set; }

        public DateTime? ContractDate { get; set; }

        public string DocumentNumber { get; set; }

        public string DocumentType { get; set; }

        public string LoanNumber { get; set; }

        public string TelephoneNumber { get; set; }

        public string TrusteeName { get; set; }

        public string TrusteeSalesNumber { get; set; }

        public string TrusteeTelephoneNumber { get; set; }

        public string TrustorBorrower1 { get; set; }

        public string TrustorBorrower2 { get; set; }

        /// <summary>
        /// A non-nullable int, so an absent balance and a zero balance both read 0.
        /// </summary>
        public int UnPaidBalance { get; set; }

        /// <summary>
        /// Prints every field in full, names and phone numbers included. Null dates and strings
        /// leave their labels empty, and UnPaidBalance prints 0 when unset.
        /// </summary>
        public override string ToString()
        {
            return "DistressedRecordViewModel { RecordingDate: " + RecordingDate + ", AuctionCityName: " + AuctionCityName + ", AuctionDate: " + AuctionDate + ", AuctionTime: " + AuctionTime + ", AuctionLocation: " + AuctionLocation + ", ContactName: " + ContactName + ", ContractDate: " + ContractDate + ", DocumentNumber: " + DocumentNumber + ", DocumentType: " + DocumentType + ", LoanNumber: " + LoanNumber + ", TelephoneNumber: " + TelephoneNumber + ", TrusteeName: " + TrusteeName + ", TrusteeSalesNumber: " + TrusteeSalesNumber + ", TrusteeTelephoneNumber: " + TrusteeTelephoneNumber + ", TrustorBorrower1: " + TrustorBorrower1 + ", TrustorBorrower2: " + TrustorBorrower2 + ", UnPaidBalance: " + UnPaidBalance + " }"; 
        }

    }

    /// <summary>
    /// A name and description pair, used as list items by
    /// HomeownersAssociationInfoViewModel.Features.
    /// </summary>
    public class FeatureViewModel
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            return "FeatureViewModel { Name: " + Name + ", Description: " + Description + " }"; 
        }

    }

    /// <summary>
    /// Decimal coordinates keep the exact decimal digits they are given, with none of the binary
    /// rounding a double would apply. No range check limits latitude or longitude.
    /// </summary>
    public class GeoPointModel
    {
        public decimal Latitude { get; set; }

        public decimal Longitude { get; set; }

        public override string ToString()
        {
            return "GeoPointModel { Latitude: " + Latitude + ", Longitude: " + Longitude + " }"; 
        }

    }

    /// <summary>
    /// The polygon is just its point list. Nothing here closes the ring or requires a minimum
    /// count, so a null or empty list is stored as given.
    /// </summary>
    public class GeoPolygonModel
    {
        public List<GeoPointModel> Points { get; set; }

        public override string ToString()
        {
            return "GeoPolygonModel { Points: " + (Points != null ? "<list with count " + Points.Count + ">" : "null") + " }"; 
        }

    }

    /// <summary>
    /// A bounding box given by its four edges plus an optional centroid object. The class neither
    /// computes the centroid nor relates it to the edges.
    /// </summary>
    public class GeoRectangleModel
    {
        public decimal WestLongitude { get; set; }

        public decimal NorthLatitude { get; set; }

        public decimal EastLongitude { get; set; }

        public decimal SouthLatitude { get; set; }

        public GeoPointModel Centroid { get; set; }

        /// <summary>
        /// Edges print as numbers, but Centroid prints only as "&lt;object&gt;" or "null", so its
        /// coordinates must be read from the GeoPointModel itself.
        /// </summary>
        public override string ToString()
        {
            return "GeoRectangleModel { WestLongitude: " + WestLongitude + ", NorthLatitude: " + NorthLatitude + ", EastLongitude: " + EastLongitude + ", SouthLatitude: " + SouthLatitude + ", Centroid: " + (Centroid != null ? "<object>" : "null") + " }"; 
        }

    }

    /// <summary>
    /// Wraps a list of PropertyFactOverrideValueInputModel items; a null list prints as "null".
    /// </summary>
    public class HomeFactsInputModel
    {
        public List<PropertyFactOverrideValueInputModel> HomeFacts { get; set; }

        public override string ToString()
        {
            return "HomeFactsInputModel { HomeFacts: " + (HomeFacts != null ? "<list with count " + HomeFacts.Count + ">" : "null") + " }"; 
        }

    }

    /// <summary>
    /// One home fact with three candidate values side by side as strings: public, listing and
    /// override. The class does not choose between them.
    /// </summary>
    public class HomeFactViewModel
    {
        public int FactTypeId { get; set; }

        public string Description { get; set; }

        public string PublicValue { get; set; }

        public string ListingValue { get; set; }

        public string OverrideValue { get; set; }

        public override string ToString()
        {
            return "HomeFactViewModel { FactTypeId: " + FactTypeId + ", Description: " + Description + ", PublicValue: " + PublicValue + ", ListingValue: " + ListingValue + ", OverrideValue: " + OverrideValue + " }"; 
        }

    }

    /// <summary>
    /// Owner details held as plain strings; OwnerOccupiedFlag is text, not a bool.
    /// </summary>
    public class HomeownerFactViewModel
    {
        public string OwnerName { get; set; }

        public string AssesseeOwnerName { get; set; }

        public string ListingOwnerName { get; set; }

        public string OwnerMailingAddress { get; set; }

        public string MailCareOfName { get; set; }

        public string Vesting { get; set; }

        public string OwnerPhoneNumber { get; set; }

        public string OwnerOccupiedFlag { get; set; }

        public override string ToString()
        {
            return "HomeownerFactViewModel { OwnerName: " + OwnerName + ", AssesseeOwnerName: " + AssesseeOwnerName + ", ListingOwnerName: " + ListingOwnerName + ", OwnerMailingAddress: " + OwnerMailingAddress + ", MailCareOfName: " + MailCareOfName + ", Vesting: " + Vesting + ", OwnerPhoneNumber: " + OwnerPhoneNumber + ", OwnerOccupiedFlag: " + OwnerOccupiedFlag + " }"; 
        }

    }

    /// <summary>
    /// Homeowners association details. The YN fields are strings, and the dues fields are nullable
    /// ints so a missing amount stays null instead of reading 0.
    /// </summary>
    public class HomeownersAssociationInfoViewModel
    {
        public List<FeatureViewModel> Features { get; set; }

        public string HomeownersAssociationYN { get; set; }

        public string HomeownersAssociationLitigationYN { get; set; }

        public string HomeownersAssociationPhone { get; set; }

        public int? HomeownersAssociationDues { get; set; }

        public int? HomeownersAssociationDues2 { get; set; }

        public int? HomeownersAssociationDuesPeriod { get; set; }

        public override string ToString()
        {
            return "HomeownersAssociationInfoViewModel { Features: " + (Features != null ? "<list with count " + Features.Count + ">" : "null") + ", HomeownersAssociationYN: " + HomeownersAssociationYN + ", HomeownersAssociationLitigationYN: " + HomeownersAssociationLitigationYN + ", HomeownersAssociationPhone: " + HomeownersAssociationPhone + ", HomeownersAssociationDues: " + HomeownersAssociationDues + ", HomeownersAssociationDues2: " + HomeownersAssociationDues2 + ", HomeownersAssociationDuesPeriod: " + HomeownersAssociationDuesPeriod + " }"; 
        }

    }

    /// <summary>
    /// Wraps a list of IndicatorViewModel; ToString shows only its count.
    /// </summary>
    public class IndicatorsViewModel
    {
        public List<IndicatorViewModel> Indicators { get; set; }

        public override string ToString()
        {
            return "IndicatorsViewModel { Indicators: " + (Indicators != null ? "<list with count " + Indicators.Count + ">" : "null") + " }"; 
        }

    }

    /// <summary>
    /// The raw Value is a nullable decimal and FormattedValue is a separate string. The class does
    /// not derive one from the other.
    /// </summary>
    public class IndicatorViewModel
    {
        public int IndicatorId { get; set; }

        public string Description { get; set; }

        public decimal? Value { get; set; }

        public string FormattedValue { get; set; }

        public override string ToString()
        {
            return "IndicatorViewModel { IndicatorId: " + IndicatorId + ", Description: " + Description + ", Value: " + Value + ", FormattedValue: " + FormattedValue + " }"; 
        }

    }

    /// <summary>
    /// A mutable class holding an int key and a string value. Unlike the KeyValuePair&lt;int,
    /// string&gt; struct, an instance can be null and its members can be reassigned.
    /// </summary>
    public class KeyValuePairOfInt32AndString
    {
        public int Key { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            return "KeyValuePairOfInt32AndString { Key: " + Key + ", Value: " + Value + " }"; 
        }

    }

    /// <summary>
    /// Lease terms. IsForLease is a plain bool, but the IsLease* flags are nullable, so each of
    /// them can mean yes, no or unknown.
    /// </summary>
    public class LeaseViewModel
    {
        public bool IsForLease { get; set; }

        public string LeaseOption { get; set; }

        public int? ForLeasePricePeriodInMonths { get; set; }

        public int? LeaseTermInMonths { get; set; }

        /// <summary>
        /// The Display prices are whole-number ints and the Precise ones are decimals. The two sets
        /// are stored independently, and nothing here keeps them in step.
        /// </summary>
        public int? ForLeasePriceDisplay { get; set; }

        public int? ForLeasePriceRangeLowDisplay { get; set; }

        public int? ForLeasePriceRangeHighDisplay { get; set; }

        public decimal? ForLeasePriceDisplayPrecise { get; set; }

        public decimal? ForLeasePriceRangeLowDisplayPrecise { get; set; }

        public decimal? ForLeasePriceRangeHighDisplayPrecise { get; set; }

        /// <summary>
        /// A non-nullable enum, so an unset value is the enum's zero member.
        /// </summary>
        public LeasePricePerUnitType ForLeasePricePerUnitType { get; set; }

        public int? LeasedPriceDisplay { get; set; }

        public string LeasePetFeatures { get; set; }

        public bool? IsLeaseAssociationDuesIncluded { get; set; }

        public bool? IsLeaseCableIncluded { get; set; }

        public bool? IsLeaseElectricIncluded { get; set; }

        public bool? IsLeaseFurnished { get; set; }

        public bool? IsLeaseGardenerIncluded { get; set; }

        public bool? IsLeaseGasIncluded { get; set; }

        public bool? IsLeaseMaidIncluded { get; set; }

        public bool? IsLeaseMonthToMonth { get; set; }

        public bool? IsLeasePetFriendly { get; set; }

        public bool? IsLeasePoolIncluded { get; set; }

        public bool? IsLeaseTrashIncluded { get; set; }

        public bool? IsLeaseWaterIncluded { get; set; }

        public string LeaseOwnerPaidFeatures { get; set; }

        public string LeaseTenantPaidFeatures { get; set; }

        public string LeaseOccupantFeatures { get; set; }

        public string LeasePurchaseOption { get; set; }

        public int? LeaseAnnualPricePerSqFt { get; set; }

        public int? LeaseFinancePricePerSqFt { get; set; }

        public int? LeasePetDepositAmount { get; set; }

        public string LeasePetSizeRestrictions { get; set; }

        public DateTime? LeaseDateAvailable { get; set; }

        public int? LeaseDepositAmount { get; set; }

        public string LeaseTermFeatures { get; set; }

        public string LeaseType { get; set; }

        /// <summary>
        /// A null nullable field prints empty after its label, so "IsLeaseFurnished: " means
        /// unknown, which is distinct from "IsLeaseFurnished: False".
        /// </summary>
        public override string ToString()
        {
            return "LeaseViewModel { IsForLease: " + IsForLease + ", LeaseOption: " + LeaseOption + ", ForLeasePricePeriodInMonths: " + ForLeasePricePeriodInMonths + ", LeaseTermInMonths: " + LeaseTermInMonths + ", ForLeasePriceDisplay: " + ForLeasePriceDisplay + ", ForLeasePriceRangeLowDisplay: " + ForLeasePriceRangeLowDisplay + ", ForLeasePriceRangeHighDisplay: " + ForLeasePriceRangeHighDisplay + ", ForLeasePriceDisplayPrecise: " + ForLeasePriceDisplayPrecise + ", ForLeasePriceRangeLowDisplayPrecise: " + ForLeasePriceRangeLowDisplayPrecise + ", ForLeasePriceRangeHighDisplayPrecise: " + ForLeasePriceRangeHighDisplayPrecise + ", ForLeasePricePerUnitType: " + ForLeasePricePerUnitType + ", LeasedPriceDisplay: " + LeasedPriceDisplay + ", LeasePetFeatures: " + LeasePetFeatures + ", IsLeaseAssociationDuesIncluded: " + IsLeaseAssociationDuesIncluded + ", IsLeaseCableIncluded: " + IsLeaseCableIncluded + ", IsLeaseElectricIncluded: " + IsLeaseElectricIncluded + ", IsLeaseFurnished: " + IsLeaseFurnished + ", IsLeaseGardenerIncluded: " + IsLeaseGardenerIncluded + ", IsLeaseGasIncluded: " + IsLeaseGasIncluded + ", IsLeaseMaidIncluded: " + IsLeaseMaidIncluded + ", IsLeaseMonthToMonth: " + IsLeaseMonthToMonth + ", IsLeasePetFriendly: " + IsLeasePetFriendly + ", IsLeasePoolIncluded: " + IsLeasePoolIncluded + ", IsLeaseTrashIncluded: " + IsLeaseTrashIncluded + ", IsLeaseWaterIncluded: " + IsLeaseWaterIncluded + ", LeaseOwnerPaidFeatures: " + LeaseOwnerPaidFeatures + ", LeaseTenantPaidFeatures: " + LeaseTenantPaidFeatures + ", LeaseOccupantFeatures: " + LeaseOccupantFeatures + ", LeasePurchaseOption: " + LeasePurchaseOption + ", LeaseAnnualPricePerSqFt: " + LeaseAnnualPricePerSqFt + ", LeaseFinancePricePerSqFt: " + LeaseFinancePricePerSqFt + ", LeasePetDepositAmount: " + LeasePetDepositAmount + ", LeasePetSizeRestrictions: " + LeasePetSizeRestrictions + ", LeaseDateAvailable: " + LeaseDateAvailable + ", LeaseDepositAmount: " + LeaseDepositAmount + ", LeaseTermFeatures: " + LeaseTermFeatures + ", LeaseType: " + LeaseType + " }"; 
        }

    }

    /// <summary>
    /// Parcel and legal description fields, all strings, including a plat map URL.
    /// </summary>
    public class LegalDescriptionViewModel
    {
        public string Apn { get; set; }

        public string Zoning { get; set; }

        public string LegalTownship { get; set; }

        public string CensusTract { get; set; }

        public string CarrierRoute { get; set; }

        public string LegalAbbrDescription { get; set; }

        public string PlatMapUrl { get; set; }

        public override string ToString()
        {
            return "LegalDescriptionViewModel { Apn: " + Apn + ", Zoning: " + Zoning + ", LegalTownship: " + LegalTownship + ", CensusTract: " + CensusTract + ", CarrierRoute: " + CarrierRoute + ", LegalAbbrDescription: " + LegalAbbrDescription + ", PlatMapUrl: " + PlatMapUrl + " }"; 
        }

    }

    /// <summary>
    /// A list of device id strings; duplicates and a null list are stored as given.
    /// </summary>
    public class LinkedDevicesInputModel
    {
        public List<string> DeviceIds { get; set; }

        public override string ToString()
        {
            return "LinkedDevicesInputModel { DeviceIds: " + (DeviceIds != null ? "<list with count " + DeviceIds.Count + ">" : "null") + " }"; 
        }

    }

    /// <summary>
    /// An agent name with six separate phone strings; no field falls back to another when empty.
    /// </summary>
    public class ListingAgentViewModel
    {
        public string AgentName { get; set; }

        public string PhoneNumber { get; set; }

        public string Phone { get; set; }

        public string AgentPhone { get; set; }

        public string AgentMobilePhone { get; set; }

        public string AgentOfficePhone { get; set; }

        public string OfficePhone { get; set; }

        public override string ToString()
        {
            return "ListingAgentViewModel { AgentName: " + AgentName + ", PhoneNumber: " + PhoneNumber + ", Phone: " + Phone + ", AgentPhone: " + AgentPhone + ", AgentMobilePhone: " + AgentMobilePhone + ", AgentOfficePhone: " + AgentOfficePhone + ", OfficePhone: " + OfficePhone + " }"; 
        }

    }

    /// <summary>
    /// Listing and agency contact details plus showing, escrow and auction data. Most fields are
    /// strings, and the dates and compensation are nullable.
    /// </summary>
    public class ListingDetailsViewModel
    {
        public string ListingAgentName { get; set; }

        public string ListingAgentEmail { get; set; }

        public string ListingAgentRemarks { get; set; }

        public string ListingAgencyName { get; set; }

        public string ListingAgencyAddress { get; set; }

        public string ListingAgencyUrl { get; set; }

        public string ListingAgentPhoneNumber { get; set; }

        public string ListingAgentPhone { get; set; }

        public string ListingAgentAgentPhone { get; set; }

        public string ListingAgentMobilePhone { get; set; }

        public string ListingAgentAgentOfficePhone { get; set; }

        public string ListingAgentOfficePhone { get; set; }

        public string ListingAgentFax { get; set; }

        public string ListingId { get; set; }

        public string OrgName { get; set; }

        public string ShowingInstructions { get; set; }

        public string ShowingContactPhone { get; set; }

        public string Occupant { get; set; }

        public string ListPriceExclusionRemarks { get; set; }

        public string ListingAgreement { get; set; }

        public DateTime? EscrowDate { get; set; }

        public DateTime? ProjectedEscrowDate { get; set; }

        public string Exclusions { get; set; }

        public string KeyboxLocation { get; set; }

        public string KeyboxFeatures { get; set; }

        public decimal? SellingOfficeCompensation { get; set; }

        public string AuctionType { get; set; }

        public DateTime? AuctionDate { get; set; }

        public string ListingSource { get; set; }

        public string PotentialUse { get; set; }

        public string PresentUse { get; set; }

        public override string ToString()
        {
            // Prints all 31 fields in declaration order; null strings and dates leave their labels
            // empty.
            return "ListingDetailsViewModel { ListingAgentName: " + ListingAgentName + ", ListingAgentEmail: " + ListingAgentEmail + ", ListingAgentRemarks: " + ListingAgentRemarks + ", ListingAgencyName: " + ListingAgencyName + ", ListingAgencyAddress: " + ListingAgencyAddress + ", ListingAgencyUrl: " + ListingAgencyUrl + ", ListingAgentPhoneNumber: " + ListingAgentPhoneNumber + ", ListingAgentPhone: " + ListingAgentPhone + ", ListingAgentAgentPhone: " + ListingAgentAgentPhone + ", ListingAgentMobilePhone: " + ListingAgentMobilePhone + ", ListingAgentAgentOfficePhone: " + ListingAgentAgentOfficePhone + ", ListingAgentOfficePhone: " + ListingAgentOfficePhone + ", ListingAgentFax: " + ListingAgentFax + ", ListingId: " + ListingId + ", OrgName: " + OrgName + ", ShowingInstructions: " + ShowingInstructions + ", ShowingContactPhone: " + ShowingContactPhone + ", Occupant: " + Occupant + ", ListPriceExclusionRemarks: " + ListPriceExclusionRemarks + ", ListingAgreement: " + ListingAgreement + ", EscrowDate: " + EscrowDate + ", ProjectedEscrowDate: " + ProjectedEscrowDate + ", Exclusions: " + Exclusions + ", KeyboxLocation: " + KeyboxLocation + ", KeyboxFeatures: " + KeyboxFeatures + ", SellingOfficeCompensation: " + SellingOfficeCompensation + ", AuctionType: " + AuctionType + ", AuctionDate: " + AuctionDate + ", ListingSource: " + ListingSource + ", PotentialUse: " + PotentialUse + ", PresentUse: " + PresentUse + " }"; 
        }

    }

    /// <summary>
    /// One price change entry. ChangeDate is required, while the price and percent change are
    /// nullable.
    /// </summary>
    public class ListingPriceChangesViewModel
    {
        public DateTime ChangeDate { get; set; }

        public int? ListPrice { get; set; }

        public decimal? ListPricePercentChange { get; set; }

        public string ChangeDescription { get; set; }

        public override string ToString()
        {
            // ListPricePercentChange prints as its raw decimal, with no percent sign or rounding
            // added.
            return "ListingPriceChangesViewModel { ChangeDate: " + ChangeDate + ", ListPrice: " + ListPrice + ", ListPricePercentChange: " + ListPricePercentChange + ", ChangeDescription: " + ChangeDescription + " }"; 
        }

    }

    /// <summary>
    /// A date window for a listing status, given either as day counts or as dates. Both pairs are
    /// optional, and the class checks neither their order nor which pair is filled.
    /// </summary>
    public class ListingStatusDateRange
    {
        public ListingStatus ListingStatus { get; set; }

        public int? DaysFrom { get; set; }

        public int? DaysTo { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public override string ToString()
        {
            return "ListingStatusDateRange { ListingStatus: " + ListingStatus + ", DaysFrom: " + DaysFrom + ", DaysTo: " + DaysTo + ", DateFrom: " + DateFrom + ", DateTo: " + DateTo + " }"; 
        }

    }

    /// <summary>
    /// Location descriptors. The three walkability scores are nullable decimals, so an unscored
    /// property prints an empty value.
    /// </summary>
    public class LocationDetailsViewModel
    {
        public string BuildingName { get; set; }

        public string BuilderName { get; set; }

        public string Model { get; set; }

        public string DirectionsToProperty { get; set; }

        public string MarketingArea { get; set; }

        public string Neighborhood { get; set; }

        public string Subdivision { get; set; }

        public string Zoning { get; set; }

        public string LocationFeatures { get; set; }

        public string CommunityFeatures { get; set; }

        public string Area { get; set; }

        public decimal? WalkabilityOverallScore { get; set; }

        public decimal? WalkabilityAmenityScore { get; set; }

        public decimal? WalkabilityLeisureScore { get; set; }

        public string FloodZoneCode { get; set; }

        public string FloodZoneDescription { get; set; }

        public override string ToString()
        {
            return "LocationDetailsViewModel { BuildingName: " + BuildingName + ", BuilderName: " + BuilderName + ", Model: " + Model + ", DirectionsToProperty: " + DirectionsToProperty + ", MarketingArea: " + MarketingArea + ", Neighborhood: " + Neighborhood + ", Subdivision: " + Subdivision + ", Zoning: " + Zoning + ", LocationFeatures: " + LocationFeatures + ", CommunityFeatures: " + CommunityFeatures + ", Area: " + Area + ", WalkabilityOverallScore: " + WalkabilityOverallScore + ", WalkabilityAmenityScore: " + WalkabilityAmenityScore + ", WalkabilityLeisureScore: " + WalkabilityLeisureScore + ", FloodZoneCode: " + FloodZoneCode + ", FloodZoneDescription: " + FloodZoneDescription + " }"; 
        }

    }

    /// <summary>
    /// Describes a location by LocationType, which is always present, plus optional identifiers:
    /// place, search area, property, org and listing ids and an APN or tax id. The class does not
    /// require any of them.
    /// </summary>
    public class LocationModel
    {
        public LocationType LocationType { get; set; }

        public AddressType? AddressType { get; set; }

        public int? PlaceId { get; set; }

        /// <summary>
        /// A long, unlike the int ids beside it.
        /// </summary>
        public long? SearchAreaId { get; set; }

        public int? PropertyId { get; set; }

        public string OrgId { get; set; }

        public string ListingId { get; set; }

        public string ApnOrTaxId { get; set; }

        public PropertyMode? PropertyMode { get; set; }

        public string Description { get; set; }

        public GeoPointModel Centroid { get; set; }

        /// <summary>
        /// Centroid shows only as "&lt;object&gt;" or "null"; nullable enums and ids print as empty
        /// text when null.
        /// </summary>
        public override string ToString()
        {
            return "LocationModel { LocationType: " + LocationType + ", AddressType: " + AddressType + ", PlaceId: " + PlaceId + ", SearchAreaId: " + SearchAreaId + ", PropertyId: " + PropertyId + ", OrgId: " + OrgId + ", ListingId: " + ListingId + ", ApnOrTaxId: " + ApnOrTaxId + ", PropertyMode: " + PropertyMode + ", Description: " + Description + ", Centroid: " + (Centroid != null ? "<object>" : "null") + " }"; 
        }

    }

}
