/*
 * Runs as an Android background service that polls pending reports and announces their status
 * changes. Callers add ReportStatusSummary entries to the static list exposed through Reports.
 * StartTimer repeats a check that fetches each entry's report, publishes a
 * ReportStatusChangedMessage and drops the entry once it reaches a handled status. The loop starts
 * from OnStartCommand or from a ServiceControlMessage with Restart set, and each start cancels the
 * previous loop's token. When no entry with a report remains, the service stops itself; OnDestroy
 * cancels the loop, disposes subscriptions and clears IsRunning.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using ZENDENIX.Mobile.Shared;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using ZENDENIX.Mobile.Shared.Sdk;
using System.Linq;

namespace ZENDENIX.Mobile.Droid
{
    [Service(Exported=false)]
	public class ReportPollingService : ServiceBase
	{
        private CancellationTokenSource tokenSource;

		/// <summary>
		/// Static, so pending entries outlive any one service instance; background tasks remove
		/// entries as they finish.
		/// </summary>
		private static List<ReportStatusSummary> reports = new List<ReportStatusSummary>();
        private readonly ITinyMessengerHub messageHub;
			
		/// <summary>
		/// Set true in the constructor and false in OnDestroy.
		/// </summary>
		public static bool IsRunning { get; set; }

        protected SubscriptionList Subscriptions { get; set; }

		public ReportPollingService () : base()
		{
			Subscriptions = new SubscriptionList();
            messageHub = ServiceLocator.Get<ITinyMessengerHub>();           

            // The filter passes only control messages whose Service is ReportPollingService, so
            // messages meant for other services never reach ServiceControl.
            Subscriptions.Add (ServiceLocator.Get<ITinyMessengerHub>().Subscribe<GenericTinyMessage<ServiceControlMessage>>(
                m => ServiceControl(m.Content),
                m => m.Content.Service == ServiceType.ReportPollingService));
           

            IsRunning = true;
		}
        
        public override IBinder OnBind(Intent intent)
        {
			return new GenericServiceBinder<ReportPollingService>(this);
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {        

            Log.Log(LogLevel.Info, "Report polling background service is starting.");

            StartTimer();

            // Sticky asks Android to recreate the service if its process is killed.
            return StartCommandResult.Sticky;
        }

        internal void ServiceControl(ServiceControlMessage message)
        {
            // Messages with Restart false are ignored.
            if (message.Restart)
            {
                StartTimer();
            }
        }
			
        internal void StartTimer() 
        {
            // Cancels the token given to the previous repeat loop before a new source replaces it.
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }

            tokenSource = new CancellationTokenSource ();
            // The polling interval below is at least 15 seconds: a setting of 5 polls every 15
            // seconds, a setting of 60 every 60.
            var settings = AuthContext.Settings;
			var logService = ServiceLocator.Get<ILoggingService>();
			
			//Check for reports every n seconds, where n is specified by report status polling frequency.
            TaskActions.Repeat(Task.Factory, Number.Seconds(Math.Max(settings.ReportStatusPollingFrequencyInSeconds, 15)), () => {

                
                // Works on a copy taken in reverse list order, so removals from reports during
                // this pass do not disturb the loop; entries without a Report are skipped.
                var reportStatuses = reports.Where(r => r.Report != null)
                    .Reverse()
                    .ToList();

                logService.Log(LogLevel.Info, String.Format("Checking {0} pending reports...",reportStatuses.Count));

                if (reportStatuses.Any())
                {
                    foreach(var reportStatus in reportStatuses)
                    {
                        //Fire-and-forget a task so we can process report status concurrently
                        TaskActionsDroid.LogExceptions(Task.Run(async () => 
                        {
                            
                            try
                            {
								// Each entry is fetched in its own task, so several requests can
								// be in flight at once and finish in any order.
								var report = await DataSdk.Reports.GetReportAsync(reportStatus.Report.ReportId);

                                if (report != null)
                                {
									// The fetched report replaces the stored one so listeners
									// receive its latest status.
									reportStatus.Report = report; 

									logService.Log(LogLevel.Info, "Pending report status: " + reportStatus.Report.ReportStatus);

									switch (reportStatus.Report.ReportStatus)
									{
                                        // These outcomes also play the completion sound before the
                                        // status is published and the entry is dropped.
                                        case ReportStatus.Generated:
										case ReportStatus.OverUsageLimitCompleted:
                                        case ReportStatus.Canceled:
                                        case ReportStatus.OverReportLimit:
											RingDoorbell();
											OnReportStatusChanged(reportStatus);
											reports.Remove (reportStatus);
										break;
										// These statuses are published and removed without a
										// sound.
										case ReportStatus.InProgress:										
										case ReportStatus.ErrorOccurredWhileGenerating:
											OnReportStatusChanged(reportStatus);
											reports.Remove (reportStatus);
										break;
										// Any other status keeps the entry for the next pass.
										default:
										break;
									}
                                }
                            }
                            catch
                            {
                                // A failed fetch only shows a toast; the entry stays in reports
                                // and is checked again on the next pass.
                                TaskActionsDroid.ToastError("Unable to check report status");
                            }
                        }));

                    }
                }
				else
				{
					//Nothing left to do. Shut and wait for next push message.
					StopSelf();
				}

            }, tokenSource.Token);

        }


        void RingDoorbell()
        {
            AudioHelper.PlayResource(Resource.Raw.report_complete, null);
        }

        protected void OnReportStatusChanged(ReportStatusSummary e)
        {
            messageHub.PublishAsync(new ReportStatusChangedMessage(this, e));
        }

        public override void OnDestroy()
        {
            Log.Log(LogLevel.Info, "Report polling background service is stopping.");

            if (Subscriptions != null)
                Subscriptions.Dispose();
            
            // Cancels the repeat loop's token as the service goes away.
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }

			IsRunning = false;
        }

		/// <summary>
		/// Returns the static list itself, not a copy, so callers add pending reports directly to
		/// it.
		/// </summary>
		public static List<ReportStatusSummary> Reports { get { return reports; }}

	}
}
