/*
 * Builds one editable row per report configuration option, choosing a layout and input control
 * from the option's input type and writing every edit straight back into the option's Value
 * string. The shared ReportConfigurationView supplies the visible options for the chosen category
 * and is asked to recompute values and visibility when a switch flips, after which the list
 * re-queries it and redraws. Photo selector rows keep their adapter and inflated view per option
 * Id across redraws, and choosing a photo in any of them clears all other photo selectors.
 * Multi-value, range and radio inputs are packed into comma-separated Value strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using ZENDENIX.Mobile.Droid.Fragments;
using Android.Content.Res;
using Java.Lang;
using Object = Java.Lang.Object;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public class ReportConfigurationListAdapter : BaseListAdapter<ReportConfigurationOption>
    {
        /// <summary>
        /// Shared configuration that both supplies the displayed options and is told to recompute
        /// values and visibility when a switch changes.
        /// </summary>
        ReportConfigurationView config;
        /// <summary>
        /// Category passed to GetDisplayOptions, both in the constructor and on every refresh, so
        /// the list always shows the same category.
        /// </summary>
        ReportConfigurationOptionCategory displayMode;
        /// <summary>
        /// Photo picker adapters cached by option Id, so a redraw reuses the existing list and
        /// selection instead of building a new one.
        /// </summary>
        Dictionary<int, PhotoPickerListAdapter> photoPickerAdapters;

        public ReportConfigurationListAdapter(int rowResourceId, ReportConfigurationView config, ReportConfigurationOptionCategory displayMode) : base(rowResourceId, config.GetDisplayOptions(displayMode))
        {
            this.config = config;
            this.displayMode = displayMode;
            photoPickerAdapters = new Dictionary<int, PhotoPickerListAdapter>();
            disableNoResultsMessage = true;
        }

        /// <summary>
        /// Answers false for every option and position: rows use different layouts per input type,
        /// so a recycled row of one type cannot be assumed to fit another option.
        /// </summary>
        protected override bool ReuseView(View convertView, ReportConfigurationOption option, int position)
        {
            return false;
        }

        protected override View CreateView(ReportConfigurationOption option, int position, ViewGroup parent)
        {
            View view = null;

            // Each supported input type maps to one builder; a type not listed reaches the default
            // branch and throws NotSupportedException.
            switch (option.InputType)
            {
                case ReportParameterType.BooleanCheckbox:
                    {
                        view = CreateSwitchView(option);
                        break;
                    }
                case ReportParameterType.EnumCollectionOptions:
                case ReportParameterType.Dropdown:
                case ReportParameterType.Lookup:
                case ReportParameterType.Location:
                    {
                        view = CreatePickerView(option);
                        break;
                    }
                case ReportParameterType.EnumCollectionCheckbox:
                    {
                        view = CreateMultiSwitchPickerView(option, true);
                        break;
                    }
                case ReportParameterType.PhotoSelector:
                    {
                        view = CreatePhotoPickerView(option);
                        break;
                    }
                case ReportParameterType.Text:
                case ReportParameterType.MultiLineText:
                    {
                        view = CreateTextBoxView(option);
                        break;
                    }
                case ReportParameterType.NumericalRange:
                    {
                        if (option.IsNumericalRangeSlider)
                        {
                            view = CreateRangeView(option);
                        }
                        else if (option.IsNumericalRangeBox)
                        {
                            view = CreateRadioGroupView(option);
                        }
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException(string.Format("The {0} input type is not supported", option.InputType));
                    }
            }

            // The option Id is stored on the row under Resource.Id.tag so the row can be matched
            // back to its option.
            view.SetTag(Resource.Id.tag, option.Id);

            // set label
            TextView label = view.FindViewById<TextView>(Resource.Id.label);

            int defaultPadding = ScreenHelper.DefaultPadding;
            // Worked example: with a default padding of 8 and an option at depth 2, the label is
            // indented 2 * 8 * 2 = 32 pixels; top-level options at depth 0 get no indent.
            label.SetPadding(option.Depth * defaultPadding * 2, 0, 0, 0);    // indent the label by its depth

            label.Text = option.DecodedLabel;
            Typeface typeface = DefaultTypeTextFactory.GetDefaultTypeface(ApplicationContext.Activity);
            // Main options get a bold label and all other options a normal one, both in the app's
            // default typeface.
            label.SetTypeface(typeface, option.OptionType == ReportConfigurationOptionType.Main ? TypefaceStyle.Bold : TypefaceStyle.Normal);
            label.Visibility = option.InputType.ShowLabel() ? ViewStates.Visible : ViewStates.Gone;

            // set label hint if applicable
            if (!string.IsNullOrEmpty(option.LabelHint))
            {
                TextView labelHint = view.FindViewById<TextView>(Resource.Id.labelHint);
                // A hint of "optional" is shown as "(optional)"; with no hint the labelHint view
                // keeps its layout text.
                labelHint.Text = "(" + option.LabelHint + ")";
            }

            // set underline state
            View underline = view.FindViewById(Resource.Id.underline);
            // Only the last row hides its underline, and Invisible rather than Gone keeps the
            // row's height the same as the others.
            underline.Visibility = position != Count - 1 ? ViewStates.Visible : ViewStates.Invisible;

            return view;
        }

        View CreateSwitchView(ReportConfigurationOption option)
        {
            View view = layoutInflater.Inflate(Resource.Layout.report_switch_row, null);

            CustomToggleSwitch input = view.FindViewById<CustomToggleSwitch>(Resource.Id.input);
            // Attached before the initial Checked assignment below, so that assignment can itself
            // run this handler if the control raises the event for it.
            input.CheckedChange += (sender, e) =>
            {
                // Stored as "True" or "False", the form Convert.ToBoolean reads back when the row
                // is rebuilt.
                option.Value = input.Checked.ToString();

                // The configuration must recompute dependent values and visibility first, then the
                // display list is re-queried and the list redrawn, so rows that depend on this
                // switch appear or vanish at once.
                config.RefreshValuesAndVisibility(option);
                RefreshDisplayOptions();

                NotifyDataSetChanged();
            };
            // Convert.ToBoolean yields false for a null Value and throws FormatException for text
            // that is neither "True" nor "False".
            input.Checked = Convert.ToBoolean(option.Value);

            if (option.Depth > 0)
            {
                // Nested switches use a black off-state background, and RefreshColors applies the
                // change.
                input.OffBackgroundColor = "Black";
                input.RefreshColors();
            }

            return view;
        }

        View CreatePickerView(ReportConfigurationOption option)
        {
            View view = layoutInflater.Inflate(Resource.Layout.report_picker_row, null);

            List<KeyValuePair<string, double?>> dictionary = option.Choices.Select(c => new KeyValuePair<string, double?>(c.Text, string.IsNullOrEmpty(c.Value) ? null : (double?)Convert.ToDouble(c.Value))).ToList();
            KeyValuePairListSpinnerAdapter<double?> adapter = new KeyValuePairListSpinnerAdapter<double?>(Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, dictionary, false);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            Spinner input = view.FindViewById<Spinner>(Resource.Id.input);
            input.Adapter = adapter;

            input.ItemSelected += (sender, e) =>
            {
                // Spinner positions line up with Choices because the pair list above was built
                // from Choices in the same order, so the raw choice value string is stored.
                option.Value = option.Choices[e.Position].Value;
            };

            // set selection from settings
            int selectedIndex = option.Choices.IndexOf(c => c.Value == option.Value);
            // When no choice matches the current Value the first choice is shown, and the
            // spinner's selection event may then write that first value into the option.
            input.SetSelection(selectedIndex != -1 ? selectedIndex : 0);

            return view;
        }

        View CreateMultiSwitchPickerView(ReportConfigurationOption option, bool allowMultipleChoices)
        {
            View view = layoutInflater.Inflate(Resource.Layout.report_multiswitch_picker_row, null);

            Button select = view.FindViewById<Button>(Resource.Id.select);
            // The choices are edited on a separate fragment, which receives the option itself in
            // the navigation bundle under the "zendenix:fragment_data" key.
            select.Click += (sender, e) =>
            {
                NavigationContext navigationContext = NavigationContext.Default();
                navigationContext.Data.PutObject<ReportConfigOptionListFragmentBundle>("zendenix:fragment_data", new ReportConfigOptionListFragmentBundle()
                {
                    Option = option
                });
                NavigationHelper.Redirect<ReportCreateConfigOptionListFragment>(navigationContext);
            };

            string commaSeparatedValuesString = option.Value != null ? option.Value.ToString() : "";
            List<string> values = !string.IsNullOrEmpty(commaSeparatedValuesString) ? commaSeparatedValuesString.Split(',').ToList() : new List<string>();
            // Value holds chosen choice values separated by bare commas with no trimming; for
            // Value "2,5" and choices (A,"1"), (B,"2"), (C,"5") the text shown is "B, C", in
            // Choices order.
            string results = string.Join(", ", option.Choices.Where(c => values.Contains(c.Value)).Select(c => c.Text));

            TextView items = view.FindViewById<TextView>(Resource.Id.items);
            items.Text = !string.IsNullOrEmpty(results) ? results : "None";

            int defaultPadding = ScreenHelper.DefaultPadding;
            // Items sit one default padding further in than the label; with padding 8 and depth 1
            // that is 8 + 1 * 8 * 2 = 24 pixels.
            items.SetPadding(defaultPadding + (option.Depth * defaultPadding * 2), 0, 0, 0);    // indent the items by their depth

            return view;
        }

        View CreatePhotoPickerView(ReportConfigurationOption option)
        {
            View view = layoutInflater.Inflate(Resource.Layout.report_photo_picker_row, null);

            // if we have values
            if (option.Choices != null && option.Choices.Any())
            {
                // The adapter, list and handler are set up only the first time an option Id is
                // seen; later calls take the else branch and return the view held by the cached
                // adapter.
                if (!photoPickerAdapters.ContainsKey(option.Id))
                {
                    // A choice matches on its Value, or on its Text when Value is null; a null
                    // option Value gives -1, so no photo starts selected.
                    int selectedIndex = option.Value == null ? -1 : option.Choices.IndexOf(c => (c.Value ?? c.Text).ToString() == option.Value.ToString());
                    // Each image is one third of the screen width; on a 1080-pixel-wide screen the
                    // "{width}" placeholder in each choice's URL text becomes "360".
                    int imageWidth = Convert.ToInt32(ScreenHelper.GetDimensions().X / 3);
                    List<string> imageUrls = option.Choices.Select(c => c.Text.Replace("{width}", imageWidth.ToString())).ToList();
                    PhotoPickerListAdapter adapter = photoPickerAdapters[option.Id] = new PhotoPickerListAdapter(view, Resource.Layout.vertical_scrollview_image_row, imageUrls, selectedIndex);

                    // set up list view
                    ListView list = view.FindViewById<ListView>(Resource.Id.list);
                    list.Adapter = adapter;
                    // Sizes the list to the height of all its rows.
                    list.SetHeightBasedOnChildren(null, null);

                    // in case of checked changed, clear out all other values so only the chosen picture stays selected
                    adapter.ItemChecked += (sender, args) =>
                    {
                        // clear other image pickers
                        foreach (ReportConfigurationOption o in results.Where(o => o.InputType == ReportParameterType.PhotoSelector))
                        {
                            // Every photo selector currently displayed is cleared before this
                            // option stores its choice, so only one photo option across the list
                            // keeps a value; reversing the order would clear the new choice as
                            // well.
                            o.Value = "";
                        }

                        // deselect every image picker
                        foreach (int key in photoPickerAdapters.Keys)
                        {
                            // Deselects all photo adapters cached so far, including this one; the
                            // new selection is recorded only in option.Value on the next line.
                            photoPickerAdapters[key].DeselectAll();
                        }

                        // store the chosen picture
                        option.Value = option.Choices[args.SelectedIndex].Value ?? option.Choices[args.SelectedIndex].Text;
                    };
                }
                else
                {
                    PhotoPickerListAdapter adapter = photoPickerAdapters[option.Id];
                    // The freshly inflated view is discarded in favour of the first one built for
                    // this option, which still holds the list and its selection.
                    view = adapter.View;
                }
            }
            else
            {
                // show a message to say they are out of luck
                view.FindViewById<ListView>(Resource.Id.list).Visibility = ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.empty).Visibility = ViewStates.Visible;
            }

            return view;
        }

        View CreateTextBoxView(ReportConfigurationOption option)
        {
            bool isMulti = option.InputType == ReportParameterType.MultiLineText;
            View view = layoutInflater.Inflate(isMulti ? Resource.Layout.report_text_area_row : Resource.Layout.report_textbox_row, null);

            // general
            EditText textView = isMulti ? view.FindViewById<EditText>(Resource.Id.multiInput) : view.FindViewById<EditText>(Resource.Id.input);
            Button resetButton = view.FindViewById<Button>(Resource.Id.reset_button);

            // A null Value becomes an empty box; otherwise the stored HTML entities are decoded
            // before display.
            string decodeText = option.Value != null ? HttpEncoder.HtmlDecode(option.Value) : "";
            decodeText = decodeText.Replace("<p dir=\"ltr\" style=\"margin-top:0; margin-bottom:0;\">", "");    // hotfix to resolve importing ZENDENIX web saved text
            if (!isMulti)
            {
                // The text is set before the TextChanged handler is attached further down, so
                // filling the box does not rewrite option.Value.
                textView.Text = decodeText;
            }
            else
            {
                // for some reason, when we save an RTE to value, it morphs a paragraph tag into an spanny tag and loses all our multi line paragraph formatting
                RichTextEditHelper.DecodeAndSetTextWithPWorkaround(textView, decodeText);
            }

            textView.Hint = option.ValueHint;

            // specific
            TextView count;
            if (isMulti)
            {
                RichEditText multiInput = textView as RichEditText;

                // rich text edit
                ToggleButton boldButton = view.FindViewById<ToggleButton>(Resource.Id.boldButton);
                ToggleButton italicsButton = view.FindViewById<ToggleButton>(Resource.Id.italicButton);
                ToggleButton underlineButton = view.FindViewById<ToggleButton>(Resource.Id.underlineButton);
                ToggleButton strikeButton = view.FindViewById<ToggleButton>(Resource.Id.strikeButton);

                // textView and multiInput are the same control here; the formatted text is
                // assigned back to the RichEditText before the style toggle buttons are bound to
                // it.
                multiInput.TextFormatted = textView.TextFormatted;
                multiInput.SetBoldToggleButton(boldButton);
                multiInput.SetItalicsToggleButton(italicsButton);
                multiInput.SetUnderlineToggleButton(underlineButton);
                multiInput.SetStrikeToggleButton(strikeButton);

                // The reset button is shown only when the option has a value to reset to.
                ViewStates visibleState = (option.ResetValue != null ? ViewStates.Visible : ViewStates.Gone);
                if (resetButton.Visibility != visibleState)
                {
                    resetButton.Visibility = visibleState;
                }

                // hookup reset 
                resetButton.Click += (sender, e) =>
                {
                    ApplicationContext.Activity.CustomDialogBuilder().Show(new NotificationArgs()
                    {
                        Message = "Are you sure you want to reset this text to the original description?",
                        PositiveButtonText = "Yes, Reset Text",
                        PositiveAction = () =>
                        {
                            // Setting the text is expected to raise the TextChanged handler below,
                            // which then stores the reset text as HTML.
                            textView.Text = option.ResetValue;
                        }
                    });
                };
            }
            else
            {
                // textbox
                CustomEditText clearableInput = textView as CustomEditText;
                // Single-line boxes hide the clear button.
                clearableInput.DisableClearButton = true;
            }

            count = view.FindViewById<TextView>(Resource.Id.count);
            if (option.MaxLength != null)
            {
                if (!isMulti)
                {
                    // Single-line boxes cap typing with a length filter instead of a counter.
                    textView.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterLengthFilter((int)option.MaxLength) });
                }
                else
                {
                    // Multi-line boxes show a counter label built from the format string and the
                    // maximum length.
                    count.Text = Context.Resources.GetString(Resource.String.maxLengthFormattingLabel).WithFormat((int)option.MaxLength);

                    // attach the max length watcher
                    MaxLengthFormatterTextWatcher watcher = new MaxLengthFormatterTextWatcher((int)option.MaxLength, count);
                    textView.AddTextChangedListener(watcher);

                    // force a format update event
                    watcher.AfterTextChanged(textView.EditableText);
                }
            }

            // for updating the config object
            textView.TextChanged += (sender, e) =>
            {
                if (!isMulti)
                {
                    // Stored text is cut to MaxLength; for example a limit of 10 and a
                    // 14-character entry stores the first 10 characters.
                    option.Value = option.MaxLength.HasValue ? textView.Text.Substring(0, System.Math.Min(textView.Text.Length, option.MaxLength.Value)) : textView.Text;
                }
                else
                {
                    // saving html to value
                    option.Value = (textView as RichEditText).Html;
                }
            };

            return view;
        }

        View CreateRangeView(ReportConfigurationOption option)
        {
            View view = layoutInflater.Inflate(Resource.Layout.report_range_row, null);

            // textboxes
            CustomEditText firstInput = view.FindViewById<CustomEditText>(Resource.Id.firstInput);
            TextView secondInput = view.FindViewById<CustomEditText>(Resource.Id.secondInput);

            // split into values and set on lables
            string[] values = option.Value.Split(',');

            firstInput.Text = values.Any() ? values.First() : "";
            secondInput.Text = values.Length == 2 ? values.Last() : "";

            firstInput.TextChanged += (sender, e) =>
            {
                string secondValue = option.Value.Split(',').Last();
                // Each box rebuilds the pair and keeps the other half from the current Value; with
                // "10,20" and the first box changed to "15" the Value becomes "15,20".
                option.Value = string.Format("{0},{1}", e.Text, secondValue);
            };

            secondInput.TextChanged += (sender, e) =>
            {
                string firstValue = option.Value.Split(',').First();
                option.Value = string.Format("{0},{1}", firstValue, e.Text);
            };

            return view;
        }

        View CreateRadioGroupView(ReportConfigurationOption option)
        {
            View view = layoutInflater.Inflate(Resource.Layout.report_radio_row, null);

            // Six radio buttons map to the values 0 to 5, with the any button standing for 0.
            BasicPropertyFilterRadio radio = new BasicPropertyFilterRadio()
            {
                RadioGroup = view.FindViewById<RadioGroup>(Resource.Id.input),
                Options = new List<BasicPropertyFilterRadioOption>()
                    {
                        new BasicPropertyFilterRadioOption() { ResourceId = Resource.Id.any, Value = 0 },
                        new BasicPropertyFilterRadioOption() { ResourceId = Resource.Id.one, Value = 1 },
                        new BasicPropertyFilterRadioOption() { ResourceId = Resource.Id.two, Value = 2 },
                        new BasicPropertyFilterRadioOption() { ResourceId = Resource.Id.three, Value = 3 },
                        new BasicPropertyFilterRadioOption() { ResourceId = Resource.Id.four, Value = 4 },
                        new BasicPropertyFilterRadioOption() { ResourceId = Resource.Id.five, Value = 5 }
                    },
                GetSetting = () =>
                {
                    string value = option.Value.Replace(",", "");
                    // Commas are stripped before parsing, so "3," reads as 3 and an empty Value
                    // reads as 0 (any).
                    return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value);
                },
                SetSetting = (int value) =>
                {
                    // Writes a trailing comma, so choosing 2 stores "2,", the same "value," shape
                    // the range row uses.
                    option.Value = string.Format("{0},", value);
                }
            };

            // populate from the settings
            radio.PopulateRadioGroupFromSettings();

            // update local settings as values change
            radio.RadioGroup.CheckedChange += (sender, e) =>
            {
                radio.PopulateSettingsFromRadioGroup();
            };

            return view;
        }

        void RefreshDisplayOptions()
        {
            // Replaces the rows with a fresh query for the same category, so options the
            // configuration has just hidden or shown are dropped or added.
            results = config.GetDisplayOptions(displayMode);
        }
    }
}
