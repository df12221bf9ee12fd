/*
 * Checks the two list builders behind property details, HomeFactsToList and PriorSalesToList, by
 * giving them hand-made view models and comparing what they return. Home facts come back as
 * public, listing and override lists of the same facts in the same order, formatted per fact and
 * filtered by state code. Prior sales become dictionaries keyed by year, newest first, where each
 * entry is a list of label and value pairs. The data source is chosen by which kind of record is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The lists property details builds from a property's records: home facts and prior sales.</summary>
public class PropertyDetailsRulesTests
{
    /// <summary>
    /// Builds a home fact with only the fields the rules read; listing and override values default
    /// to null, so most facts carry only a public value.
    /// </summary>
    static HomeFactViewModel Fact(int type, string name, string publicValue, string listingValue = null, string overrideValue = null) =>
        new() { FactTypeId = type, Description = name, PublicValue = publicValue, ListingValue = listingValue, OverrideValue = overrideValue };

    [Fact]
    public void Home_facts_format_the_type_lot_and_living_area_keep_critical_facts_and_drop_empty_others()
    {
        // Mixes kept and dropped cases: Year Built has no value at all, Land Use has only "0", and
        // Tenure is kept or dropped depending on the state.
        var facts = new List<HomeFactViewModel>
        {
            Fact(1, "Property Type", "1", "1"), Fact(6, "Lot Size", "8635"), Fact(8, "Living Area (sq ft)", "2379", "2379", "2400"),
            Fact(5, "Year Built", null), Fact(12, "Land Use", "0", null), Fact(11, "APN", "60-800-61-001"), Fact(20, "Tenure", "Fee simple")
        };

        var list = facts.HomeFactsToList("CO");

        // Five of the seven facts remain, in input order: the empty Year Built stays, while Land
        // Use with "0" and Tenure in CO are gone.
        Assert.Equal(new[] { "Property Type", "Lot Size", "Living Area (sq ft)", "Year Built", "APN" }, list.PublicRecords.Select(f => f.Description));
        // Lot size gets a thousands separator and "sqft", while living area gets "sqft" without a
        // separator ("2379 sqft").
        Assert.Equal(new[] { "SingleFamily", "8,635 sqft", "2379 sqft", null, "60-800-61-001" }, list.PublicRecords.Select(f => f.PublicValue));
        // Listing values are formatted the same way and are null where the fact had none, so the
        // lists line up entry by entry.
        Assert.Equal(new[] { "SingleFamily", null, "2379 sqft", null, null }, list.ListingRecords.Select(f => f.ListingValue));
        // Index 2 is Living Area in the kept order; its override passes through unformatted, with
        // no "sqft".
        Assert.Equal("2400", list.OverrideRecords[2].OverrideValue);
        // The same facts built with state "HI" keep Tenure.
        Assert.Contains(facts.HomeFactsToList("HI").PublicRecords, f => f.Description == "Tenure");
    }

    /// <summary>
    /// 43,560 sq ft is one acre, so 10890 shows as 10890 / 43560 = 0.25 acres and 43560 as the
    /// singular "1 acre", while 10000 stays in square feet.
    /// </summary>
    [Theory]
    [InlineData("10000", "10,000 sqft")]
    [InlineData("10890", "0.25 acres")]
    [InlineData("43560", "1 acre")]
    public void Lot_size_shows_in_acres_from_a_quarter_acre(string squareFeet, string shown)
    {
        var list = new List<HomeFactViewModel> { Fact(6, "Lot Size", squareFeet) }.HomeFactsToList("CO");

        Assert.Equal(shown, list.PublicRecords.Single().PublicValue);
    }

    [Fact]
    public void Home_facts_without_public_or_listing_values_give_an_empty_list()
    {
        // Bedrooms has an empty public value and only an override of "3", so an override alone
        // keeps no fact in any list.
        var list = new List<HomeFactViewModel> { Fact(5, "Year Built", null), Fact(2, "Bedrooms", "", null, "3") }.HomeFactsToList("CO");

        Assert.False(list.HasPublicRecords);
        Assert.False(list.HasListingRecords);
        Assert.Empty(list.OverrideRecords);
    }

    /// <summary>
    /// Wraps public sale records and listing organisation records into the prior-sales section of a
    /// full details model.
    /// </summary>
    static PropertyFullDetailsViewModel Sales(List<PropertySalesTransactionListingRecordViewModel> publicRecords, List<PropertySalesTransactionOrgRecordViewModel> orgRecords) =>
        new() { PriorSalesTransactions = new PropertySalesTransactionsViewModel { ListingRecords = publicRecords, OrgRecords = orgRecords } };

    [Fact]
    public void Prior_sales_from_public_records_are_keyed_by_year_newest_first_with_only_the_fields_some_record_has()
    {
        // Two records share 2020 and one has no Year at all; the 2020 deed lacks a buyer name,
        // which only the 2012 record has.
        var details = Sales(new List<PropertySalesTransactionListingRecordViewModel>
        {
            new() { Year = 2012, RecordType = "Deed", RecordingDate = new DateTime(2012, 5, 3), SalesPrice = 434000, BuyerName = "Greta Lindholm" },
            new() { Year = 2020, RecordType = "Deed", RecordingDate = new DateTime(2020, 1, 26), SalesPrice = 512500, LoanAmount = 410000 },
            new() { Year = 2020, RecordType = "Quitclaim", RecordingDate = new DateTime(2020, 3, 2) },
            new() { RecordType = "Deed" }
        }, new List<PropertySalesTransactionOrgRecordViewModel>());

        var list = details.PriorSalesToList(PropertyMode.Residential);

        // Keys run newest year first; the second 2020 record gets "2020 1" and the record without
        // a year gets "Unknown 1".
        Assert.Equal(new[] { "2020", "2020 1", "2012", "Unknown 1" }, list.PublicRecords.Keys);
        // Labels are the union of fields set on any record, so the 2020 entry lists Buyer Name
        // even though its own record has none.
        Assert.Equal(new[] { "Recording Date", "Document Type", "Sale Price", "Buyer Name", "Loan Amount" }, list.PublicRecords["2020"].Select(kv => kv.Key));
        // Money shows with a dollar sign and thousands separators: 512500 becomes "$512,500".
        Assert.Equal("$512,500", list.PublicRecords["2020"].Single(kv => kv.Key == "Sale Price").Value);
        Assert.Equal("$410,000", list.PublicRecords["2020"].Single(kv => kv.Key == "Loan Amount").Value);
        Assert.Empty(list.MlsRecords);
        // With no listing organisation records, the source is the public record.
        Assert.Equal(PropertyDetailsEnums.SalesTransactionsDataSourceType.PublicRecord, list.SalesTransactionsDataSourceType);
    }

    [Theory]
    [InlineData(PropertyMode.Residential, "MLS")]
    [InlineData(PropertyMode.Commercial, "CIE/MLS")]
    public void Prior_sales_with_listing_records_show_the_listing_source_first(PropertyMode mode, string sourceLabel)
    {
        // Only a listing organisation record is given, and the public records are empty.
        var details = Sales(new List<PropertySalesTransactionListingRecordViewModel>(), new List<PropertySalesTransactionOrgRecordViewModel>
        {
            new() { Year = 2019, OrgName = "Harrow Vale MLS", ListingId = "HV19001", SalePrice = 640000, SaleDate = new DateTime(2019, 6, 14), Agent = "Dana Marsh", OriginalListPrice = 659000 }
        });

        var list = details.PriorSalesToList(mode);

        Assert.Equal(PropertyDetailsEnums.SalesTransactionsDataSourceType.MlsRecord, list.SalesTransactionsDataSourceType);
        // When listing records exist, the active list is the MLS dictionary itself, not a copy.
        Assert.Same(list.MlsRecords, list.ActiveFacetedList);
        var record = list.MlsRecords["2019"];
        // The first pair names the source, with a label that depends on the property mode, and
        // holds the organisation name as its value.
        Assert.Equal(new KeyValuePair<string, string>(sourceLabel, "Harrow Vale MLS"), record[0]);
        Assert.Equal(new[] { "Listing ID", "Sale Price", "Sale Date", "Agent", "Original List Price" }, record.Skip(1).Select(kv => kv.Key));
        // Original List Price is the last pair, formatted as money.
        Assert.Equal("$659,000", record.Last().Value);
    }
}
