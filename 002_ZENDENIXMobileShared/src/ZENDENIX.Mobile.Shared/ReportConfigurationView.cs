/*
 * Holds a tree of report options, each with ChildOptions, and walks it recursively to refresh
 * visibility, flatten visible options for display with a depth, validate values, and write
 * selections into a report request. Building from a list makes sure one photo selector has a
 * value. RefreshValuesAndVisibility lets one option recompute its values against the whole tree
 * and then refreshes visibility everywhere. AddRequestOptions clears the request's lists only on
 * the top-level call and appends during the recursive calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    public class ReportConfigurationView
    {
        #region Properties

        public List<ReportConfigurationOption> Options { get; set; }

        #endregion


        #region Constructor

        public ReportConfigurationView()
        {
            Options = new List<ReportConfigurationOption>();
        }

        /// <summary>
        /// options must be non-null.
        /// </summary>
        public ReportConfigurationView(List<ReportConfigurationOption> options)
        {
            Options = options;

            // If there isn't a choice selected for a photo selector, select one
            // Otherwise validation prevents the user from generating the report
            // and doesn't allow them to choose one
            var photoOptions = options.Where(o => o.InputType == ReportParameterType.PhotoSelector);
            // Acts only when no photo selector has a value. The first selector with choices gets
            // its first choice's Value, or its Text when Value is null, and the break stops at
            // that one selector.
            if (!photoOptions.Any(o => !string.IsNullOrEmpty(o.Value)))
            {
                foreach (var o in photoOptions)
                {
                    if (o.Choices != null && o.Choices.Any())
                    {
                        o.Value = o.Choices.First().Value ?? o.Choices.First().Text;
                        break;
                    }
                }
            }
        }

        public void RefreshValuesAndVisibility(ReportConfigurationOption option)
        {
            // Values are refreshed first because visibility may depend on the new values.
            option.RefreshValues(Options);
            RefreshVisibility();
        }

        /// <summary>
        /// Each option's RefreshVisibility always receives the full top-level Options, not the
        /// sub-list, so dependencies can point across branches. ChildOptions must be non-null at
        /// every level.
        /// </summary>
        public void RefreshVisibility(List<ReportConfigurationOption> options = null)
        {
            options = options ?? Options;
            foreach (var o in options)
            {
                o.RefreshVisibility(Options);
                if (o.ChildOptions.Any())
                {
                    // ReSharper disable once TailRecursiveCall
                    RefreshVisibility(o.ChildOptions);
                }
            }
        }

        /// <summary>
        /// The category filter applies only at depth 0, and other display modes keep all top-level
        /// options. Children of a hidden option are still walked at the parent's depth, so a hidden
        /// parent at 0 with visible children puts those children at 0, while a visible parent gives
        /// them 1.
        /// </summary>
        public List<ReportConfigurationOption> GetDisplayOptions(ReportConfigurationOptionCategory displayMode,
            List<ReportConfigurationOption> options = null, int depth = 0)
        {
            options = options ?? Options;
            var displayOptions = new List<ReportConfigurationOption>();

            if (depth == 0)
            {
                switch (displayMode)
                {
                    case ReportConfigurationOptionCategory.Section:
                        options = options.Where(o => o.Category == ReportConfigurationOptionCategory.Section).ToList();
                        break;

                    case ReportConfigurationOptionCategory.CoverPage:
                        options = options.Where(o => o.Category == ReportConfigurationOptionCategory.CoverPage).ToList();
                        break;

                    case ReportConfigurationOptionCategory.MobileNotes:
                        options = options.Where(o => o.Category == ReportConfigurationOptionCategory.MobileNotes).ToList();
                        break;
                }
            }

            foreach (var option in options)
            {
                if (option.IsVisible)
                {
                    // Depth is written onto the shared option object, so the last display call
                    // decides it.
                    option.Depth = depth;
                    displayOptions.Add(option);
                }

                if (option.ChildOptions.Any())
                {
                    displayOptions.AddRange(GetDisplayOptions(displayMode, option.ChildOptions,
                        option.IsVisible ? depth + 1 : depth));
                }
            }

            return displayOptions;
        }

        /// <summary>
        /// Visibility isn't checked, so hidden options are validated too. Messages are returned in
        /// tree order, and an empty list means valid.
        /// </summary>
        public List<string> Validate(List<ReportConfigurationOption> options = null)
        {
            options = options ?? Options;
            List<string> errors = new List<string>();
            foreach (var option in options)
            {
                // Markup is stripped before both checks, so tags alone don't satisfy a required
                // field or count toward MaxLength.
                var value = option.Value != null ? option.Value.StripHTML() : "";
                if (option.IsRequired && value.Length == 0)
                {
                    errors.Add(option.Label + " is required");
                }

                if (option.InputType == ReportParameterType.Text || option.InputType == ReportParameterType.MultiLineText)
                {
                    if (option.MaxLength.HasValue)
                    {
                        if (value.Length > option.MaxLength.Value)
                        {
                            errors.Add(option.Label + " is over the max length of " + option.MaxLength.Value);
                        }
                    }
                }

                if (option.ChildOptions.Any())
                {
                    errors.AddRange(Validate(option.ChildOptions));
                }
            }

            return errors;
        }

        /// <summary>
        /// A call with no options is the top-level call: it clears the request's lists and starts
        /// from Options. The recursive calls pass ChildOptions and only append. Parameters are sent
        /// for every option regardless of visibility.
        /// </summary>
        public void AddRequestOptions(ReportRequestInputModel request, List<ReportConfigurationOption> options = null)
        {
            if (request.IncludedReportParts == null)
            {
                request.IncludedReportParts = new List<ReportRequestPartKeyInputModel>();
            }

            if (request.ReportParameterValues == null)
            {
                request.ReportParameterValues = new List<KeyValuePairOfInt32AndString>();
            }

            if (options == null)
            {
                request.IncludedReportParts.Clear();
                request.ReportParameterValues.Clear();

                options = Options;
            }

            foreach (var option in options)
            {
                switch (option.OptionType)
                {
                    case ReportConfigurationOptionType.Parameter:
                        request.ReportParameterValues.Add(new KeyValuePairOfInt32AndString
                        {
                            Key = option.Id,
                            Value = option.Value,
                        });
                        break;

                    case ReportConfigurationOptionType.CustomPage:
                    case ReportConfigurationOptionType.Section:
                    case ReportConfigurationOptionType.Element:
                    case ReportConfigurationOptionType.SubElement:
                        // Convert.ToBoolean gives false for a null value and true only for "True"
                        // in any case. Any other text, apart from "False", throws FormatException.
                        if (Convert.ToBoolean(option.Value))
                        {
                            request.IncludedReportParts.Add(new ReportRequestPartKeyInputModel
                            {
                                PartType = (ReportPartType)option.OptionType,
                                PartId = option.Id,
                            });
                        }
                        break;
                }

                if (option.ChildOptions.Any())
                {
                    AddRequestOptions(request, option.ChildOptions);
                }
            }
        }

        public bool HasDefaultSections
        {
            get
            {
                // True when every checkbox among the visible Section options is checked, and also
                // when there are none.
                return GetDisplayOptions(ReportConfigurationOptionCategory.Section)
                    .Where(o => o.InputType == ReportParameterType.BooleanCheckbox)
                    .All(o => Convert.ToBoolean(o.Value));
            }
        }

        public bool HasDefaultCoverPages
        {
            get
            {
                // The same rule as HasDefaultSections, applied to the CoverPage options.
                return GetDisplayOptions(ReportConfigurationOptionCategory.CoverPage)
                    .Where(o => o.InputType == ReportParameterType.BooleanCheckbox)
                    .All(o => Convert.ToBoolean(o.Value));
            }
        }

        #endregion Constructor
    }
}
