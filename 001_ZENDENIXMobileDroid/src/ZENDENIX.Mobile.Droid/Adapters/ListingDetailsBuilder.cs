/*
 * Builds the listing-agent details panel for a property screen: Create inflates the layout, wires
 * click handlers, and fills the text views from the listing's details. SetupEvents and Populate
 * both look up views by the same resource ids on the one inflated view. Populate decides which
 * rows show; SetupEvents attaches call, email, link and expand handlers to those views whether or
 * not they end up hidden. Phone rows are deduplicated so that one number listed under several
 * fields appears once. Long agent remarks are cut to MAX_LENGTH characters and toggle between
 * collapsed and full text on tap.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    public static class ListingDetailsBuilder
    {
        /// <summary>
        /// Number of remark characters shown while collapsed. Populate uses it to truncate, and
        /// SetupEvents uses it to decide both whether to add the toggle and which state to switch
        /// to.
        /// </summary>
        private const int MAX_LENGTH = 250;
        /// <summary>
        /// HTML suffix put after truncated remarks. It begins with an ellipsis so the cut text
        /// reads as continuing.
        /// </summary>
        private static string ViewMore = $"... <font color='#3876bf'><b>View More</b></font>";
        /// <summary>
        /// HTML suffix put after the full remarks when expanded, offering to collapse them again.
        /// </summary>
        private static string ViewLess = $" <font color='#3876bf'><b>View Less</b></font>";

        /// <summary>
        /// Inflates the layout with no parent, so the caller must add the returned view to a
        /// container. Handlers are attached before the fields are filled. Neither step depends on
        /// the other's results, because each looks up its own views by id.
        /// </summary>
        public static View Create(PropertyDetailsAdapterBundle bundle)
        {
            var context = ApplicationContext.Activity;
            var view = ((LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.ListingDetailsItem, null);

            var listingDetails = bundle.Data.FullDetails.ListingDetails;

            SetupEvents(view, bundle, listingDetails);
            Populate(view, listingDetails);

            return view;
        }

        /// <summary>
        /// Attaches every interactive behaviour to the inflated view. Each lambda captures
        /// listingDetails, so later changes to it (such as the URL prefix below) are seen by the
        /// next click.
        /// </summary>
        private static void SetupEvents(View view, PropertyDetailsAdapterBundle bundle, ListingDetailsViewModel listingDetails)
        {
            var property = bundle.Data.Property;
            var callAgentIcon = view.FindViewById<TextView>(Resource.Id.callAgentIcon);
            var listingAgentPhone = view.FindViewById<TextView>(Resource.Id.listingAgentPhoneValue);
            var listingAgentAgentPhone = view.FindViewById<TextView>(Resource.Id.listingAgentAgentPhoneValue);
            var listingAgentMobilePhone = view.FindViewById<TextView>(Resource.Id.listingAgentMobilePhoneValue);
            var listingAgentAgentOfficePhone = view.FindViewById<TextView>(Resource.Id.listingAgentAgentOfficePhoneValue);
            var listingAgentOfficePhone = view.FindViewById<TextView>(Resource.Id.listingAgentOfficePhoneValue);
            var showingContactPhone = view.FindViewById<TextView>(Resource.Id.showingContactPhoneValue);
            var listingAgentEmail = view.FindViewById<TextView>(Resource.Id.listingAgentEmail);
            var listingAgencyUrl = view.FindViewById<TextView>(Resource.Id.listingAgencyUrl);
            var agentRemarks = view.FindViewById<TextView>(Resource.Id.agentRemarks);

            // Computed once here, so the call icon works from this snapshot of callable numbers
            // rather than rereading the details on each tap.
            var phones = listingDetails.CallablePhoneNumbers();
            if (phones.Any() && CallHelper.IsCallAvailable)
            {
                callAgentIcon.Click += (sender, e) =>
                {
                    // With several numbers, the multi-number call helper is used; with exactly
                    // one, it is dialled directly.
                    if (phones.Count > 1)
                    {
                        PropertyActionHelper.CallListingAgents(phones, "Property Details", listingDetails.ListingAgencyName, listingDetails.ListingSource);
                    }
                    else
                    {
                        PropertyActionHelper.CallListingAgent(phones.First(), "Property Details", listingDetails.ListingAgencyName, listingDetails.ListingSource);
                    }
                };
            }
            else
            {
                //no numbers to call anyway
                callAgentIcon.Visibility = ViewStates.Gone;
            }

            // These handlers are added unconditionally. Rows that PopulatePhoneNumbers hides are
            // Gone and so cannot be tapped. The fax row gets no handler.
            listingAgentPhone.Click += (sender, e) => PropertyActionHelper.CallListingAgent(listingDetails.ListingAgentPhone, "Property Details", listingDetails.ListingAgencyName, listingDetails.ListingSource);
            listingAgentAgentPhone.Click += (sender, e) => PropertyActionHelper.CallListingAgent(listingDetails.ListingAgentAgentPhone, "Property Details", listingDetails.ListingAgencyName, listingDetails.ListingSource);
            listingAgentMobilePhone.Click += (sender, e) => PropertyActionHelper.CallListingAgent(listingDetails.ListingAgentMobilePhone, "Property Details", listingDetails.ListingAgencyName, listingDetails.ListingSource);
            listingAgentAgentOfficePhone.Click += (sender, e) => PropertyActionHelper.CallListingAgent(listingDetails.ListingAgentAgentOfficePhone, "Property Details", listingDetails.ListingAgencyName, listingDetails.ListingSource);
            listingAgentOfficePhone.Click += (sender, e) => PropertyActionHelper.CallListingAgent(listingDetails.ListingAgentOfficePhone, "Property Details", listingDetails.ListingAgencyName, listingDetails.ListingSource);
            showingContactPhone.Click += (sender, e) => PropertyActionHelper.CallListingAgent(listingDetails.ShowingContactPhone, "Property Details", listingDetails.ListingAgencyName, listingDetails.ListingSource);

            // The email handler is only wired when an address exists. Populate hides the email row
            // in the same case.
            if (!string.IsNullOrEmpty(listingDetails.ListingAgentEmail))
            {
                listingAgentEmail.Click += (sender, e) =>
                {
                    // Passes the agent's address as the only recipient, along with the property's
                    // street address and an empty string.
                    var intent = IntentHelper.CreateEmailIntent(new[] { listingDetails.ListingAgentEmail}, property.StreetAddress, string.Empty);
                    // If no app accepts the intent, a short warning toast is shown instead of
                    // failing silently.
                    if (!ApplicationContext.Activity.TryLaunchIntent(intent))
                    {
                        ApplicationContext.Activity.NotificationDialogBuilder()
                        .Warning(ApplicationContext.Activity.Resources.GetString(Resource.String.common_error_any_email), ToastLength.Short);
                    }
                };
            }

            if (!string.IsNullOrEmpty(listingDetails.ListingAgencyUrl))
            {
                listingAgencyUrl.Click += (sender, e) =>
                {
                    if (listingDetails.ListingAgencyUrl.IndexOf("http") == -1)
                    {
                        listingDetails.ListingAgencyUrl = $"http://{listingDetails.ListingAgencyUrl}";
                    }
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(listingDetails.ListingAgencyUrl));
                    ApplicationContext.Activity.TryLaunchIntent(intent);
                };
            }

            // The toggle is only wired when the remarks are long enough for Populate to have
            // truncated them.
            if (!string.IsNullOrEmpty(listingDetails.ListingAgentRemarks) && listingDetails.ListingAgentRemarks.Length > MAX_LENGTH)
            {
                agentRemarks.Click += (sender, e) =>
                {
                    // The current state is read from the displayed plain text. The rendered text
                    // contains none of the markup characters of ViewMore. As a result, the
                    // collapsed text (label, MAX_LENGTH characters and the rendered link) stays
                    // within MAX_LENGTH plus ViewMore.Length, and a click expands to the full
                    // remarks with ViewLess. Longer displayed text is treated as expanded and cut
                    // back to the collapsed form.
                    agentRemarks.TextFormatted =
                        $"<b>Agent Remarks:</b> {(agentRemarks.Text.Length <= MAX_LENGTH + ViewMore.Length 
                            ? listingDetails.ListingAgentRemarks + ViewLess 
                            : listingDetails.ListingAgentRemarks.Substring(0, MAX_LENGTH) + ViewMore)}".ToHtml();
                };
            }
        }

        /// <summary>
        /// Fills each field from the view model. Optional fields hide their view or row when empty
        /// instead of showing a blank value.
        /// </summary>
        private static void Populate(View view, ListingDetailsViewModel listingDetails)
        {
            view.FindViewById<TextView>(Resource.Id.listingAgentName).SetKeyValue("Agent:", listingDetails.ListingAgentName, true);
            PopulatePhoneNumbers(view, listingDetails);

            // An empty email hides the parent layout of the text view, so the whole row goes away
            // rather than just the value.
            if (!string.IsNullOrEmpty(listingDetails.ListingAgentEmail))
            {
                view.FindViewById<TextView>(Resource.Id.listingAgentEmail).Text = listingDetails.ListingAgentEmail;
            }
            else
            {
                (view.FindViewById<TextView>(Resource.Id.listingAgentEmail).Parent as ViewGroup).Visibility = ViewStates.Gone;
            }

            view.FindViewById<TextView>(Resource.Id.listingAgencyName).SetKeyValue("Office Name:", listingDetails.ListingAgencyName, true);
            view.FindViewById<TextView>(Resource.Id.listingAgencyAddress).SetKeyValue("Office Address:", listingDetails.ListingAgencyAddress, true);

            // Unlike the email, an empty agency URL hides only its own text view.
            if (!string.IsNullOrEmpty(listingDetails.ListingAgencyUrl))
            {
                view.FindViewById<TextView>(Resource.Id.listingAgencyUrl).Text = listingDetails.ListingAgencyUrl;
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.listingAgencyUrl).Visibility = ViewStates.Gone;
            }

            view.FindViewById<TextView>(Resource.Id.showingInstructions).SetKeyValue("Showing Instructions:", listingDetails.ShowingInstructions, true);
            view.FindViewById<TextView>(Resource.Id.listingId).SetKeyValue("Listing ID:", listingDetails.ListingId, true);
            view.FindViewById<TextView>(Resource.Id.listingSource).SetKeyValue("Listing Source:", listingDetails.ListingSource, true);
            view.FindViewById<TextView>(Resource.Id.listingAgreement).SetKeyValue("Listing Agreement:", listingDetails.ListingAgreement, true);
            view.FindViewById<TextView>(Resource.Id.occupant).SetKeyValue("Occupant:", listingDetails.Occupant, true);
            view.FindViewById<TextView>(Resource.Id.potentialUse).SetKeyValue("Potential Use:", listingDetails.PotentialUse, true);
            view.FindViewById<TextView>(Resource.Id.presentUse).SetKeyValue("Present Use:", listingDetails.PresentUse, true);

            // Remarks of at most MAX_LENGTH characters are shown whole. Longer ones are cut to
            // exactly MAX_LENGTH characters plus ViewMore. Empty remarks leave the view as the
            // layout defines it.
            if (!string.IsNullOrEmpty(listingDetails.ListingAgentRemarks))
            {
                view.FindViewById<TextView>(Resource.Id.agentRemarks).TextFormatted =
                    $"<b>Agent Remarks:</b> {(listingDetails.ListingAgentRemarks.Length <= MAX_LENGTH ? listingDetails.ListingAgentRemarks : listingDetails.ListingAgentRemarks.Substring(0, MAX_LENGTH) + ViewMore)}".ToHtml();
            }

        }
        /// <summary>
        /// Decides which phone numbers are shown and lays out their rows. A number is shown only if
        /// it is non-empty and differs from particular earlier fields. For example, if
        /// ListingAgentPhone and ListingAgentAgentPhone are both "555-0100", only the first
        /// appears. Mobile and agent office are compared with the first two; the office phone is
        /// compared with those two and the agent office phone. Fax and showing contact are only
        /// checked for emptiness.
        /// </summary>
        private static void PopulatePhoneNumbers(View view, ListingDetailsViewModel listingDetails)
        {
            var listingAgentPhoneValue = view.FindViewById<TextView>(Resource.Id.listingAgentPhoneValue);
            var sep2 = view.FindViewById<TextView>(Resource.Id.sep2);
            var listingAgentAgentPhoneValue = view.FindViewById<TextView>(Resource.Id.listingAgentAgentPhoneValue);
            var listingAgentMobilePhoneValue = view.FindViewById<TextView>(Resource.Id.listingAgentMobilePhoneValue);
            var listingAgentAgentOfficePhoneValue = view.FindViewById<TextView>(Resource.Id.listingAgentAgentOfficePhoneValue);
            var listingAgentOfficePhoneValue = view.FindViewById<TextView>(Resource.Id.listingAgentOfficePhoneValue);
            var listingAgentFax = view.FindViewById<TextView>(Resource.Id.listingAgentFaxValue);
            var showingContactPhoneValue = view.FindViewById<TextView>(Resource.Id.showingContactPhoneValue);

            var listingAgentPhoneVisible = !string.IsNullOrEmpty(listingDetails.ListingAgentPhone);

            var listingAgentAgentPhoneVisible = !string.IsNullOrEmpty(listingDetails.ListingAgentAgentPhone) && listingDetails.ListingAgentPhone != listingDetails.ListingAgentAgentPhone;
            var listingAgentMobilePhoneVisible = !string.IsNullOrEmpty(listingDetails.ListingAgentMobilePhone) && listingDetails.ListingAgentPhone != listingDetails.ListingAgentMobilePhone && listingDetails.ListingAgentAgentPhone != listingDetails.ListingAgentMobilePhone;
            var listingAgentAgentOfficePhoneVisible = !string.IsNullOrEmpty(listingDetails.ListingAgentAgentOfficePhone) && listingDetails.ListingAgentPhone != listingDetails.ListingAgentAgentOfficePhone && listingDetails.ListingAgentAgentPhone != listingDetails.ListingAgentAgentOfficePhone;
            var listingAgentOfficePhoneVisible = !string.IsNullOrEmpty(listingDetails.ListingAgentOfficePhone) && listingDetails.ListingAgentPhone != listingDetails.ListingAgentOfficePhone && listingDetails.ListingAgentAgentPhone != listingDetails.ListingAgentOfficePhone && listingDetails.ListingAgentAgentOfficePhone != listingDetails.ListingAgentOfficePhone;
            var listingAgentFaxVisible = !string.IsNullOrEmpty(listingDetails.ListingAgentFax);
            var showingContactPhoneVisible = !string.IsNullOrEmpty(listingDetails.ShowingContactPhone);

            PopulatePhoneNumber(listingAgentPhoneValue, listingDetails.ListingAgentPhone, listingAgentPhoneVisible);
            PopulatePhoneNumber(listingAgentAgentPhoneValue, listingDetails.ListingAgentAgentPhone, listingAgentAgentPhoneVisible);
            (listingAgentPhoneValue.Parent as ViewGroup).Visibility = (listingAgentPhoneVisible || listingAgentAgentPhoneVisible ? ViewStates.Visible : ViewStates.Gone);
            // The separator between the two shared-row numbers appears only when both are shown.
            sep2.Visibility = listingAgentPhoneVisible && listingAgentAgentPhoneVisible ? ViewStates.Visible : ViewStates.Gone;
            PopulatePhoneNumber(listingAgentMobilePhoneValue, listingDetails.ListingAgentMobilePhone, listingAgentMobilePhoneVisible);
            PopulatePhoneNumber(listingAgentAgentOfficePhoneValue, listingDetails.ListingAgentAgentOfficePhone, listingAgentAgentOfficePhoneVisible);
            PopulatePhoneNumber(listingAgentOfficePhoneValue, listingDetails.ListingAgentOfficePhone, listingAgentOfficePhoneVisible);
            PopulatePhoneNumber(listingAgentFax, listingDetails.ListingAgentFax, listingAgentFaxVisible);
            PopulatePhoneNumber(showingContactPhoneValue, listingDetails.ShowingContactPhone, showingContactPhoneVisible);
        }

        /// <summary>
        /// Shows a number or hides its row. When calls are available the view is enabled so taps
        /// can reach the call handlers; otherwise the text is made selectable so the user can copy
        /// it.
        /// </summary>
        private static void PopulatePhoneNumber(TextView textView, string phoneNumber, bool visible)
        {
            if (visible)
            {
                textView.Text = phoneNumber;
                if (CallHelper.IsCallAvailable)
                {
                    textView.Enabled = true;
                }
                else
                {
                    textView.SetTextIsSelectable(true);
                }
            }
            else
            {
                //there is no number visible, so hide the whole row
                (textView.Parent as ViewGroup).Visibility = ViewStates.Gone;
            }
        }

    }
}
