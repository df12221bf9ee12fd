/*
 * Runs actions the user can take on a listing, each usually followed by an analytics event.
 * Navigate opens turn-by-turn directions. The async CallListingAgent collects the agents' phone
 * numbers and either shows a picker or displays the numbers as text. The picker path goes through
 * CallListingAgents into the string overload, which dials the number. AddNote and CreateReport
 * redirect to fragments with a bundle stored under a shared data key. DownloadPlatMap reuses a
 * cached PDF when one exists and downloads it otherwise.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace ZENDENIX.Mobile.Droid
{
    public static class PropertyActionHelper
    {
        public static void Navigate(GeoPointModel sourceLocation, GeoPointModel destinationLocation, string address)
        {
            // Without a destination, only a warning toast is shown and no navigation is attempted.
            if (destinationLocation == null)
            {
                ApplicationContext.Activity.NotificationDialogBuilder().Warning(Resource.String.invalid_property_location, ToastLength.Short);
                return;
            }

            // TryOpenNavigation returning false means no app could open the route, so the user
            // gets a toast instead.
            if (!GeoHelper.TryOpenNavigation(sourceLocation, destinationLocation, address))
            {
                ApplicationContext.Activity.NotificationDialogBuilder().Warning(ApplicationContext.Activity.Resources.GetString(Resource.String.device_no_navigation_available), ToastLength.Short);
            }
        }

        /// <summary>
        /// The agents are fetched on a background task while WaitForTask shows a progress message
        /// and handles errors. The dialog work is then moved back to the UI thread with RunOnUi.
        /// </summary>
        public static void CallListingAgent(PropertySearchResultView property, string source)
        {
            var cts = new System.Threading.CancellationTokenSource();
            var activity = ApplicationContext.Activity;
            activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
            {
                var listingAgents = await DataSdk.Properties.GetListingAgentsAsync(property.PropertyId, property.OrgId, property.ListingId, System.Threading.CancellationToken.None);

                activity.RunOnUi(() =>
                {
                    if (listingAgents != null && listingAgents.Any())
                    {
                        // Phone fields are gathered field by field across all agents, with mobile
                        // numbers first. Empty values are dropped, and Distinct keeps only the
                        // first copy of a repeated number, so the list order follows the field
                        // order.
                        var phoneNums = listingAgents.Select(l => l.AgentMobilePhone)
                                              .Concat(listingAgents.Select(l => l.AgentOfficePhone))
                                              .Concat(listingAgents.Select(l => l.AgentPhone))
                                              .Concat(listingAgents.Select(l => l.OfficePhone))
                                              .Concat(listingAgents.Select(l => l.Phone))
                                              .Concat(listingAgents.Select(l => l.PhoneNumber))
                                              .Where(pn => !string.IsNullOrEmpty(pn))
                                              .Distinct()
                                              .ToList();

                        // When the device can place calls, the user picks a number to dial;
                        // otherwise the numbers are only shown as formatted text.
                        if (CallHelper.IsCallAvailable)
                        {
                            CallListingAgents(phoneNums, source);
                        }
                        else
                        {
                            activity.CustomDialogBuilder().Show(new NotificationArgs
                            {
                                HidePositiveButton = true,
                                NegativeButtonText = "Close",
                                Message = phoneNums.Count == 1 ? $"You can call the Listing Agent at {phoneNums.First().AsFormattedPhoneNumber()}" : $"You can call the Listing Agent at one of the following phone numbers: {phoneNums.Select(pn => pn.AsFormattedPhoneNumber()).Join(", ")}",
								ImageResourceId = Resource.Drawable.phone
							});
                        }
                    }
                    else
                    {
                        // Shown when the lookup returns null or no agents; the numbers list is
                        // never built in that case.
                        activity.CustomDialogBuilder().Show(new NotificationArgs
                        {
                            HideNegativeButton = true,
                            Message = "No Listing Agent phone number is available",
							ImageResourceId = Resource.Drawable.phone
						});
                    }
                });
            }, cts.Token)), "Retrieving listing agent phone numbers...", "Error retrieving listing agent phone numbers", null, cts);

			// This event is logged right after the task is handed to WaitForTask, without waiting
			// for the lookup to finish.
			ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Row More Agent Called"));
        }

		/// <summary>
		/// Dials the number and logs an "Agent Called" event whose attributes may hold null values
		/// when the optional arguments are omitted.
		/// </summary>
		public static void CallListingAgent(string phoneNumber, string source = null, string listingOfficeName = null, string listingSource = null)
		{
			CallHelper.Call(phoneNumber);

			ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent()
			{
				Action = "Agent Called",
				Attributes = new System.Collections.Generic.Dictionary<string, string>
				{
					{ "Source", source},
					{ "Listing Office Name", listingOfficeName },
					{ "Listing Source", listingSource }
				}
			});
		}

        /// <summary>
        /// Builds a list dialog from the CallAgentList layout; choosing an item closes the dialog
        /// and calls that number.
        /// </summary>
        public static void CallListingAgents(List<string> phoneNumbers, string source, string listingOfficeName = null, string listingSource = null)
        {
            var dialogView = ApplicationContext.Activity.LayoutInflater.Inflate(Resource.Layout.CallAgentList, null);
            var args = new NotificationArgs
            {
                Title = "Pick the number to call",
                ImageResourceId = Resource.Drawable.ic_callphone,
                MessageContentView = dialogView,
                HidePositiveButton = true
            };

            var agentPhoneNumbersInputView = dialogView.FindViewById<ListView>(Resource.Id.listview);

            agentPhoneNumbersInputView.Adapter = new Adapters.PhoneCallAdapter(Resource.Layout.CallAgentListItem, phoneNumbers);

            // a.Position indexes phoneNumbers directly, so the adapter must show the numbers in
            // the same order as the list.
            agentPhoneNumbersInputView.ItemClick += (s, a) =>
            {
                try
                {
                    // The dialog is dismissed before dialing. Any failure in these two steps is
                    // rethrown as a ForensicsException that wraps the original.
                    args.CustomDialogListener.Dismiss();

                    CallListingAgent(phoneNumbers[a.Position], source, listingOfficeName, listingSource);
                }
                catch (Exception ex)
                {
                    throw new ForensicsException("PropertyActionHelper CallListingAgents Click Phone Item Click Crash", ex);
                }
            };

            ApplicationContext.Activity.CustomDialogBuilder().Show(args);
        }

        public static void AddNote(PropertySearchResultView property, string source)
        {
            var nc = NavigationContext.Default();
            // NoteListFragment and ReportListFragment both receive their property and source
            // through this "zendenix:fragment_data" key.
            nc.Data.PutObject("zendenix:fragment_data", new NoteReportListFragmentBundle { Property = property, Source = source });
            NavigationHelper.Redirect<NoteListFragment>(nc);

            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Row More Notes Viewed"));
        }

        public static void CreateReport(PropertySearchResultView property, string source)
        {
            // Unlike AddNote, this redirect uses a fade transition.
            var nc = NavigationContext.Default(CommonEnums.FragmentTransitionStyle.Fade);
            nc.Data.PutObject("zendenix:fragment_data", new NoteReportListFragmentBundle { Property = property, Source = source });
            NavigationHelper.Redirect<ReportListFragment>(nc);

            ServiceLocator.Get<IAnalyticsService>().Event(new AnalyticsEvent("Property Row More Reports Viewed"));
        }

        public static void DownloadPlatMap(string propertyAddress, String platMapUrl)
        {
            // The cache file name comes from the address, e.g. "123 Main St" gives "plat-123 Main
            // St.pdf", so one address maps to one cached file.
            var platFilename = $"plat-{propertyAddress}.pdf";
            var platFile = ContentHelper.GetFile(DirectoryCatalog.Current.FileCacheDirectory, platFilename);

            // Only a missing file triggers a download; an existing file is opened as it is, with a
            // message if no PDF viewer is found.
            if (!platFile.Exists())
            {
                ContentHelper.DownloadAndOpenUri(Android.Net.Uri.Parse(platMapUrl), platFilename, CommonEnums.HttpAcceptValue.Pdf, false);
            }
            else
            {
                ContentHelper.OpenFile(platFile, "No PDF viewer was found.  Unable to view plat map.");
            }
        }

    }
}
