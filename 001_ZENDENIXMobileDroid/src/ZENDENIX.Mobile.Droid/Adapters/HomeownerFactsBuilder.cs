/*
 * Builds the homeowner-facts view and wires its request-report button. A click sends a report
 * request for the bundled property on a background task shown with a progress message, then
 * answers the user with a dialog chosen from the server's reply.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using ZENDENIX.Mobile.Droid.Fragments;
using ZENDENIX.Mobile.Shared;
using System;
using System.Linq;
using System.Threading.Tasks;
using static Android.Resource;

namespace ZENDENIX.Mobile.Droid.Adapters
{
	public class HomeownerFactsBuilder
	{
		public View Create(PropertyDetailsFragmentBundle data)
		{
			// Inflated with no parent, so the caller must attach the returned view itself.
			var view = ((LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.view_homeowner_facts, null);
			SetupEvents(data, view);
			return view;
		}

		private void SetupEvents(PropertyDetailsFragmentBundle data, View view)
		{
			view.FindViewById<DrawableButton>(Resource.Id.buttonRequestReport).Click += (s, e) =>
			{
				var activity = ApplicationContext.Activity;
				activity.WaitForTask(TaskActionsDroid.LogExceptions(Task.Run(async () =>
				{
					// The reply is checked in order: a positive ReportId wins over the queued and
					// capped flags, and a non-null reply matching none of the three shows nothing.
					var request = data.Property.ToTenantReportRequestInputModel();
					var report = await DataSdk.Reports.RequestReportAsync(request);
					if (report != null)
					{
						if (report.ReportId > 0)
						{
							activity.NotificationDialogBuilder().Ok("Your report is generating.");
							// Only a report the server actually started is added to the local
							// queue, keyed by the id it returned.
							ReportHelper.AddToQueue(data.Property, null, request.ReportType, report.ReportId.Value);
						}
						else if (report.IsReportAlreadyQueued)
						{
							activity.NotificationDialogBuilder().Warning("You are running a similar report which will be delivered shortly. You can run a new report when it finishes.");
						}
						else if (report.IsReportFrequencyCapped)
						{
							activity.NotificationDialogBuilder().Warning("You have requested too many reports today.");
						}
					}
					else
					{
						// A null reply is turned into an exception carrying the user-facing text
						// rather than a dialog.
						throw new ArgumentException("There was an issue requesting a report from the server.  Please contact ZENDENIX support.");
					}
				})), "Submitting report request...", "Error submitting report request");
			};
		}
	}
}
