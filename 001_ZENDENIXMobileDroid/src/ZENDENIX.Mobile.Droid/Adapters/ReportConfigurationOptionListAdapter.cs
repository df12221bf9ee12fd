/*
 * Binds a multi-select report option to a list of toggle rows. It keeps a parsed set of selected
 * choice values and writes that set back to the option as a comma-separated string whenever a
 * toggle changes. The constructor seeds the set from the option's current value, each new row's
 * toggle handler edits it, and UpdateView reads it to set each toggle's state.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class ReportConfigurationOptionListAdapter : BaseListAdapter<ReportConfigurationOptionChoice>
    {
        #region Members
        /// <summary>
        /// The option whose Choices feed the rows and whose Value is rewritten on every toggle
        /// change.
        /// </summary>
        private readonly ReportConfigurationOption option;
        #endregion

        #region Constructor and Desructor
        public ReportConfigurationOptionListAdapter(int rowResourceId, ReportConfigurationOption option) : base(rowResourceId, option.Choices)
        {
            noResultsMessage = "No options found";
            this.option = option;
            // Splits the stored value and drops repeats, and the next step drops values that match
            // no choice. For example "a,b,a,z" with choices a and b yields [a, b]. A null value
            // starts with nothing selected.
            selectedChoices = option.Value == null ? new List<string>() : option.Value.ToString().Split(',').Distinct().ToList();
            selectedChoices = selectedChoices.Where(sc => option.Choices.Exists(c => c.Value == sc)).ToList();
        }

        private List<string> selectedChoices = new List<string>();
        #endregion

        #region Methods
        protected override View CreateView(ReportConfigurationOptionChoice choice, int position, ViewGroup parent)
        {
            //Find view by id/inflate the xml
            var v = layoutInflater.Inflate(this.rowResourceId, null);

            var swtch = v.FindViewById<CustomToggleSwitch>(Resource.Id.option_choice_toggle);
            swtch.CheckedChange += (sender, e) =>
            {
                // The choice is read back from the switch's tag, which is attached just after this
                // handler is registered.
                choice = swtch.GetTag(Resource.Id.view_tag).UnWrap<ReportConfigurationOptionChoice>();

                if (e && !selectedChoices.Contains(choice.Value))
                {
                    selectedChoices.Add(choice.Value);
                }
                else if(!e)
                {
                    selectedChoices.Remove(choice.Value);
                }
                // Rewrites the whole value each time, so deselecting everything leaves an empty
                // string, not null.
                option.Value = string.Join(",", selectedChoices);
            };
            swtch.SetTag(Resource.Id.view_tag, JavaObjectWrapper<ReportConfigurationOptionChoice>.Create(choice));

            return v;
        }

        protected override void UpdateView(View view, ReportConfigurationOptionChoice choice, int position, ViewGroup parent)
        {
            var title = view.FindViewById<TextView>(Resource.Id.option_choice_title);
            title.Text = choice.Text;

            var swtch = view.FindViewById<CustomToggleSwitch>(Resource.Id.option_choice_toggle);
            var isSelected = selectedChoices.Contains(choice.Value);
            swtch.UpdateValue(isSelected, false);
        }

        protected override bool ReuseView(View convertView, ReportConfigurationOptionChoice choice, int position)
        {
            // Declines every convertView, whatever the choice or position.
            return false;
        }
        #endregion
    }
}
