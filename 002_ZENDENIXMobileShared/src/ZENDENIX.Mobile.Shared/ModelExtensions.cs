/*
 * Extension methods that turn the shared SDK view models into display text, URLs, flags and dates
 * for the mobile app, and they hold no state of their own. The report-type checks sort each
 * ReportType into geography or property, and the property check is built on the geography one.
 * Place-overview charts all go through one iterator, ChartEnumerator, which sets each chart's
 * label and order and skips charts with no data points; Charts, ChartKeys and ChartValues each run
 * it again. The open-house helpers split the time range on hyphens, parse each side with
 * ParseTimeParts and give an end time without am/pm the start's am/pm, so the text form and the
 * DateTime form agree.
 */
using ZENDENIX.Mobile.Shared.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    public static class ModelExtensions
    {
        /// <summary>
        /// Hands off to the ReportType overload, so both overloads always give the same answer.
        /// </summary>
        public static bool IsPropertyReportType(this ReportTypeView reportType)
        {
            return reportType.ReportType.IsPropertyReportType();
        }
        /// <summary>
        /// A report type counts as a property type when it is not in the geography switch below and
        /// is not ResidentialSchoolReport, so any other enum value returns true.
        /// </summary>
        public static bool IsPropertyReportType(this ReportType reportType)
        {
            if (reportType.IsGeographyReportType())
                return false;
            if (reportType == ReportType.ResidentialSchoolReport)
                return false;
            return true;
        }
        public static bool IsGeographyReportType(this ReportTypeView reportType)
        {
            return reportType.ReportType.IsGeographyReportType();
        }
        /// <summary>
        /// Exactly five members return true; every other value, including an undefined integer cast
        /// to the enum, reaches default and returns false.
        /// </summary>
        public static bool IsGeographyReportType(this ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.ResidentialMarketActivityReport:
                case ReportType.ResidentialNeighborhoodReport:
                case ReportType.CommercialTradeAreaReport:
                case ReportType.CommercialBestBusinessesReport:
                case ReportType.ResidentialBuyerTourReport:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// The conversion goes through the number, not the name, so it is only right while each
        /// PropertyMode member has the same integer value as its ReportMode counterpart.
        /// </summary>
        public static ReportMode ToReportMode(this PropertyMode propertyMode)
        {
            return (ReportMode)(int)propertyMode;
        }
        public static bool CanOverrideTestingSettings(this ProfileModel model)
        {
            // The null check comes first and && short-circuits, so a profile with no permission
            // list returns false instead of throwing.
            return model.Permissions != null && model.Permissions.Contains(Permission.AccessMobileTestingMenu);
        }
        /// <summary>
        /// Null becomes an empty string, and only the literal entity text &amp;ndash; is replaced;
        /// any other HTML entity passes through unchanged.
        /// </summary>
        public static string FormatPrice(this string price)
        {
            return (price ?? "").Replace(@"&ndash;", "-");
        }
        public static string FormatPriceSuffix(this string priceSuffix)
        {
            return (priceSuffix ?? "").Replace(@"&reg;", "®");
        }
        /// <summary>
        /// Null input and any unlisted member return null, so callers must allow a missing unit;
        /// all four square-foot variants share the text "sqft".
        /// </summary>
        public static string FormatPricePerSizeType(this PricePerSizeType? pricePerSizeType)
        {
            if (!pricePerSizeType.HasValue)
                return null;
            switch (pricePerSizeType)
            {
                case PricePerSizeType.LivingAreaPerSqFt:
                case PricePerSizeType.LotSizePerSqFt:
                case PricePerSizeType.BuildingSizePerSqFt:
                case PricePerSizeType.LeasableSizePerSqFt:
                    return "sqft";
                case PricePerSizeType.LotSizePerAcre:
                    return "acre";
                default:
                    return null;
            }
        }
        /// <summary>
        /// The model path is added after one slash, so it must be relative to the host root; a null
        /// path adds nothing and the URL ends in "/".
        /// </summary>
        public static string GetEstimatedHomeValuesChartUrl(this PropertyFullDetailsViewModel model)
        {
            var hostName = HttpConfigurationFactory.GetHostName();
            return "https://" + hostName + "/" + model.EstimatedHomeValuesChartUrl;
        }
        public static string GetAARPLivabilityIndexImageUrl(this PropertyFullDetailsViewModel model)
        {
            var hostName = HttpConfigurationFactory.GetHostName();
            return "https://" + hostName + "/" + model.AarpLivabilityIndexChartUrl;
        }
        public static string PlatMapDownloadLink(this LegalDescriptionViewModel model)
        {
            // With no plat map this returns an empty string rather than null, so callers test for
            // empty.
            if (string.IsNullOrEmpty(model.PlatMapUrl))
                return string.Empty;
            // The source URL is escaped with Uri.EscapeDataString before ToExternalUrl gets it,
            // and the result becomes the platMapUrl query value.
            return "https://" + HttpConfigurationFactory.GetWebsiteHostName() + "/handlers/extract-platmap.ashx?platMapUrl=" + UriUtility.ToExternalUrl(Uri.EscapeDataString(model.PlatMapUrl));
        }
        /// <summary>
        /// For example, Room "Kitchen" with Features "Island" gives "Kitchen (Island)"; null or
        /// empty Features gives Room alone.
        /// </summary>
        public static string FormattedRoom(this RoomViewModel model)
        {
            if (string.IsNullOrEmpty(model.Features))
                return model.Room;
            return model.Room + " (" + model.Features + ")";
        }
        /// <summary>
        /// The keys are distinct fixed labels from ChartEnumerator, so ToDictionary never meets a
        /// duplicate key here.
        /// </summary>
        public static Dictionary<string, PlaceOverviewChartViewModel> Charts(this PlaceOverviewViewModel model)
        {
            return model.ChartEnumerator().ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
        /// <summary>
        /// A lazy iterator that reads the model again on each enumeration; its yield order is the
        /// display order, and ChartKeys and ChartValues line up by index because each walks this
        /// same sequence.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, PlaceOverviewChartViewModel>> ChartEnumerator(this PlaceOverviewViewModel model)
        {
            if (model.PopulationChangeChart.HasData())
                yield return new KeyValuePair<string, PlaceOverviewChartViewModel>("Population Change", model.PopulationChangeChart);
            if (model.AverageHouseholdSizeChart.HasData())
                yield return new KeyValuePair<string, PlaceOverviewChartViewModel>("Average Household Size", model.AverageHouseholdSizeChart);
            if (model.MedianAgeChart.HasData())
                yield return new KeyValuePair<string, PlaceOverviewChartViewModel>("Median Age", model.MedianAgeChart);
            if (model.FemaleMaleRatioChart.HasData())
                yield return new KeyValuePair<string, PlaceOverviewChartViewModel>("Female Male Ratio", model.FemaleMaleRatioChart);
            if (model.MarriedUnmarriedAdultsRatioChart.HasData())
                yield return new KeyValuePair<string, PlaceOverviewChartViewModel>("Married Unmarried Adults Ratio", model.MarriedUnmarriedAdultsRatioChart);
            if (model.AverageHouseholdIncomeChart.HasData())
                yield return new KeyValuePair<string, PlaceOverviewChartViewModel>("Average Household Income", model.AverageHouseholdIncomeChart);
            if (model.AverageDisposableIncomeChart.HasData())
                yield return new KeyValuePair<string, PlaceOverviewChartViewModel>("Average Disposable Income", model.AverageDisposableIncomeChart);
        }
        public static List<string> ChartKeys(this PlaceOverviewViewModel model)
        {
            return model.ChartEnumerator().Select(kvp => kvp.Key).ToList();
        }
        public static List<PlaceOverviewChartViewModel> ChartValues(this PlaceOverviewViewModel model)
        {
            return model.ChartEnumerator().Select(kvp => kvp.Value).ToList();
        }
        public static bool HasData(this PlaceOverviewChartViewModel chart)
        {
            // A null chart reports no data instead of throwing.
            return chart != null && chart.Charts.HasData();
        }
        public static bool HasData(this List<ChartAreaViewModel> areas)
        {
            if (areas == null || areas.Count == 0)
                return false;
            // True as soon as any area has a series with at least one data point; a null or empty
            // list is false.
            return areas.Any(a => a.Series != null && a.Series.Count > 0 && a.Series.Any(s => s.DataPoints != null && s.DataPoints.Count > 0));
        }
        /// <summary>
        /// Sections are joined with a blank line, and the separator is added only when text already
        /// comes before it. For example, with no ChartDescription, source "Census" and frequency
        /// "Yearly", the result is "Source: Census\n\nUpdate Frequency: Yearly"; if all three are
        /// empty, it is an empty string.
        /// </summary>
        public static string GetChartDescription(this PlaceOverviewChartViewModel model)
        {
            var description = string.Empty;
            if (!string.IsNullOrEmpty(model.ChartDescription))
                description += model.ChartDescription;
            if (!string.IsNullOrEmpty(model.DataSourceDescription))
                description += string.IsNullOrEmpty(description) ? "Source: " + model.DataSourceDescription : "\n\nSource: " + model.DataSourceDescription;
            if (!string.IsNullOrEmpty(model.UpdateFrequencyDescription))
                description += string.IsNullOrEmpty(description) ? "Update Frequency: " + model.UpdateFrequencyDescription : "\n\nUpdate Frequency: " + model.UpdateFrequencyDescription;
            return description;
        }
        public static string TimeRangeText(this OpenHouseViewModel model)
        {
            // Spaces are removed before splitting, so "1 pm - 3 pm" is handled like "1pm-3pm"; a
            // null range becomes empty and makes one empty part.
            var timeRange = !string.IsNullOrEmpty(model.TimeRange) ? model.TimeRange.Replace(" ", "") : "";
            var timeRangeParts = timeRange.Split('-');
            // A single part is rewritten through TimeParts.ToString only when it parses as valid;
            // otherwise the space-free raw text is kept. Three or more parts are never
            // reformatted.
            if (timeRangeParts.Count() == 1)
            {
                var startTimeParts = timeRangeParts[0].ParseTimeParts();
                if (startTimeParts.IsValid)
                    timeRange = startTimeParts.ToString();
            }
            else if (timeRangeParts.Count() == 2)
            {
                var startTimeParts = timeRangeParts[0].ParseTimeParts();
                var endTimeParts = timeRangeParts[1].ParseTimeParts();
                // The end time gets the start's am/pm only when the start hour is lower and the
                // end has none: "1pm-3" gives an end of 3 pm, but in "10am-2" the hour check fails
                // (10 is not below 2), so the end is left as parsed.
                if (startTimeParts.Hour < endTimeParts.Hour && !string.IsNullOrEmpty(startTimeParts.TimeOfDay) && string.IsNullOrEmpty(endTimeParts.TimeOfDay))
                    endTimeParts.TimeOfDay = startTimeParts.TimeOfDay;
                if (startTimeParts.IsValid && endTimeParts.IsValid)
                    timeRange = string.Format("{0}-{1}", startTimeParts, endTimeParts);
            }
            // StartDate must have a value; the date is changed to UTC and written as
            // month/day/year without leading zeros, followed by the time text.
            return model.StartDate.Value.ToUniversalTime().ToString("M/d/yyyy") + " " + timeRange;
        }
        /// <summary>
        /// Returns null for an empty range; otherwise it parses only the text before the first
        /// hyphen, whatever follows.
        /// </summary>
        public static TimeParts StartTimeParts(this OpenHouseViewModel model)
        {
            TimeParts startTimeParts = null;
            if (string.IsNullOrEmpty(model.TimeRange))
                return null;
            var timeRange = model.TimeRange.Replace(" ", "");
            var timeRangeParts = timeRange.Split('-');
            if (timeRangeParts.Count() > 0)
            {
                startTimeParts = timeRangeParts[0].ParseTimeParts();
            }
            return startTimeParts;
        }
        /// <summary>
        /// Returns an end only when the range has exactly two parts, and it uses the same am/pm
        /// rule as TimeRangeText so the text and the end time match.
        /// </summary>
        public static TimeParts EndTimeParts(this OpenHouseViewModel model)
        {
            TimeParts endTimeParts = null;
            if (string.IsNullOrEmpty(model.TimeRange))
                return null;
            var timeRange = model.TimeRange.Replace(" ", "");
            var timeRangeParts = timeRange.Split('-');
            if (timeRangeParts.Count() == 2)
            {
                endTimeParts = timeRangeParts[1].ParseTimeParts();
                var startTimeParts = timeRangeParts[0].ParseTimeParts();
                if (startTimeParts.Hour < endTimeParts.Hour && !string.IsNullOrEmpty(startTimeParts.TimeOfDay) && string.IsNullOrEmpty(endTimeParts.TimeOfDay))
                    endTimeParts.TimeOfDay = startTimeParts.TimeOfDay;
            }
            return endTimeParts;
        }
        /// <summary>
        /// The calendar day comes from StartDate in UTC. A "pm" hour below 12 gets 12 added, so
        /// 1:30 pm becomes 13:30 and 12 pm stays 12; any other hour is used as parsed. With no time
        /// range, the result is midnight.
        /// </summary>
        public static DateTime StartDateTime(this OpenHouseViewModel model)
        {
            var startDate = model.StartDate.Value.ToUniversalTime();
            var startTime = StartTimeParts(model);
            if (startTime != null)
            {
                return new DateTime(startDate.Year, startDate.Month, startDate.Day, startTime.TimeOfDay == "pm" && startTime.Hour < 12 ? startTime.Hour + 12 : startTime.Hour, startTime.Minute, 0);
            }
            return new DateTime(startDate.Year, startDate.Month, startDate.Day);
        }
        /// <summary>
        /// The end uses the start's calendar day, so it is never moved to the next day, and with no
        /// two-part range it falls back to midnight.
        /// </summary>
        public static DateTime EndDateTime(this OpenHouseViewModel model)
        {
            var startDate = model.StartDate.Value.ToUniversalTime();
            var endTime = EndTimeParts(model);
            if (endTime != null)
            {
                return new DateTime(startDate.Year, startDate.Month, startDate.Day, endTime.TimeOfDay == "pm" && endTime.Hour < 12 ? endTime.Hour + 12 : endTime.Hour, endTime.Minute, 0);
            }
            return new DateTime(startDate.Year, startDate.Month, startDate.Day);
        }
        /// <summary>
        /// Numbers are collected in a fixed order, skipping empty fields; Distinct removes only
        /// exact string duplicates, so one number written in two formats appears twice.
        /// </summary>
        public static List<string> CallablePhoneNumbers(this ListingDetailsViewModel model)
        {
            var phones = new List<string>();
            if (!string.IsNullOrEmpty(model.ListingAgentPhoneNumber))
                phones.Add(model.ListingAgentPhoneNumber);
            if (!string.IsNullOrEmpty(model.ListingAgentPhone))
                phones.Add(model.ListingAgentPhone);
            if (!string.IsNullOrEmpty(model.ListingAgentAgentPhone))
                phones.Add(model.ListingAgentAgentPhone);
            if (!string.IsNullOrEmpty(model.ListingAgentMobilePhone))
                phones.Add(model.ListingAgentMobilePhone);
            if (!string.IsNullOrEmpty(model.ListingAgentAgentOfficePhone))
                phones.Add(model.ListingAgentAgentOfficePhone);
            if (!string.IsNullOrEmpty(model.ListingAgentOfficePhone))
                phones.Add(model.ListingAgentOfficePhone);
            if (!string.IsNullOrEmpty(model.ShowingContactPhone))
                phones.Add(model.ShowingContactPhone);
            return phones.Distinct().ToList();
        }
        public static string LeasePeriodDescription(this SuiteViewModel model)
        {
            // Only periods of 1 and 12 months have a label; a missing or other period gives an
            // empty string.
            if (!model.ForLeasePricePeriodInMonths.HasValue)
                return string.Empty;
            switch (model.ForLeasePricePeriodInMonths.Value)
            {
                case 1:
                    return "Monthly";
                case 12:
                    return "Annually";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// If both bounds are missing, the result is empty; equal bounds give one value; different
        /// bounds give "low - high"; if only one bound exists, that one is shown. For example, 800
        /// and 1000 give AsFormattedSqFt(800) + " - " + AsFormattedSqFt(1000).
        /// </summary>
        public static string SquareFootage(this UnitViewModel model)
        {
            if (!model.ApproximateSqFtRangeLow.HasValue && !model.ApproximateSqFtRangeHigh.HasValue)
                return string.Empty;
            if (model.ApproximateSqFtRangeLow.HasValue && model.ApproximateSqFtRangeHigh.HasValue)
                if (model.ApproximateSqFtRangeLow.Value == model.ApproximateSqFtRangeHigh.Value)
                    return NumberExtensions.AsFormattedSqFt(model.ApproximateSqFtRangeLow.Value);
                else
                    return NumberExtensions.AsFormattedSqFt(model.ApproximateSqFtRangeLow.Value) + " - " + NumberExtensions.AsFormattedSqFt(model.ApproximateSqFtRangeHigh.Value);
            if (model.ApproximateSqFtRangeLow.HasValue)
                return NumberExtensions.AsFormattedSqFt(model.ApproximateSqFtRangeLow.Value);
            return NumberExtensions.AsFormattedSqFt(model.ApproximateSqFtRangeHigh.Value);
        }
        /// <summary>
        /// Sets both status durations back to the default values held on the same model, so no
        /// outside settings are read.
        /// </summary>
        public static void Reset(this PropertyStatusDurationSettingsViewModel model)
        {
            model.RecentlyClosedWithinDurationInDays = model.DefaultRecentlyClosedWithinDays;
            model.ActiveNewWithinDurationInDays = model.DefaultActiveNewWithinDurationInDays;
        }
        public static bool HasAddressLine1(this ProfileAddressViewModel model)
        {
            return !string.IsNullOrEmpty(model.StreetAddress) || !string.IsNullOrEmpty(model.StreetAddressLine2);
        }
        public static bool HasAddressLine2(this ProfileAddressViewModel model)
        {
            return !string.IsNullOrEmpty(model.City) || !string.IsNullOrEmpty(model.State) || !string.IsNullOrEmpty(model.Zip);
        }
        public static bool IsConcatenated(this FeatureViewModel model)
        {
            // A description longer than 15 characters counts as concatenated; a null description
            // is false.
            return model.Description != null && model.Description.Length > 15;
        }
    }
}
