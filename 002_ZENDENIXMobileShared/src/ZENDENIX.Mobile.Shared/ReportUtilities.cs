/*
 * Turns report metadata into a tree of configuration options, validates report requests, builds a
 * fixed tenant report request and clears report caches. ToView maps each report part, recursively
 * with its children, and each report parameter to a ReportConfigurationOption. Non-cover-page
 * parts and parameters go through GetSectionOptions, and cover page parts go through
 * GetCoverPageOptions. Either may wrap its options under a synthetic "All ..." checkbox parent
 * with a negative Id. SetCategory then fills in any category still unset across the whole tree.
 * Finally the view is built and has its visibility refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared;

public static class ReportUtilities
{
    /// <summary>
    /// Section options always precede cover page options in the final list, because of the order of
    /// the two AddRange calls.
    /// </summary>
    public static ReportConfigurationView ToView(this ReportMetadataViewModel model, ReportConfigurationViewArgs args)
    {
        var optionsList = model.ReportParts.Select(rp => ToConfigurationOption(rp, args)).ToList();
        var parametersList = model.ReportParameters.Select(rp => ToConfigurationOption(rp, args)).ToList();

        var sectionOptions = new List<ReportConfigurationOption>();
        // Parameters join the section pool after the non-cover-page parts, so they can become
        // children of the All Report Sections parent.
        sectionOptions.AddRange(GetSectionOptions(args, optionsList.Where(rp => !rp.IsCoverPage).Concat(parametersList).ToList()));
        sectionOptions.AddRange(GetCoverPageOptions(args, optionsList.Where(rp => rp.IsCoverPage).ToList()));

        var configurationView = new ReportConfigurationView(sectionOptions);
        configurationView.RefreshVisibility(null);
        return configurationView;
    }

    /// <summary>
    /// The result holds, in order: the mobile notes option if requested and found, then the All
    /// Custom Pages parent if any custom pages exist, then either the All Report Sections parent or
    /// the remaining options listed flat.
    /// </summary>
    private static List<ReportConfigurationOption> GetSectionOptions(ReportConfigurationViewArgs args, List<ReportConfigurationOption> sectionOptions)
    {
        var finalSectionOptions = new List<ReportConfigurationOption>();

        if (args.InsertMyMobileNotesOption)
        {
            // Matching is by exact label, and only the first match is used. The option is removed
            // from the pool so it is not grouped again below. Its MobileNotes category survives
            // SetCategory, which only replaces NotSet.
            var customPageOption = sectionOptions.FirstOrDefault(o => o.Label == "My Mobile Notes and Photos");
            if (customPageOption != null)
            {
                sectionOptions.Remove(customPageOption);
                customPageOption.Label = "My mobile notes";
                customPageOption.Category = ReportConfigurationOptionCategory.MobileNotes;
                finalSectionOptions.Add(customPageOption);
            }
        }

        var customPageOptions = sectionOptions.Where(o => o.OptionType == ReportConfigurationOptionType.CustomPage).ToList();
        if (customPageOptions.Any())
        {
            // Value is "True" only when every custom page's Value parses as true. Values are read
            // as "True"/"False" text, and a null value counts as false.
            finalSectionOptions.Add(new ReportConfigurationOption
            {
                Id = -4,
                OptionType = ReportConfigurationOptionType.NotSet,
                InputType = ReportParameterType.BooleanCheckbox,
                Category = ReportConfigurationOptionCategory.Section,
                Label = "All Custom Pages",
                Value = customPageOptions.All(o => Convert.ToBoolean(o.Value)).ToString(),
                UpdateChildrenVisibility = true,
                ChildOptions = customPageOptions
            });
            // The grouped custom pages leave the pool, so they appear only as children of this
            // parent and never again under All Report Sections.
            sectionOptions = sectionOptions.Except(customPageOptions).ToList();
        }

        if (args.InsertAllReportSectionsOption)
        {
            // The checked state considers only Section-type options, but ChildOptions receives
            // everything left in the pool, including parameters and other part types.
            finalSectionOptions.Add(new ReportConfigurationOption
            {
                Id = -2,
                OptionType = ReportConfigurationOptionType.NotSet,
                InputType = ReportParameterType.BooleanCheckbox,
                Category = ReportConfigurationOptionCategory.Section,
                Label = "All Report Sections",
                Value = sectionOptions.Where(o => o.OptionType == ReportConfigurationOptionType.Section).All(o => Convert.ToBoolean(o.Value)).ToString(),
                UpdateChildrenVisibility = true,
                ChildOptions = sectionOptions,
            });
        }
        else
        {
            finalSectionOptions.AddRange(sectionOptions);
        }

        // The synthetic parents already carry Section. This call fills only the options, and their
        // descendants, that are still NotSet.
        SetCategory(finalSectionOptions, ReportConfigurationOptionCategory.Section);
        return finalSectionOptions;
    }

    private static List<ReportConfigurationOption> GetCoverPageOptions(ReportConfigurationViewArgs args, List<ReportConfigurationOption> coverPageOptions)
    {
        var finalCoverPageOptions = new List<ReportConfigurationOption>();

        if (args.InsertAllCoverPageElementsOption)
        {
            // Value reads the first cover page option's first child's children. If any step of
            // that chain is missing, it defaults to "True". One excluded grandchild makes it
            // "False".
            finalCoverPageOptions.Add(new ReportConfigurationOption
            {
                Id = -3,
                OptionType = ReportConfigurationOptionType.NotSet,
                InputType = ReportParameterType.BooleanCheckbox,
                Category = ReportConfigurationOptionCategory.CoverPage,
                Label = "All Cover Page Elements",
                Value = (coverPageOptions.FirstOrDefault()?.ChildOptions.FirstOrDefault()?.ChildOptions.All(o => Convert.ToBoolean(o.Value)) ?? true).ToString(),
                UpdateChildrenVisibility = true,
                ChildOptions = coverPageOptions,
            });
        }
        else
        {
            finalCoverPageOptions.AddRange(coverPageOptions);
        }

        SetCategory(finalCoverPageOptions, ReportConfigurationOptionCategory.CoverPage);

        return finalCoverPageOptions;
    }

    /// <summary>
    /// Walks the tree depth-first and replaces only NotSet categories. It still recurses below
    /// options whose category was kept, so their children inherit the group category.
    /// </summary>
    private static void SetCategory(List<ReportConfigurationOption> options, ReportConfigurationOptionCategory category)
    {
        foreach (var option in options)
        {
            if (option.Category == ReportConfigurationOptionCategory.NotSet)
            {
                option.Category = category;
            }

            if (option.ChildOptions.Any())
            {
                SetCategory(option.ChildOptions, category);
            }
        }
    }

    /// <summary>
    /// OptionType is a direct numeric cast of the part type, so both enums must share values. Every
    /// part becomes a checkbox whose Value is IsIncluded as "True" or "False".
    /// </summary>
    private static ReportConfigurationOption ToConfigurationOption(MobileReportPartViewModel option, ReportConfigurationViewArgs args)
    {
        var configOption = new ReportConfigurationOption
        {
            Id = option.PartId,
            OptionType = (ReportConfigurationOptionType)option.PartType,
            Label = option.Label,
            Value = option.IsIncluded.ToString(),
            IsCoverPage = option.IsCoverPage,
            InputType = ReportParameterType.BooleanCheckbox
        };

        if (configOption.IsNumericalRangeSlider)
        {
            configOption.Choices.Insert(0, new ReportConfigurationOptionChoice
            {
                Text = "",
                Value = "0"
            });

            // add extra value at the end to get a blank value at the far right of the slider
            var last = configOption.Choices.Last();
            // Padding example: choices "1","2","3" become "0","1","2","3","4", and the new last
            // choice copies the text of the old last one. An empty list becomes "0" then "1", both
            // with blank text. The last value is parsed as a double in the current culture and
            // then rounded to an int.
            configOption.Choices.Add(new ReportConfigurationOptionChoice
            {
                Text = last.Text,
                Value = Convert.ToString(Convert.ToInt32(Convert.ToDouble(last.Value)) + 1)
            });
        }

        // Children are converted with the same args, so the tree keeps the part hierarchy at any
        // depth.
        if (option.Children != null && option.Children.Any())
        {
            foreach (var child in option.Children)
            {
                configOption.ChildOptions.Add(ToConfigurationOption(child, args));
            }
        }

        return configOption;
    }

    /// <summary>
    /// Parameters copy their own input type and choices, with each choice's Description becoming
    /// Text. Each ReportSectionId becomes a visibility dependency on the Section option with that
    /// Id.
    /// </summary>
    private static ReportConfigurationOption ToConfigurationOption(ReportMetadataParameterViewModel option, ReportConfigurationViewArgs args)
    {
        var configOption = new ReportConfigurationOption
        {
            Id = option.ReportParameterId,
            OptionType = ReportConfigurationOptionType.Parameter,
            Label = option.Label,
            Value = option.Value,
            ResetValue = option.ResetValue,
            IsNumericalRangeSlider = option.IsNumericalRangeSlider,
            IsNumericalRangeBox = option.IsNumericalRangeBox,
            InputType = option.ReportParameterType,
            LabelHint = option.LabelHint,
            ValueHint = option.ValueHint,
            Choices = option.Choices != null ? option.Choices.Select(v => new ReportConfigurationOptionChoice { Value = v.Value, Text = v.Description }).ToList() : new List<ReportConfigurationOptionChoice>(),
            IsRequired = option.IsRequired,
            MaxLength = option.MaxLength,
            VisibilityDependencies = option.ReportSectionIds != null ? option.ReportSectionIds.Select(rs => new ReportConfigurationVisibilityDependency { Id = rs, OptionType = ReportConfigurationOptionType.Section }).ToList() : new List<ReportConfigurationVisibilityDependency>()
        };

        if (configOption.IsNumericalRangeSlider)
        {
            configOption.Choices.Insert(0, new ReportConfigurationOptionChoice
            {
                Text = "",
                Value = "0"
            });

            // add extra value at the end to get a blank value at the far right of the slider
            var last = configOption.Choices.Last();
            configOption.Choices.Add(new ReportConfigurationOptionChoice
            {
                Text = last.Text,
                Value = Convert.ToString(Convert.ToInt32(Convert.ToDouble(last.Value)) + 1)
            });
        }

        // This runs after the slider padding, so the added "0" and end values count as valid.
        if (configOption.Choices.Any())
        {
            // Value is treated as a comma-separated list and filtered down to known choice values,
            // keeping input order and duplicates. For example, "A,X,B" with choices A and B
            // becomes "A,B". Items are not trimmed, so "A, B" keeps only "A".
            var selectedValues = configOption.Value.Split(',');

            var validValues = configOption.Choices.Select(c => c.Value).ToList();
            var validSelectedValues = selectedValues.Where(validValues.Contains).ToList();
            configOption.Value = string.Join(",", validSelectedValues);
        }

        return configOption;
    }

    /// <summary>
    /// Collects every failure rather than stopping at the first. Each entry passes a message and
    /// the field it concerns, and an empty list means the request passed.
    /// </summary>
    public static List<ValidationResult> ValidateRequest(this ReportRequestInputModel request)
    {
        var validationResults = new List<ValidationResult>();

        if (request.DeliveryMethod == ReportDeliveryMethod.Email)
        {
            // An email delivery with no recipients is accepted only when DeliveryCCUser is set.
            if (request.DeliveryRecipientEmails == null || !request.DeliveryRecipientEmails.Any())
            {
                if (!request.DeliveryCCUser)
                {
                    validationResults.Add("Please enter an email address.", "DeliveryRecipientEmails");
                }
            }
        }

        if (request.DeliveryMethod == ReportDeliveryMethod.Email &&
            request.DeliveryRecipientEmails != null &&
            request.DeliveryRecipientEmails.Any())
        {
            foreach (var email in request.DeliveryRecipientEmails)
            {
                // Each address is checked on its own, so there is one message per bad address. \A
                // and \Z anchor the pattern to the whole string.
                if (!InputValidationUtilities.MatchesRegex(email, "\\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\\Z"))
                {
                    validationResults.Add("Invalid email address: " + email, "DeliveryRecipientEmails");
                }
            }
        }

        // This check applies to every delivery method. Exactly 250 characters passes, and the
        // error is reported under the field name "DeliveryRecipientMessage".
        if (request.RecipientMessage != null && request.RecipientMessage.Length > 250)
        {
            validationResults.Add("Maximum message length is 250 characters.", "DeliveryRecipientMessage");
        }

        return validationResults;
    }

    /// <summary>
    /// Return a report request for a Commercial Tenant Data Report containing just two report parts:
    ///    a section and an element.
    /// </summary>
    public static ReportRequestInputModel ToTenantReportRequestInputModel(this PropertySearchResultView property)
    {
        // Only identifiers are copied from the property. Both included parts use fixed ids, and
        // the report is shown directly rather than delivered.
        return new()
        {
            ReportType = ReportType.CommercialTenantDataReport,
            DeliveryMethod = ReportDeliveryMethod.DisplayNow,
            SearchArea = new()
            {
                PropertyId = property.PropertyId,
                OrgId = property.OrgId,
                ListingId = property.ListingId
            },
            IncludedReportParts = new()
            {
                new()
                {
                    PartType = ReportPartType.Section,
                    PartId = 199,
                },
                new()
                {
                    PartType = ReportPartType.Element,
                    PartId = 334,
                }
            }
        };
    }

    /// <summary>
    /// The cache keys are the names of the two data service methods, so those reads are fetched
    /// anew on their next call.
    /// </summary>
    public static void ExpireCaches()
    {
        var cacheService = ServiceLocator.Get<ICacheService>();
        cacheService.Remove(nameof(IReportsDataService.GetMyReportsByPropertyAsync), true);
        cacheService.Remove(nameof(IReportsDataService.GetRecentReportsAsync), true);
    }
}
