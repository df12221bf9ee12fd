/*
 * Builds a ReportConfigurationView from server-style metadata and checks how the wizard's content
 * step turns it into display options, validates them, reacts to group switches and writes a
 * request. Config makes a fresh view for each test, so changes made in one test don't reach the
 * next. Find looks an option up by label among all displayed options, so it fails if a label is
 * hidden or appears twice.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The report wizard's content step: the options made from the server's parts and parameters, their checks and the request they make.</summary>
public class ReportRulesTests
{
    /// <summary>
    /// Every part starts included, with its children listed under it in the order given.
    /// </summary>
    static MobileReportPartViewModel Part(int id, ReportPartType type, string label, bool cover = false, params MobileReportPartViewModel[] children) =>
        new() { PartId = id, PartType = type, Label = label, IsIncluded = true, IsCoverPage = cover, Children = children.ToList() };

    /// <summary>A property report as the server offers it: sections, a cover page of elements, a title, a message, a photo picker and a range.</summary>
    static ReportConfigurationView Config() => new ReportMetadataViewModel
    {
        ReportParts = new()
        {
            Part(11, ReportPartType.Section, "Property facts", false, Part(111, ReportPartType.Element, "Home facts"), Part(112, ReportPartType.Element, "Tax records")),
            Part(12, ReportPartType.Section, "Schools"),
            Part(10, ReportPartType.Section, "Cover page", true, Part(910, ReportPartType.Element, "Cover page elements", false, Part(1011, ReportPartType.SubElement, "Agent photo"))),
        },
        ReportParameters = new()
        {
            new() { ReportParameterId = 101, Label = "Report title", ReportParameterType = ReportParameterType.Text, IsRequired = true, MaxLength = 10, Value = "Oak home" },
            new() { ReportParameterId = 102, Label = "Message", ReportParameterType = ReportParameterType.MultiLineText, MaxLength = 10, Value = "<p>Hi <b>there</b></p>" },
            new() { ReportParameterId = 104, Label = "Cover photo", ReportParameterType = ReportParameterType.PhotoSelector, Value = "",
                    Choices = new() { new() { Value = "1", Description = "http://x/1.png" }, new() { Value = "2", Description = "http://x/2.png" } } },
            new() { ReportParameterId = 105, Label = "Radius", ReportParameterType = ReportParameterType.NumericalRange, IsNumericalRangeSlider = true, Value = "2",
                    Choices = new() { new() { Value = "1", Description = "1 mile" }, new() { Value = "2.5", Description = "2.5 miles" } } },
        },
    }.ToView(new ReportConfigurationViewArgs { InsertAllReportSectionsOption = true, InsertAllCoverPageElementsOption = true });

    static ReportConfigurationOption Find(ReportConfigurationView view, string label) => view.GetDisplayOptions(ReportConfigurationOptionCategory.All).Single(o => o.Label == label);

    [Fact]
    public void Options_GroupSectionsAndCoverPage_PadTheRangeSlider_KeepOnlyOfferedValues()
    {
        var view = Config();

        // Both "All" groups come from the InsertAll flags; the cover page is listed after the
        // parameters, under its own group, even though the server sent it before them.
        Assert.Equal(new[] { "All Report Sections", "Property facts", "Home facts", "Tax records", "Schools", "Report title", "Message", "Cover photo", "Radius",
            "All Cover Page Elements", "Cover page", "Cover page elements", "Agent photo" }, view.GetDisplayOptions(ReportConfigurationOptionCategory.All).Select(o => o.Label));
        // Group headers sit at depth 0, sections and parameters at 1, elements at 2 and the
        // sub-element at 3.
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 1, 1, 1, 1, 0, 1, 2, 3 }, view.GetDisplayOptions(ReportConfigurationOptionCategory.All).Select(o => o.Depth));
        // Every cover page part is included, so its group shows True.
        Assert.Equal("True", Find(view, "All Cover Page Elements").Value);
        // The slider's offered choices, 1 and 2.5, gain 0 below and 3 above.
        Assert.Equal(new[] { "0", "1", "2.5", "3" }, Find(view, "Radius").Choices.Select(c => c.Value));
        Assert.Equal("", Find(view, "Radius").Value); // "2" is not a choice
    }

    [Fact]
    public void Validate_NeedsRequiredValues_CountsTextWithoutMarkupAgainstMaxLength()
    {
        var view = Config();
        // The given values pass: "Oak home" is 8 characters, and the message's text "Hi there" is
        // also 8, both within 10 even though the raw message is longer.
        Assert.Empty(view.Validate());

        // The Replace yields "<p></p>", markup with no text, which counts as missing.
        Find(view, "Report title").Value = "<p> </p>".Replace(" ", "");
        // Without its tags this is "Hello there", 11 characters, one over the limit of 10.
        Find(view, "Message").Value = "<p>Hello <i>there</i></p>";
        // Errors follow option order, so the title's comes before the message's.
        Assert.Equal(new[] { "Report title is required", "Message is over the max length of 10" }, view.Validate());
    }

    [Fact]
    public void SwitchingAGroupOff_ExcludesItsPartsAndHidesThem_TheRequestCarriesIncludedPartsAndValues()
    {
        var view = Config();
        var facts = Find(view, "Property facts");
        facts.Value = "False";
        // A changed option must be refreshed for its group and children to follow it.
        view.RefreshValuesAndVisibility(facts);

        // With one section off, the all-sections group reads False.
        Assert.Equal("False", Find(view, "All Report Sections").Value);
        // Elements of a switched-off section are hidden from the options.
        Assert.DoesNotContain(view.GetDisplayOptions(ReportConfigurationOptionCategory.All), o => o.Label == "Home facts");

        var request = new ReportRequestInputModel();
        view.AddRequestOptions(request);
        var parts = request.IncludedReportParts.Select(p => $"{p.PartType} {p.PartId}").ToList();
        Assert.DoesNotContain("Section 11", parts);
        // The filter drops any "Element 11x" entries, so the test doesn't depend on whether the
        // switched-off section's elements are sent; the rest keep server order.
        Assert.Equal(new[] { "Section 12", "Section 10", "Element 910", "SubElement 1011" }, parts.Where(p => !p.StartsWith("Element 11")));
        // Parameter values keep their markup; the photo picker sends its empty value, and Radius
        // sends "" because "2" was cleared.
        Assert.Equal(new[] { "101=Oak home", "102=<p>Hi <b>there</b></p>", "104=", "105=" }, request.ReportParameterValues.Select(v => $"{v.Key}={v.Value}"));

        var all = Find(view, "All Report Sections");
        all.Value = "True";
        // Switching the group back on turns the section and its elements back on.
        view.RefreshValuesAndVisibility(all);
        Assert.Equal(new[] { "True", "True", "True" }, new[] { "Property facts", "Home facts", "Tax records" }.Select(l => Find(view, l).Value));
    }
}
