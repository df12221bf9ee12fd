using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Runs, once, the data upgrades registered for the builds newer than the last build the app ran as.
    /// </summary>
    public class AppDataUpdateService : IAppDataUpdateService
    {
        /// <summary>Key under which the last build number is kept through ISettingsService.</summary>
        public const string LastBuildNumberKey = "ZENDENIX.Mobile.Shared.AppDataUpdateService.LastBuildNumber";

        private readonly ISettingsService settingsService;
        private readonly ILoggingService loggingService;
        private readonly SortedDictionary<int, List<Action>> handlers = new SortedDictionary<int, List<Action>>();
        private readonly object sync = new object();

        public AppDataUpdateService(ISettingsService settingsService, ILoggingService loggingService = null)
        {
            this.settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            this.loggingService = loggingService;
        }

        public void RegisterUpdateHandler(int forBuildNumber, Action handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            lock (sync)
            {
                if (!handlers.TryGetValue(forBuildNumber, out var list))
                {
                    list = new List<Action>();
                    handlers[forBuildNumber] = list;
                }
                list.Add(handler);
            }
        }

        /// <summary>
        /// Runs the handlers registered for builds after the last stored build number (0 when none is stored), up to and including
        /// <paramref name="currentBuildNumber"/>, in build order, then stores <paramref name="currentBuildNumber"/>.
        /// </summary>
        public void UpdateToBuildNumber(int currentBuildNumber)
        {
            lock (sync)
            {
                var storedBuildNumber = settingsService.Get<int?>(LastBuildNumberKey);
                var lastBuildNumber = storedBuildNumber ?? 0;

                if (lastBuildNumber < currentBuildNumber)
                {
                    var due = handlers.Where(h => h.Key > lastBuildNumber && h.Key <= currentBuildNumber).ToList();
                    foreach (var entry in due)
                    {
                        foreach (var handler in entry.Value)
                        {
                            try
                            {
                                handler();
                            }
                            catch (Exception exc)
                            {
                                loggingService?.Log(exc, "Data update for build {0} failed", entry.Key);
                            }
                        }
                    }
                }

                if (storedBuildNumber != currentBuildNumber)
                {
                    settingsService.Save(LastBuildNumberKey, currentBuildNumber);
                }
            }
        }
    }
}
