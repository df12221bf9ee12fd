using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// Checks the server's maintenance and app-update messages for this app version. A message that may not be dismissed,
    /// or an update that breaks this version, blocks the app; the others are shown as often as their counters allow.
    /// </summary>
    public static class MaintenanceMessageUtilities
    {
        /// <summary>
        /// Shows the first message due (on the UI thread), or hands over the blocking messages when there are any.
        /// </summary>
        public static void CheckForMessages(MobileDevicePlatform platform, string appVersion,
                                            Action<MaintenanceMessageView> showMessage,
                                            Action<List<MaintenanceMessageView>> showBlockingMessages,
                                            CancellationTokenSource cts = null)
        {
            Task.Run(async () =>
            {
                var service = ServiceLocator.Get<ISystemMessagesService>();
                var messages = await service.GetSystemMessagesAsync(platform, appVersion);
                if (cts != null && cts.IsCancellationRequested)
                {
                    return;
                }

                var blocking = messages.Where(IsBlocking).ToList();
                if (blocking.Any())
                {
                    service.SaveSystemMessages(messages);
                    ApplicationContext.Activity.RunOnUi(() => showBlockingMessages(blocking));
                    return;
                }

                var message = NextMessageToShow(messages);
                service.SaveSystemMessages(messages);
                if (message != null)
                {
                    ApplicationContext.Activity.RunOnUi(() => showMessage(message));
                }
            }).LogExceptions();
        }

        /// <summary>
        /// Calls onMessage with the blocking message when there is one, else onSuccess.
        /// </summary>
        public static async Task CheckForBlockingMessages(MobileDevicePlatform platform, string appVersion,
                                                          Action<MaintenanceMessageView> onMessage,
                                                          Action onSuccess,
                                                          CancellationTokenSource cts = null)
        {
            var service = ServiceLocator.Get<ISystemMessagesService>();
            var messages = await service.GetSystemMessagesAsync(platform, appVersion);
            if (cts != null && cts.IsCancellationRequested)
            {
                return;
            }

            var blocking = messages.FirstOrDefault(IsBlocking);
            if (blocking != null)
            {
                onMessage(blocking);
            }
            else
            {
                onSuccess();
            }
        }

        private static bool IsBlocking(MaintenanceMessageView message)
        {
            return !message.IsDismissable || message.IsBreakingUpdate == true;
        }

        /// <summary>
        /// The first message whose skip counter has run out and that is still to be shown; the counters of the messages passed over are counted down.
        /// </summary>
        private static MaintenanceMessageView NextMessageToShow(List<MaintenanceMessageView> messages)
        {
            foreach (var message in messages)
            {
                if (message.SkipMessageCount > 0)
                {
                    message.SkipMessageCount--;
                    continue;
                }

                if (message.ShowMessageCount.HasValue && message.ShowMessageCount <= 0)
                {
                    continue;
                }

                if (message.ShowMessageCount.HasValue)
                {
                    message.ShowMessageCount--;
                }

                return message;
            }

            return null;
        }
    }
}
