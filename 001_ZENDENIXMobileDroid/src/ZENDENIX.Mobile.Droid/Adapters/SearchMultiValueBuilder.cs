/*
 * Lets the user build a list of up to six values for one search criterion: typing a value and
 * pressing Enter or the add button appends it, tapping a value's chip removes it, and an optional
 * clear control empties the list. Initialize must run before any other call, since it looks up the
 * child views, attaches the handlers and draws the first display. The builder keeps the caller's
 * list object and changes it in place. DisplayValues rebuilds every chip from scratch after each
 * change, wrapping chips into horizontal rows that fit the container's width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Builder to replicate the default behavior of a search criteria with multiple values
    /// </summary>
    public class SearchMultiValueBuilder
    {
        private View layoutView;
        private string name;
        /// <summary>
        /// This is the same list object handed to UpdateValues, so adds, removes and clears show up
        /// in the caller's list.
        /// </summary>
        private List<string> values;

        private EditText valueText;
        private Button addValueButton;
        private LinearLayout valuesList;
        private TextView instructions;
		private TextView clearValues;

        /// <summary>
        /// constructor for search criteria builder
        /// </summary>
        /// <param name="layoutView">The root view for the search criteria layout</param>
        /// <param name="name">The name of the search criteria. shows up in button used to remove search value e.g. "remove footage"</param>
        public SearchMultiValueBuilder(View layoutView, string name)
        {
            this.layoutView = layoutView;
            this.name = name;
        }

        public void Initialize(List<string> values)
        {
            valueText = layoutView.FindViewById<EditText>(Resource.Id.value_edittext);
            addValueButton = layoutView.FindViewById<Button>(Resource.Id.add_value_btn);
            valuesList = layoutView.FindViewById<LinearLayout>(Resource.Id.values_list);
            instructions = layoutView.FindViewById<TextView>(Resource.Id.criteria_instructions);
            // The clear control may be missing from the layout, so it is checked for null before a
            // handler is attached.
            clearValues = layoutView.FindViewById<TextView>(Resource.Id.clear_values);
            SetupEvents();
            UpdateValues(values);
        }

        private void SetupEvents()
        {
			//allow enter on keyboard to add value
			valueText.KeyPress += (sender, e) => {
				// Other keys stay unhandled so typing still reaches the EditText. Only the Enter
				// key-down adds a value, so one press adds once.
				e.Handled = false;
				if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
				{
					AddCriteriaValue();
					e.Handled = true;
				}
			};

			addValueButton.Click += (sender, e) => {
                AddCriteriaValue();
            };

            if(clearValues != null)
            {
                clearValues.Click += (sender, e) => {
                    values.Clear();
                    valuesList.RemoveAllViews();
                    ResetInstructionText();
                };
            }

        }

        private void AddCriteriaValue()
        {
            if (string.IsNullOrWhiteSpace(valueText.Text))
            {
                // Empty or whitespace-only input is not added and turns the prompt red.
                instructions.Text = string.Format("Please enter a {0}.", name);
                ColorExtensions.SetTextColor(instructions, Resource.Color.Red);
                return;
            }

            // At six values the typed text is rejected and left in the box.
            if (values.Count() == 6)
            {
                instructions.Text = string.Format("Sorry, {0} maximum is six.", name);
                ColorExtensions.SetTextColor(instructions, Resource.Color.Red);
                return;
            }

            ResetInstructionText();
            // The text is stored as typed, without trimming, and duplicates are accepted.
            values.Add(valueText.Text);
            valueText.Text = "";
            DisplayValues();
        }

        private void ResetInstructionText()
        {
            instructions.Text = string.Format("You can add up to six {0}s.", name);
            ColorExtensions.SetTextColor(instructions, Resource.Color.DarkCyan);
        }

        public void UpdateValues(List<string> values)
        {
            this.values = values;
            DisplayValues();
        }

        private void DisplayValues()
        {
            //Inflater for buttons
            LayoutInflater inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);

			// Old rows are removed first so that rebuilding does not stack a second copy of the
			// chips.
			valuesList.RemoveAllViews();

            if (values.Any())
            {

                Context context = ApplicationContext.Activity;
                //Calculate sizing
                int buttonMargin = Convert.ToInt32(context.Resources.GetDimension(Resource.Dimension.Margin_AbSmall));
                int rightMargin = Convert.ToInt32(context.Resources.GetDimension(Resource.Dimension.Margin_AbLarge));
                // Before layout the container's measured width is zero, so a margin dimension
                // stands in as the width. For example, a large margin of 32 and a small margin of
                // 4 leave 24 usable pixels, which puts nearly every chip on its own row.
                int listWidth = rightMargin;
                if (valuesList.MeasuredWidth > 0)
                {
                    listWidth = valuesList.MeasuredWidth;
                }
                int availableWidth = listWidth - buttonMargin * 2;


                LinearLayout valueLine = new LinearLayout(ApplicationContext.Activity);
                valueLine.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                valueLine.Orientation = Orientation.Horizontal;
                int availableForLine = 0;
				foreach (var criteriaValue in values)
				{
					var view = inflater.Inflate(Resource.Layout.values_list_item, null, false);
                    view.Click += (sender, e) =>
                    {
                        // Remove deletes the first equal string, so with duplicates the earliest
                        // copy goes. The redraw looks the same either way.
                        values.Remove(criteriaValue);
                        ResetInstructionText();
                        DisplayValues();
                    };
					view.FindViewById<TextView>(Resource.Id.value).Text = criteriaValue;
					// An unspecified measure spec gives the chip its natural width, which is then
					// used to decide where rows wrap.
					view.Measure(
						View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
						View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
					int viewWidth = view.MeasuredWidth + buttonMargin;

					// The nonzero check makes sure each row takes at least one chip, even one
					// wider than the available width. With 300 available and chip widths of 120,
					// the widths add up to 120, then 240, then 360; because 360 exceeds 300, the
					// third chip starts a new row.
					if (availableForLine != 0 && availableForLine + viewWidth > availableWidth)
					{
						//Cannot fit into current line, so add it to our list and prepare the next one
						valuesList.AddView(valueLine);

						valueLine = new LinearLayout(ApplicationContext.Activity);
						valueLine.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
						valueLine.Orientation = Orientation.Horizontal;
						availableForLine = 0;
					}
					availableForLine += viewWidth;


					valueLine.AddView(view);
                }

                //Add the last line
                valuesList.AddView(valueLine);
            }

        }
    }
}
