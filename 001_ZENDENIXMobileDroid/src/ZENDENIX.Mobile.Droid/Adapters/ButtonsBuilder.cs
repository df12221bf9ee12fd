/*
 * Wires up and refreshes the property-details footer buttons (directions, call, notes, reports,
 * saved) inside a given footer view. The constructor finds the buttons, attaches click handlers
 * that act on the property and full details in the bundle, then calls UpdateButtons to set
 * visibility, icons, counts and themes. UpdateButtons runs again after a save toggle finishes, so
 * the heart icon reflects the new state. Dispose drops the bundle, footer and holder references; a
 * save callback that arrives after that returns early.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content.PM;
using Android.Text;
using Android.Views;
using Android.Widget;

using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Holds the bundle and looked-up button views for the whole footer's lifetime; UpdateButtons
    /// reads bundle.Data each time it runs.
    /// </summary>
    public class ButtonsBuilder
    {
        private PropertyDetailsAdapterBundle bundle;
        private View footerView;

        /// <summary>
        /// Each button is looked up once in the constructor and kept here, so later updates skip
        /// FindViewById.
        /// </summary>
        private ButtonViewHolder viewHolder;

        /// <summary>
        /// Represents a footer buttons builder that creates buttons according the property.
        /// </summary>
        /// <param name="bundle">Property details bundle.</param>
        /// <param name="footerView">Footer view.</param>
        /// <param name="scrollToTop">Scroll to top.</param>
        /// <param name="isOverlay">Is overlay.</param>
        public ButtonsBuilder(PropertyDetailsAdapterBundle bundle, View footerView, Action scrollToTop, bool isOverlay = false)
        { 
            this.bundle = bundle;
            this.footerView = footerView;

            viewHolder = new ButtonViewHolder {
                Directions = footerView.FindViewById<DrawableButton>(Resource.Id.scroll_footer_directions_button),
                CallAgent = footerView.FindViewById<DrawableButton>(Resource.Id.scroll_footer_call_button),
                Notes = footerView.FindViewById<DrawableButton>(Resource.Id.scroll_footer_notes_button),
                Reports = footerView.FindViewById<DrawableButton>(Resource.Id.scroll_footer_reports_button),
                Saved = footerView.FindViewById<CachedImageView>(Resource.Id.scroll_footer_saved_button)
            };

            // Handlers are attached before the first UpdateButtons pass, and the footer is made
            // visible only after both have run.
            SetupEvents(scrollToTop);
            UpdateButtons();

            footerView.Visibility = ViewStates.Visible;
        }


        private void SetupEvents(Action scrollToTop)
        {
            // Cache property.
            var property = bundle.Data.Property;

            // Property, full details and the phone list below are captured once here, so the
            // handlers use these setup-time values, while UpdateButtons recomputes the phone list
            // on each call.
            var fullDetails = bundle.Data.FullDetails;

            // Cache phonenumbers.
            var phoneNumbers = fullDetails?.ListingDetails?.CallablePhoneNumbers() ?? new List<string>();

            // When scroll button is clicked, we scroll to toh.
            footerView.FindViewById<ViewGroup>(Resource.Id.scroll_footer_images_layout).Click += delegate {
                scrollToTop();
            };

            // When directions button is clicked, we get the current location and draw.
            viewHolder.Directions.Click += delegate {
                // Passing true asks GpsHelper for the current location; when it returns null the
                // tap does nothing.
                var currentLocation = GpsHelper.GetCurrentLocation(true);

                if(currentLocation != null) {
                    PropertyActionHelper.Navigate(currentLocation, property.Centroid, property.StreetAddress);
                }
            };

            // When call button is clicked, we call the listing agents.
            viewHolder.CallAgent.Click += delegate {
                // With several callable numbers the multi-agent call path is used; with exactly
                // one, that number is dialled; with none, the tap does nothing.
                if(phoneNumbers.Count > 1) {
                    PropertyActionHelper.CallListingAgents(phoneNumbers, "Property Details", fullDetails.ListingDetails.ListingAgencyName, fullDetails.ListingDetails.ListingSource);
                } else if(phoneNumbers.Count == 1) {
                    PropertyActionHelper.CallListingAgent(phoneNumbers.First(), "Property Details", fullDetails.ListingDetails.ListingAgencyName, fullDetails.ListingDetails.ListingSource);
                }
            };

            // When the notes button is clicked, we redirect the note list.
            viewHolder.Notes.Click += delegate(object sender, EventArgs e) {
                // Notes always open the note list, passing the property, its mode and the
                // "Property Details" source under the keys the fragment reads.
                var context = NavigationContext.Default();

                context.Data.PutObject("zendenix:fragment_data", new NoteReportListFragmentBundle {
                    Property = property,
                    Source = "Property Details"
                });
                context.Data.PutEnum("zendenix:property_mode", property.PropertyMode);

                NavigationHelper.Redirect<NoteListFragment>(context);
            };


            // When the reports button is clicked, we redirect the report list.
            viewHolder.Reports.Click += delegate {
                // When the full details report at least one report, the report list opens; when
                // the count is zero, a new report is started instead.
                if(fullDetails.ReportsCount > 0) {
                    var context = NavigationContext.Default();

                    context.Data.PutObject("zendenix:fragment_data", new NoteReportListFragmentBundle {
                        Property = property
                    });
                    context.Data.PutEnum("zendenix:property_mode", property.PropertyMode);

                    NavigationHelper.Redirect<ReportListFragment>(context);
                } else {
                    ReportHelper.CreateReport(property, source: "Property Details");
                }
            };


            // When the save button is clicked, we toggle the saved state of the property.
            viewHolder.Saved.Click += delegate {
                var activity = ApplicationContext.Activity;

                // The heart is disabled while the toggle runs, so repeated taps cannot start
                // overlapping requests.
                viewHolder.Saved.Enabled = false;

                SavedHelper.ToggleProperty(property, result => {
                    // Dispose sets bundle to null, so a result that arrives after disposal is
                    // ignored.
                    if(bundle == null) {
                        return;
                    }

                    // Copies the saved flag and user display name from the result onto the shared
                    // property object before the UI refresh reads them.
                    property.IsSaved = property.IsSaved = result.IsSaved;
                    property.CustomName = property.CustomName = result.UserDisplayName;

                    // UI work is posted to the UI thread: the details fragment's action bar is
                    // refreshed if it is current, then the buttons are redrawn and the heart
                    // re-enabled.
                    activity.RunOnUi(() => {
                        // If the fragment is the property details, we notify the action bar to update.
                        if(NavigationHelper.CurrentFragment is PropertyDetailsFragment) {
                            (NavigationHelper.CurrentFragment as PropertyDetailsFragment).UpdateActionBarView();
                        }

                        UpdateButtons();
                        viewHolder.Saved.Enabled = true;
                    });
                }, null, activity.RunOnUiAction(() => {
                    // This last callback, wrapped by RunOnUiAction, re-enables the heart only if
                    // the holder has not been cleared by Dispose.
                    if(viewHolder?.Saved != null) {
                        viewHolder.Saved.Enabled = true;
                    }
                }), "Property Details");
            };
        }

        /// <summary>
        /// Can be called repeatedly; it recomputes every button's state from the bundle's current
        /// data.
        /// </summary>
        public void UpdateButtons()
        {
            // Cache objects.
            var property = bundle.Data.Property;
            var fullDetails = bundle.Data.FullDetails;
            var isTablet = ScreenHelper.IsTablet;
            // Screen width is converted to dp for the 320 threshold used below for the note and
            // report icons.
            var screenWidth = ScreenHelper.PixelsToDp(ScreenHelper.GetDimensions().X);   

            // Set up the directoin visibility. We don't want to show this button in phones.
            viewHolder.Directions.Visibility = isTablet ? ViewStates.Visible : ViewStates.Gone;

            // Get the phone numbers.
            var phoneNumbers = fullDetails?.ListingDetails?.CallablePhoneNumbers() ?? new List<string>();

            // Initialize the call button.
            viewHolder.CallAgent.Disabled = !phoneNumbers.Any() || !CallHelper.IsCallAvailable;

            // Since call button is a 2-line button, we force the remove of the icon.
            if(!isTablet) {
                // On phones the call button loses its left icon to make room for its two-line
                // text.
                viewHolder.CallAgent.DrawableLeft = 0;
            }

            // On phones, when both counts have two or more digits (for example 12 notes and 15
            // reports), the call label is cut to "Call".
            if(!isTablet && fullDetails.NotesCount > 9 && fullDetails.ReportsCount > 9) {
                viewHolder.CallAgent.Text = "Call";
            }

            // Update layout backgrounds.
            viewHolder.Notes.SetBackgroundResource(fullDetails.NotesCount > 0 ? Resource.Drawable.bar_bg_white : Resource.Drawable.bar_bg_blue);

            // Update drawables.
            if(screenWidth > 320) {
                // Above 320 dp: zero notes show the light note icon on tablets and no icon on
                // phones; otherwise the count is shown, for example 3 notes gives "3". At 320 dp
                // or less the icon is removed.
                if(fullDetails.NotesCount == 0) {
                    viewHolder.Notes.DrawableLeft = isTablet ? Resource.Drawable.NoteLight : 0;
                } else {
                    viewHolder.Notes.CountTextLeft = fullDetails.NotesCount.ToString();
                }
            } else {
                viewHolder.Notes.DrawableLeft = 0;
            }

            // Zero notes uses the white-blue theme; one or more uses white-green, matching the
            // background chosen above.
            viewHolder.Notes.Theme = fullDetails.NotesCount == 0 ? DrawableButton.DrawableButtonTheme.WhiteBlue : DrawableButton.DrawableButtonTheme.WhiteGreen;

            // Update layout backgrounds.
            viewHolder.Reports.SetBackgroundResource(fullDetails.ReportsCount > 0 ? Resource.Drawable.bar_bg_white : Resource.Drawable.bar_bg_blue );

            // Update drawables.
            if(screenWidth > 320) {
                if(fullDetails.ReportsCount == 0) {
                    viewHolder.Reports.DrawableLeft = isTablet ? Resource.Drawable.ReportsLight : 0;
                } else {
                    viewHolder.Reports.CountTextLeft = fullDetails.ReportsCount.ToString();
                }
            } else {
                viewHolder.Reports.DrawableLeft = 0;
            }

            viewHolder.Reports.Theme = fullDetails.ReportsCount == 0 ? DrawableButton.DrawableButtonTheme.WhiteBlue : DrawableButton.DrawableButtonTheme.WhiteGreen;

            // Update saved button.
            viewHolder.Saved.SetImageResource(property.IsSaved ? Resource.Drawable.heart_blue_fill : Resource.Drawable.heart_blue);
            // The heart is shown only for properties with a positive PropertyId.
            viewHolder.Saved.Visibility = property.PropertyId > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Disposes all the content.
        /// </summary>
        public void Dispose()
        {
            // After this, UpdateButtons should not be called, since it reads bundle.Data and the
            // view holder.
            bundle = null;
            footerView = null;
            viewHolder = null;
        }

        /// <summary>
        /// Plain container for the five footer views, filled once in the constructor.
        /// </summary>
        private class ButtonViewHolder
        {
            public DrawableButton Directions {
                get; set;
            }

            public DrawableButton CallAgent {
                get; set;
            }

            public DrawableButton Notes {
                get; set;
            }

            public DrawableButton Reports {
                get; set;
            }

            public CachedImageView Saved {
                get; set;
            }
        }
    }
}
