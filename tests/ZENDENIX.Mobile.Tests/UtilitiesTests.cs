/*
 * Unit tests for shared helpers that need no Device: bounding boxes and polygons built from
 * GeoPointModel, rectangle centre and containment, point closeness, address joining, report
 * request validation, and turning report metadata into grouped configuration options. Each test
 * builds its models inline through small local helpers such as P and checks the helper's result
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>Geometry, address and report rules.</summary>
public class UtilitiesTests
{
    /// <summary>
    /// Shorthand for a point; decimal coordinates let the tests hit exact edges such as 2.001.
    /// </summary>
    private static GeoPointModel P(decimal latitude, decimal longitude) => new() { Latitude = latitude, Longitude = longitude };

    [Theory]
    [InlineData(0, 0, -1, 1, -1, 1)]                   // one degree of arc all round
    [InlineData(60, 10, 59, 61, 8, 12)]                // longitude degrees shrink with the latitude
    [InlineData(89.5, 0, 88.5, 90, -180, 180)]         // over the pole: every longitude
    [InlineData(0, 179.5, -1, 1, 178.5, -179.5)]       // across the 180th meridian
    public void BoundingRectangle_EnclosesTheDistanceAroundThePoint(double lat, double lon, double south, double north, double west, double east)
    {
        // At 60 degrees the cosine is 0.5, so the same distance spans two degrees of longitude: 10
        // minus and plus 2 gives 8 to 12. From 89.5, north clamps at 90, and from 179.5 the east
        // side wraps to -179.5.
        var box = P((decimal)lat, (decimal)lon).GetBoundingRectangle(111.195m); // 1/360 of the earth's circumference

        var actual = new[] { box.SouthLatitude, box.NorthLatitude, box.WestLongitude, box.EastLongitude };
        var expected = new[] { south, north, west, east };
        // Zip pairs the box's sides with the expected row in south, north, west, east order, and
        // each pair is compared within 0.01 degrees.
        Assert.All(actual.Zip(expected), pair => Assert.Equal(pair.Second, (double)pair.First, 0.01));
    }

    [Fact]
    public void BoundingRectangle_RefusesANegativeDistance()
    {
        Assert.Throws<ArgumentException>(() => P(0, 0).GetBoundingRectangle(-1));
    }

    [Fact]
    public void FromPolygon_ClosesAnOpenRingOfThreeOrMorePoints()
    {
        var a = P(0, 0);
        // Three open points get the first point appended, as the same instance, giving four.
        var open = new List<GeoPointModel> { a, P(0, 1), P(1, 1) }.FromPolygon().Points;
        Assert.Equal(4, open.Count);
        Assert.Same(a, open[^1]);

        // A ring that already ends on its first point stays at four, and two points are left as
        // they are.
        Assert.Equal(4, new List<GeoPointModel> { a, P(0, 1), P(1, 1), a }.FromPolygon().Points.Count);
        Assert.Equal(2, new List<GeoPointModel> { a, P(0, 1) }.FromPolygon().Points.Count);
    }

    [Fact]
    public void Rectangle_CenterContainmentAndClosePoints()
    {
        var box = new GeoRectangleModel { NorthLatitude = 2, SouthLatitude = 1, WestLongitude = 10, EastLongitude = 12 };
        // The centre is the midpoint of each pair of sides: 1.5 between 1 and 2, and 11 between 10
        // and 12.
        Assert.Equal((1.5m, 11m), (box.Center().Latitude, box.Center().Longitude));
        // A point on the corner counts as inside, while 0.001 past the north edge or the west edge
        // does not, and null is never contained.
        Assert.True(box.ContainsCentroid(P(1, 12)));
        Assert.False(box.ContainsCentroid(P(2.001m, 11)));
        Assert.False(box.ContainsCentroid(P(1.5m, 9.999m)));
        Assert.False(box.ContainsCentroid(null));

        // A difference of 0.0009 in each coordinate counts as close, while 0.001 in longitude does
        // not.
        Assert.True(P(1, 1).IsCloseTo(P(1.0009m, 0.9991m)));
        Assert.False(P(1, 1).IsCloseTo(P(1, 1.001m)));
        Assert.False(P(1, 1).IsCloseTo(null));
    }

    [Theory]
    [InlineData("1 Main St", "Springfield, IL 62701", "1 Main St, Springfield, IL 62701")]
    [InlineData("1 Main St", null, "1 Main St")]
    [InlineData("", "Springfield, IL 62701", "Springfield, IL 62701")]
    public void FullAddress_JoinsTheStreetAndCityStateZipThatAreKnown(string street, string cityStateZip, string expected)
    {
        // A null or empty part is dropped, and the remaining parts are joined with a comma and a
        // space.
        Assert.Equal(expected, new PropertySearchResultView { StreetAddress = street, CityStateZip = cityStateZip }.FullAddress());
    }

    [Fact]
    public void ReportRequest_EmailNeedsValidRecipientsUnlessCopiedToTheUser_MessageUpTo250()
    {
        // Formats each result as member name and message, so whole lists of errors can be
        // compared.
        static List<string> Errors(ReportRequestInputModel request) => request.ValidateRequest().Select(r => r.MemberName + ": " + r.ErrorMessage).ToList();

        // Email delivery with no recipients fails unless the user is copied, while display-now
        // delivery needs no recipients.
        Assert.Equal(new[] { "DeliveryRecipientEmails: Please enter an email address." }, Errors(new() { DeliveryMethod = ReportDeliveryMethod.Email }));
        Assert.Empty(Errors(new() { DeliveryMethod = ReportDeliveryMethod.Email, DeliveryCCUser = true }));
        Assert.Empty(Errors(new() { DeliveryMethod = ReportDeliveryMethod.DisplayNow }));
        // Only the malformed address is reported; mixed case in a valid address passes.
        Assert.Equal(new[] { "DeliveryRecipientEmails: Invalid email address: bob@" },
            Errors(new() { DeliveryMethod = ReportDeliveryMethod.Email, DeliveryRecipientEmails = new() { "Ann.Lee@Example.com", "bob@" } }));

        // A message of 250 characters passes and one of 251 fails, and the error is reported under
        // DeliveryRecipientMessage.
        Assert.Empty(Errors(new() { RecipientMessage = new string('x', 250) }));
        Assert.Equal(new[] { "DeliveryRecipientMessage: Maximum message length is 250 characters." }, Errors(new() { RecipientMessage = new string('x', 251) }));
    }

    [Fact]
    public void ReportConfiguration_GroupsCustomPagesAndSections_MovesMobileNotesFirst_KeepsOnlyOfferedChoices()
    {
        // Builds a report part; cover marks it as the cover-page element.
        static MobileReportPartViewModel Part(int id, ReportPartType type, string label, bool included, bool cover = false) =>
            new() { PartId = id, PartType = type, Label = label, IsIncluded = included, IsCoverPage = cover };
        var metadata = new ReportMetadataViewModel
        {
            ReportParts = new()
            {
                Part(1, ReportPartType.Section, "Summary", true),
                Part(2, ReportPartType.Section, "Taxes", false),
                Part(3, ReportPartType.Section, "My Mobile Notes and Photos", true),
                Part(4, (ReportPartType)ReportConfigurationOptionType.CustomPage, "Bio", true),
                Part(5, (ReportPartType)ReportConfigurationOptionType.CustomPage, "Flyer", true),
                Part(6, ReportPartType.Element, "Cover photo", true, cover: true),
            },
            ReportParameters = new()
            {
                new() { ReportParameterId = 7, Label = "Colors", ReportParameterType = ReportParameterType.EnumCollectionCheckbox, Value = "red,pink",
                        Choices = new() { new() { Value = "red", Description = "Red" }, new() { Value = "blue", Description = "Blue" } } },
            },
        };

        // The two args ask for the mobile-notes option and the all-report-sections grouping.
        var options = metadata.ToView(new ReportConfigurationViewArgs { InsertMyMobileNotesOption = true, InsertAllReportSectionsOption = true }).Options;

        // Part 3 moves to the front under its own label. Custom pages 4 and 5 gather under All
        // Custom Pages, the sections and the parameter gather under All Report Sections, and the
        // cover element comes last as a cover page.
        Assert.Equal(new[] { "My mobile notes", "All Custom Pages", "All Report Sections", "Cover photo" }, options.Select(o => o.Label));
        Assert.Equal(new[] { ReportConfigurationOptionCategory.MobileNotes, ReportConfigurationOptionCategory.Section, ReportConfigurationOptionCategory.Section, ReportConfigurationOptionCategory.CoverPage },
            options.Select(o => o.Category));
        // Both custom pages are included and their group reads True, while Taxes is excluded and
        // the sections group reads False.
        Assert.Equal("True", options[1].Value);
        Assert.Equal(new[] { 4, 5 }, options[1].ChildOptions.Select(o => o.Id));
        Assert.Equal("False", options[2].Value);
        // Parameter 7 joins the sections group after parts 1 and 2, and part 3 is not among them.
        Assert.Equal(new[] { 1, 2, 7 }, options[2].ChildOptions.Select(o => o.Id));
        Assert.All(options[2].ChildOptions, o => Assert.Equal(ReportConfigurationOptionCategory.Section, o.Category));
        // The stored value red,pink becomes red, the only one of the two values among the offered
        // choices.
        Assert.Equal("red", options[2].ChildOptions.Single(o => o.Id == 7).Value);
    }
}
