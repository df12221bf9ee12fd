using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// One row of the report configuration: a report part (section, element, sub-element, custom page)
    /// that is included or not, a report parameter with a value, or a grouping option ("All ...")
    /// whose value is applied to its children.
    /// </summary>
    public class ReportConfigurationOption
    {
        #region Constructor

        /// <summary>
        /// The lists start empty and options start visible. The tree walks still check ChildOptions
        /// for null because the setters accept null.
        /// </summary>
        public ReportConfigurationOption()
        {
            Choices = new List<ReportConfigurationOptionChoice>();
            ChildOptions = new List<ReportConfigurationOption>();
            VisibilityDependencies = new List<ReportConfigurationVisibilityDependency>();
            IsVisible = true;
        }

        #endregion

        #region Properties

        public int Id { get; set; }

        public ReportConfigurationOptionType OptionType { get; set; }

        public ReportParameterType InputType { get; set; }

        public ReportConfigurationOptionCategory Category { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// JsonIgnore keeps this computed label out of serialized output. A null Label gives an
        /// empty string.
        /// </summary>
        [JsonIgnore]
        public string DecodedLabel => Label != null ? WebUtility.HtmlDecode(Label) : string.Empty;

        public string LabelHint { get; set; }

        public string Value { get; set; }

        public string ValueHint { get; set; }

        public string ResetValue { get; set; }

        public bool IsRequired { get; set; }

        public int? MaxLength { get; set; }

        public bool IsCoverPage { get; set; }

        public bool IsNumericalRangeSlider { get; set; }

        public bool IsNumericalRangeBox { get; set; }

        /// <summary>
        /// When set, the option's value is applied to its children (the "All ..." options).
        /// </summary>
        public bool UpdateChildrenVisibility { get; set; }

        public List<ReportConfigurationOptionChoice> Choices { get; set; }

        public List<ReportConfigurationOption> ChildOptions { get; set; }

        /// <summary>
        /// The report parts this option is shown for: it is visible when one of them is included.
        /// </summary>
        public List<ReportConfigurationVisibilityDependency> VisibilityDependencies { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>
        /// The indentation level of the option in the displayed list.
        /// </summary>
        public int Depth { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Applies a change of this option's value: a grouping option passes its value on to the report
        /// parts below it, and every grouping option in <paramref name="options"/> is then set to whether
        /// all the report parts below it are included.
        /// </summary>
        public void RefreshValues(List<ReportConfigurationOption> options)
        {
            // Only a grouping checkbox passes its value down. The value is normalized first, so
            // anything other than "true" in any letter case sends "False".
            if (UpdateChildrenVisibility && InputType == ReportParameterType.BooleanCheckbox)
            {
                SetPartValues(ChildOptions, IsChecked(Value).ToString());
            }

            // With null options, the group values are not recounted.
            if (options != null)
            {
                RefreshGroupValues(options);
            }
        }

        /// <summary>
        /// Works out whether this option is shown: each of its dependencies on report parts must allow
        /// it, and no report part above it in <paramref name="options"/> may be excluded.
        /// </summary>
        public void RefreshVisibility(List<ReportConfigurationOption> options)
        {
            // Dependencies are looked up across the whole tree, not only the top level.
            var allOptions = Flatten(options ?? new List<ReportConfigurationOption>()).ToList();

            IsVisible = DependenciesAllowVisibility(allOptions) && AncestorsAllowVisibility(options);
        }

        public override string ToString()
        {
            return $"{Id}: {OptionType} {InputType} {Label} = {Value}";
        }

        #endregion

        #region Privates

        private bool DependenciesAllowVisibility(List<ReportConfigurationOption> allOptions)
        {
            if (VisibilityDependencies == null || !VisibilityDependencies.Any())
            {
                return true;
            }

            // A dependency matches on both Id and OptionType, so a section and an element that
            // share an id are kept apart.
            var dependencies = VisibilityDependencies
                .Select(d => allOptions.FirstOrDefault(o => o.Id == d.Id && o.OptionType == d.OptionType))
                .Where(o => o != null)
                .ToList();

            // Parts that the report does not offer do not hide the option
            if (!dependencies.Any())
            {
                return true;
            }

            // One included part is enough to show the option.
            return dependencies.Any(o => IsChecked(o.Value));
        }

        private bool AncestorsAllowVisibility(List<ReportConfigurationOption> options)
        {
            var ancestors = new List<ReportConfigurationOption>();
            // An option that is not found in the tree is not hidden by ancestors.
            if (options == null || !FindAncestors(options, ancestors))
            {
                return true;
            }

            // Only report-part ancestors can hide the option; grouping options and parameters
            // above it never do.
            return ancestors.All(a => !IsPart(a) || IsChecked(a.Value));
        }

        /// <summary>
        /// This is a depth-first search by reference. When it returns true, ancestors holds the
        /// path from the top level down to this option.
        /// </summary>
        private bool FindAncestors(List<ReportConfigurationOption> options, List<ReportConfigurationOption> ancestors)
        {
            foreach (var option in options)
            {
                if (option == this)
                {
                    return true;
                }

                if (option.ChildOptions != null && option.ChildOptions.Any())
                {
                    ancestors.Add(option);
                    if (FindAncestors(option.ChildOptions, ancestors))
                    {
                        return true;
                    }
                    // Backtracks: the node is popped when its subtree does not contain this
                    // option, so the list keeps only the path.
                    ancestors.RemoveAt(ancestors.Count - 1);
                }
            }

            return false;
        }

        private static void RefreshGroupValues(List<ReportConfigurationOption> options)
        {
            foreach (var option in options)
            {
                if (option.ChildOptions == null || !option.ChildOptions.Any())
                {
                    continue;
                }

                // Nested groups are refreshed as well. A parent's value comes only from the parts
                // below it, never from the values of nested groups.
                RefreshGroupValues(option.ChildOptions);

                if (option.UpdateChildrenVisibility && option.InputType == ReportParameterType.BooleanCheckbox)
                {
                    var parts = Flatten(option.ChildOptions).Where(IsPart).ToList();
                    // A group with no parts below it keeps its current value.
                    if (parts.Any())
                    {
                        option.Value = parts.All(p => IsChecked(p.Value)).ToString();
                    }
                }
            }
        }

        private static void SetPartValues(List<ReportConfigurationOption> options, string value)
        {
            if (options == null)
            {
                return;
            }

            foreach (var option in options)
            {
                // Nested groups are set together with their parts so they stay consistent;
                // parameters are left untouched.
                if (IsPart(option) || (option.UpdateChildrenVisibility && option.InputType == ReportParameterType.BooleanCheckbox))
                {
                    option.Value = value;
                }

                SetPartValues(option.ChildOptions, value);
            }
        }

        /// <summary>
        /// This is a lazy pre-order walk: each parent is yielded before its children.
        /// </summary>
        private static IEnumerable<ReportConfigurationOption> Flatten(IEnumerable<ReportConfigurationOption> options)
        {
            foreach (var option in options)
            {
                yield return option;

                if (option.ChildOptions != null)
                {
                    foreach (var child in Flatten(option.ChildOptions))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// A report part that is included or not (as opposed to a parameter or a grouping option).
        /// </summary>
        private static bool IsPart(ReportConfigurationOption option)
        {
            // Grouping options use NotSet and so are excluded here.
            return option.InputType == ReportParameterType.BooleanCheckbox
                && option.OptionType != ReportConfigurationOptionType.Parameter
                && option.OptionType != ReportConfigurationOptionType.NotSet;
        }

        private static bool IsChecked(string value)
        {
            // Null or unparsable text counts as unchecked; "True" and "true" both count as
            // checked.
            return bool.TryParse(value, out var result) && result;
        }

        #endregion
    }
}
