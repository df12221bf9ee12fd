using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The maintenance and app-update messages for this app: the current ones from the server, with the counters
    /// the app keeps on the device (how often a message is still to be shown or skipped) carried over from the saved list.
    /// </summary>
    public class SystemMessagesService : ISystemMessagesService
    {
        /// <summary>Key under which the messages are kept through ISettingsService.</summary>
        public const string SystemMessagesKey = "ZENDENIX.Mobile.Shared.SystemMessagesService.Messages";

        private readonly ISettingsService settingsService;

        public SystemMessagesService(ISettingsService settingsService)
        {
            this.settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        }

        /// <summary>
        /// The messages in effect now. When the server cannot be reached, the saved messages still in effect.
        /// </summary>
        public async Task<List<MaintenanceMessageView>> GetSystemMessagesAsync(MobileDevicePlatform platform, string appVersion)
        {
            var saved = GetSavedMessages();
            var contentDataService = ServiceLocator.Get<IContentDataService>();
            if (contentDataService == null)
            {
                return saved.Where(IsInEffect).ToList();
            }

            List<MaintenanceMessageViewModel> current;
            try
            {
                current = await contentDataService.GetMaintenanceMessagesAsync(platform, appVersion);
            }
            catch (Exception exc) when (!(exc is OperationCanceledException))
            {
                ServiceLocator.Get<ILoggingService>()?.Log(exc, "Unable to get the maintenance messages; using the saved ones");
                return saved.Where(IsInEffect).ToList();
            }

            var messages = new List<MaintenanceMessageView>();
            foreach (var model in (current ?? new List<MaintenanceMessageViewModel>()).Where(m => m != null))
            {
                var message = new MaintenanceMessageView(model);
                var previous = saved.FirstOrDefault(s => s.MessageId == message.MessageId);
                if (previous != null)
                {
                    message.ShowMessageCount = previous.ShowMessageCount;
                    message.SkipMessageCount = previous.SkipMessageCount;
                }

                if (IsInEffect(message))
                {
                    messages.Add(message);
                }
            }

            return messages;
        }

        /// <summary>
        /// Keeps the messages (with their counters) on the device.
        /// </summary>
        public void SaveSystemMessages(List<MaintenanceMessageView> list)
        {
            settingsService.Save(SystemMessagesKey, list ?? new List<MaintenanceMessageView>());
        }

        private List<MaintenanceMessageView> GetSavedMessages()
        {
            return (settingsService.Get(SystemMessagesKey, () => new List<MaintenanceMessageView>()) ?? new List<MaintenanceMessageView>())
                .Where(m => m != null)
                .ToList();
        }

        private static bool IsInEffect(MaintenanceMessageView message)
        {
            var now = DateTime.UtcNow;
            return (!message.EffectiveDateTime.HasValue || ToUniversal(message.EffectiveDateTime.Value) <= now)
                && (!message.ExpirationDateTime.HasValue || ToUniversal(message.ExpirationDateTime.Value) > now);
        }

        private static DateTime ToUniversal(DateTime value)
        {
            return value.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(value, DateTimeKind.Utc) : value.ToUniversalTime();
        }
    }
}
