using System;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    public static class SessionHelper
	{
		static TimeSpan delayTimeSpan = TimeSpan.FromMinutes(30);
        static System.Threading.Timer timer;

        public static void Resume()
        {
			// The old timer is disposed, so sequential Resume calls never leave two timers
			// running.
			if (timer != null)
				timer.Dispose();

            // The first tick runs at once, then every 30 minutes.
            timer = new System.Threading.Timer((e) =>
            {
                TryLogUsage();
            },
            null,
            TimeSpan.Zero,
            delayTimeSpan); // wait 30 minutes in the interval, if the application doesn't restart for 30 minutes after calling this method, it will log the session again
        }

        static void TryLogUsage()
        {
            DateTime? lastSessionLogDate = AuthContext.Settings.LastSessionLogDate;
            if(lastSessionLogDate.HasValue)
                lastSessionLogDate = DateTime.SpecifyKind(lastSessionLogDate.Value, DateTimeKind.Utc);
            
			// True when nothing was logged before. For example, last log 10:00 UTC and a tick at
			// 10:31 gives 31 minutes, which exceeds 30.
			bool delayenough = !lastSessionLogDate.HasValue || TimeSpan.FromTicks((DateTime.UtcNow - lastSessionLogDate)?.Ticks ?? 0) > delayTimeSpan;
            // Compares only the day of the month in UTC. A log at 23:50 and a tick at 00:10 logs
            // again even within 30 minutes.
            bool logActiveUser = lastSessionLogDate.HasValue && DateTime.UtcNow.Day != lastSessionLogDate.Value.Day;

            // Every 30 minutes while the application is still open, log a user session event so
            // we know the user is still active
            if (delayenough || logActiveUser)
            {
                Task.Run(async () =>
                {
                    // Update the log date synchronously so we don't have a bug where this could be called multiple times during the increment
                    UpdateLogDate();

                    if(!AuthContext.IsAccessTokenExpired)
                        await DataSdk.Usage.LogSessionEventAsync(); // don't care if this finishes (future jobs will run)
                })
                    .LogExceptions(); // we don't care about this error, log it to statistics and swallow it
            }
        }

		public static void Pause()
        {
			if (timer != null)
				timer.Dispose();

            // Saving the time on pause means a resume within 30 minutes on the same day does not
            // log again.
            UpdateLogDate();
        }

        static void UpdateLogDate()
        {
			var userSettings = AuthContext.Settings;
			userSettings.LastSessionLogDate = DateTime.UtcNow;
            userSettings.SaveClientSettings();
        }
	}
}
