/*
 * Builds one-line display addresses for property and school models. The street part and the
 * city/state/zip part are joined with ", " only when both are present. The school version gets its
 * second part from the CityStateZip extension below.
 */
using System.Text;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared;

/// <summary>
/// Extension methods on property address view models.
/// </summary>
public static class AddressUtilities
{
    /// <summary>
    /// Returns the full address (address, city, state, zip).
    /// </summary>
    public static string FullAddress(this PropertySearchResultView model)
    {
        var address = new StringBuilder();

        var streetAddress = model.StreetAddress;
        if (!string.IsNullOrEmpty(streetAddress))
        {
            address.Append(streetAddress);
        }

        var cityStateZip = model.CityStateZip;
        if (!string.IsNullOrEmpty(cityStateZip))
        {
            // The separator depends on what is already in the builder. Street "12 Main St" plus
            // "Springfield, IL 62701" gives "12 Main St, Springfield, IL 62701". With no street
            // the result is just the city part, and with neither part it is empty.
            address.AppendFormat("{0}{1}", address.Length > 0 ? ", " : "", cityStateZip);
        }

        return address.ToString();
    }

    /// <summary>
    /// Returns the full address (address, city, state, zip).
    /// </summary>
    public static string FullAddress(this SchoolViewModel model)
    {
        var address = new StringBuilder();

        var streetAddress = model.StreetAddress;
        if (!string.IsNullOrEmpty(streetAddress))
        {
            address.Append(streetAddress);
        }

        var cityStateZip = model.CityStateZip();
        if (!string.IsNullOrEmpty(cityStateZip))
        {
            address.AppendFormat("{0}{1}", address.Length > 0 ? ", " : "", cityStateZip);
        }

        return address.ToString();
    }

    public static string CityStateZip(this SchoolViewModel model)
    {
        // Null parts concatenate as empty strings, so the result always contains the comma. For
        // example, City "Austin", State "TX" and Zip "78701" give "Austin, TX 78701".
        return model.City + ", " + model.State + " " + model.Zip;
    }
}
