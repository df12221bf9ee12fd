/*
 * Checks the parsers that turn an incoming link into integration metadata: property details from
 * find and summary links, shortcut, settings and legal links, report links and password-reset
 * links. Nothing here reaches the network. The constructor registers only logging and an analytics
 * proxy that keeps nothing with ServiceLocator, because the shortcut parser reports to analytics.
 * The tests pair valid links with near misses (another host, an unknown action, a missing path
 * part) to show where IsValid turns false.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The integration metadata the app reads from each kind of link its IntentActivity takes.</summary>
[Collection("AuthContext")]
public class DeepLinkRulesTests
{
    /// <summary>Analytics that keeps nothing (the shortcut parser reports each shortcut viewed).</summary>
    public class SilentAnalytics : DispatchProxy
    {
        /// <summary>
        /// Any call returns the default of its return type: zero or false for value types, and null
        /// for void or reference types.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? System.Activator.CreateInstance(targetMethod.ReturnType) : null;
    }

    public DeepLinkRulesTests()
    {
        var services = new ServiceCollection();
        services.AddSingleton<ILoggingService>(new LoggingService());
        // DispatchProxy.Create makes an IAnalyticsService whose every method goes to Invoke above.
        services.AddSingleton(DispatchProxy.Create<IAnalyticsService, SilentAnalytics>());
        // Replaces the service provider; xUnit creates a new instance per test, so this runs
        // before each one.
        ServiceLocator.Initialize(services.BuildServiceProvider());
    }

    [Fact]
    public void A_find_link_gives_the_address_listing_and_section_and_only_the_site_hosts_are_valid()
    {
        // The query is percent-decoded into the address, and detailstab=history maps to the prior
        // sales section.
        var find = PropertyDetailsIntegrationMetadata.Parse("https://www.propertydata.example/find/?action=propertydetails&query=541%20Fenwick%20Road&listingId=HV25001&detailstab=history");
        Assert.Equal(CommonEnums.IntegrationContextType.PropertyDetails, find.ContextType);
        Assert.Equal("541 Fenwick Road", find.Address);
        Assert.Equal("HV25001", find.ListingId);
        Assert.Equal(PropertyDetailsEnums.Section.PriorSalesTransactions, find.Section);
        Assert.True(find.IsValid);

        // A link in the app's own scheme on another host of the site is valid; a foreign host or
        // an unknown action is not.
        Assert.True(PropertyDetailsIntegrationMetadata.Parse("zendenix://qa-ext.propertydata.example/find.aspx?action=propertydetails&query=x").IsValid);
        Assert.False(PropertyDetailsIntegrationMetadata.Parse("https://www.elsewhere.example/find/?action=propertydetails&query=x").IsValid);
        Assert.False(PropertyDetailsIntegrationMetadata.Parse("https://www.propertydata.example/find/?action=unknown&query=x").IsValid);
        // A link made by GenerateDeepLink parses back as valid.
        Assert.True(PropertyDetailsIntegrationMetadata.Parse(PropertyDetailsIntegrationMetadata.GenerateDeepLink("541 Fenwick Road, Harrow Vale", "HV25001")).IsValid);
    }

    [Fact]
    public void A_reports_find_link_asks_for_that_report_and_a_comps_tab_for_a_comp_analysis()
    {
        // The report type is read from reporttype and the email is percent-decoded; the link is
        // not a comp analysis.
        var reports = PropertyDetailsIntegrationMetadata.Parse("https://www.propertydata.example/find/?action=reports&query=x&reporttype=ResidentialSellersReport&email=a%40b.example");
        Assert.Equal(PropertyDetailsEnums.Section.MyReports, reports.Section);
        Assert.Equal(ReportType.ResidentialSellersReport, reports.PropertyReportType);
        Assert.Equal("a@b.example", reports.ReportEmail);
        Assert.False(reports.IsCompAnalysisReport);

        // The comps tab turns a details link into a comp analysis that uses the residential
        // sellers report type.
        var comps = PropertyDetailsIntegrationMetadata.Parse("https://www.propertydata.example/find/?action=propertydetails&query=x&detailstab=comps");
        Assert.True(comps.IsCompAnalysisReport);
        Assert.Equal(ReportType.ResidentialSellersReport, comps.PropertyReportType);
    }

    [Fact]
    public void A_summary_link_gives_the_property_id_and_its_listing()
    {
        // The property id comes from the number before "-summary" in the last path segment, and
        // orgId and listingId come from the query.
        var details = PropertyDetailsIntegrationMetadata.Parse("https://www.propertydata.example/homes/co/harrow-vale/1001-summary.aspx?orgId=HVMLS&listingId=HV25001");

        Assert.Equal(1001, details.PropertyId);
        Assert.Equal("HVMLS", details.OrgId);
        Assert.Equal("HV25001", details.ListingId);
        Assert.True(details.IsValid);
        // A summary link with no path segments before the file name is not valid.
        Assert.False(PropertyDetailsIntegrationMetadata.Parse("https://www.propertydata.example/homes/1001-summary.aspx").IsValid);
    }

    /// <summary>
    /// The action is the last path segment without its query; an unknown shortcut gives the None
    /// context and an invalid result.
    /// </summary>
    [Theory]
    [InlineData("zendenix://www.propertydata.example/appshortcut/thisproperty", CommonEnums.IntegrationContextType.ThisProperty, "thisproperty")]
    [InlineData("https://www.propertydata.example/settings/profile?x=1", CommonEnums.IntegrationContextType.Settings, "profile")]
    [InlineData("https://www.propertydata.example/ca-policy", CommonEnums.IntegrationContextType.Settings, "ca-policy")]
    [InlineData("zendenix://www.propertydata.example/appshortcut/unknown", CommonEnums.IntegrationContextType.None, "unknown")]
    public void Shortcut_settings_and_legal_links_name_their_screen(string link, CommonEnums.IntegrationContextType context, string action)
    {
        var metadata = AppShortcutIntegrationMetadata.Parse(link);

        Assert.Equal(context, metadata.ContextType);
        Assert.Equal(action, metadata.Action);
        Assert.Equal(context != CommonEnums.IntegrationContextType.None, metadata.IsValid);
    }

    [Fact]
    public void A_report_link_gives_its_id_and_a_reset_link_its_token()
    {
        // The report id is the last path segment with the query ignored; a segment that is not a
        // number gives 0.
        var report = ReportIntegrationMetadata.Parse("https://www.propertydata.example/report/70001?utm=mail");
        Assert.Equal(70001, report.ReportId);
        Assert.Equal(0, ReportIntegrationMetadata.Parse("https://www.propertydata.example/report/latest").ReportId);

        // A reset token survives GenerateDeepLink and Parse; a link without one gives a null
        // token.
        Assert.Equal("tok123", ResetPasswordIntegrationMetadata.Parse(ResetPasswordIntegrationMetadata.GenerateDeepLink("tok123")).Token);
        Assert.Null(ResetPasswordIntegrationMetadata.Parse("https://www.propertydata.example/reset-password").Token);
    }
}
