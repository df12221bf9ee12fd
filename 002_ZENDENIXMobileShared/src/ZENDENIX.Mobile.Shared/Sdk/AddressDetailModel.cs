/*
 * Holds one address, place or area result as a flat set of settable properties, with no validation
 * and no logic tying related members together. Several values appear in two forms side by side:
 * AddressDetailAddressType and AddressType, AddressDetailCentroid and Centroid, PropertyIds and
 * PropertyId, ApnsOrTaxIds and ApnOrTaxId, ListingIds and ListingId, Polygons and ShownPolygons.
 * Nothing here keeps each pair in step, so the code that fills the model decides which one is set.
 * The text forms such as AsString and AsShortString are stored strings, not built from the address
 * parts. ToString gives a one-line log form that summarizes nested objects and lists.
 */
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Shared.Sdk
{
  public class AddressDetailModel
  {
    public AddressType AddressDetailAddressType { get; set; }
    public StandardizationProvider StandardizationProvider { get; set; }
    public string StandardizedQuery { get; set; }
    public string Street { get; set; }
    /// <summary>
    /// The low and high house numbers, and the unit numbers below them, are independent nullable
    /// values; nothing here checks that low is not above high or that both ends are set together.
    /// </summary>
    public int? LowHouseNumber { get; set; }
    public int? HighHouseNumber { get; set; }
    public int? LowUnitNumber { get; set; }
    public int? HighUnitNumber { get; set; }
    public string OrgId { get; set; }
    public GeoPointModel AddressDetailCentroid { get; set; }
    /// <summary>
    /// Nullable, so an unset radius differs from zero; nothing ties it to a centroid being present.
    /// </summary>
    public decimal? RadiusInMiles { get; set; }
    public List<GeoPolygonModel> Polygons { get; set; }
    public List<int> PropertyIds { get; set; }
    public List<string> ApnsOrTaxIds { get; set; }
    public List<string> ListingIds { get; set; }
    public int? DriveTimeMinutes { get; set; }
    /// <summary>
    /// The four drive time members are separate nullables; the model does not require them to be
    /// set as a group.
    /// </summary>
    public DayOfWeek? DriveTimeDayOfWeek { get; set; }
    public int? DriveTimeHourOfDay { get; set; }
    public int? DriveTimeTravelModeId { get; set; }
    public string OrgName { get; set; }
    public bool ArePolygonsShown { get; set; }
    public int? Score { get; set; }
    public string DisplayName { get; set; }
    public GeoRectangleModel BoundingRectangle { get; set; }
    public List<GeoPolygonModel> ShownPolygons { get; set; }
    public bool IsComplexPlace { get; set; }
    public string ApnOrTaxId { get; set; }
    public string ListingId { get; set; }
    /// <summary>
    /// Like the other As strings below, this is a stored value, so changing City or Street does not
    /// update it.
    /// </summary>
    public string AsUnambiguousAddressOnlyString { get; set; }
    public AddressType AddressType { get; set; }
    public string PlaceName { get; set; }
    public string PlaceFormattedName { get; set; }
    public string StreetAddress { get; set; }
    public string StreetAddressLine2 { get; set; }
    public string City { get; set; }
    public string County { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string Fips { get; set; }
    public GeoPointModel Centroid { get; set; }
    public int? PlaceId { get; set; }
    public int? PropertyId { get; set; }
    public int? SchoolId { get; set; }
    public string SchoolName { get; set; }
    public string UserDisplayName { get; set; }
    public bool IsCityCountyEquivalent { get; set; }
    public bool IsGeoCoded { get; set; }
    public bool IsPlace { get; set; }
    public bool IsSchool { get; set; }
    public bool IsIdentified { get; set; }
    public string AsString { get; set; }
    public string AsStringWithAddressType { get; set; }
    public string AsUnambiguousString { get; set; }
    public string AsShortString { get; set; }
    public string AsShortStringWithCounty { get; set; }
    /// <summary>
    /// A stored flag, not derived from the other members; filling in address parts leaves it as it
    /// was.
    /// </summary>
    public bool IsEmpty { get; set; }
    /// <summary>
    /// An untyped slot for any object; ToString reports only whether it is set.
    /// </summary>
    public object Tag { get; set; }

    /// <summary>
    /// Uses string interpolation, so null strings and null nullable numbers print as nothing after
    /// their label, bools print as True or False, and enums print through their own ToString.
    /// Nested models and Tag print as &lt;object&gt; or null, and lists print only their Count, so
    /// PropertyIds holding 3 ids gives "PropertyIds: &lt;list with count 3&gt;".
    /// </summary>
    public override string ToString()
    {
      // The doubled braces are escapes that print as the literal { and } around the member list.
      return $"AddressDetailModel {{ AddressDetailAddressType: {AddressDetailAddressType}, StandardizationProvider: {StandardizationProvider}, StandardizedQuery: {StandardizedQuery}, Street: {Street}, "
        + $"LowHouseNumber: {LowHouseNumber}, HighHouseNumber: {HighHouseNumber}, LowUnitNumber: {LowUnitNumber}, HighUnitNumber: {HighUnitNumber}, OrgId: {OrgId}, "
        + $"AddressDetailCentroid: {(AddressDetailCentroid != null ? "<object>" : "null")}, RadiusInMiles: {RadiusInMiles}, "
        + $"Polygons: {(Polygons != null ? $"<list with count {Polygons.Count}>" : "null")}, "
        + $"PropertyIds: {(PropertyIds != null ? $"<list with count {PropertyIds.Count}>" : "null")}, "
        + $"ApnsOrTaxIds: {(ApnsOrTaxIds != null ? $"<list with count {ApnsOrTaxIds.Count}>" : "null")}, "
        + $"ListingIds: {(ListingIds != null ? $"<list with count {ListingIds.Count}>" : "null")}, "
        + $"DriveTimeMinutes: {DriveTimeMinutes}, DriveTimeDayOfWeek: {DriveTimeDayOfWeek}, DriveTimeHourOfDay: {DriveTimeHourOfDay}, DriveTimeTravelModeId: {DriveTimeTravelModeId}, "
        + $"OrgName: {OrgName}, ArePolygonsShown: {ArePolygonsShown}, Score: {Score}, DisplayName: {DisplayName}, "
        + $"BoundingRectangle: {(BoundingRectangle != null ? "<object>" : "null")}, "
        + $"ShownPolygons: {(ShownPolygons != null ? $"<list with count {ShownPolygons.Count}>" : "null")}, "
        + $"IsComplexPlace: {IsComplexPlace}, ApnOrTaxId: {ApnOrTaxId}, ListingId: {ListingId}, AsUnambiguousAddressOnlyString: {AsUnambiguousAddressOnlyString}, "
        + $"AddressType: {AddressType}, PlaceName: {PlaceName}, PlaceFormattedName: {PlaceFormattedName}, StreetAddress: {StreetAddress}, StreetAddressLine2: {StreetAddressLine2}, "
        + $"City: {City}, County: {County}, State: {State}, Zip: {Zip}, Fips: {Fips}, "
        + $"Centroid: {(Centroid != null ? "<object>" : "null")}, PlaceId: {PlaceId}, PropertyId: {PropertyId}, SchoolId: {SchoolId}, SchoolName: {SchoolName}, "
        + $"UserDisplayName: {UserDisplayName}, IsCityCountyEquivalent: {IsCityCountyEquivalent}, IsGeoCoded: {IsGeoCoded}, IsPlace: {IsPlace}, IsSchool: {IsSchool}, IsIdentified: {IsIdentified}, "
        + $"AsString: {AsString}, AsStringWithAddressType: {AsStringWithAddressType}, AsUnambiguousString: {AsUnambiguousString}, AsShortString: {AsShortString}, AsShortStringWithCounty: {AsShortStringWithCounty}, "
        + $"IsEmpty: {IsEmpty}, Tag: {(Tag != null ? "<object>" : "null")} }}";
    }
  }
}
