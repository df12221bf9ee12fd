using Newtonsoft.Json;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// A maintenance message as the app shows it.
    /// </summary>
    public class MaintenanceMessageView : MaintenanceMessageViewModel
    {
        public MaintenanceMessageView()
        {
        }

        /// <summary>
        /// Copies field by field. A field added to the view model must be added here too, or it is
        /// lost. A null model throws.
        /// </summary>
        public MaintenanceMessageView(MaintenanceMessageViewModel model)
        {
            AutoDismissTimeSpan = model.AutoDismissTimeSpan;
            EffectiveDateTime = model.EffectiveDateTime;
            ExpirationDateTime = model.ExpirationDateTime;
            IsDismissable = model.IsDismissable;
            IsBreakingUpdate = model.IsBreakingUpdate;
            Message = model.Message;
            MessageUrl = model.MessageUrl;
            MessageId = model.MessageId;
            ShowMessageCount = model.ShowMessageCount;
            SkipMessageCount = model.SkipMessageCount;
            UpdateToMobileAppVersion = model.UpdateToMobileAppVersion;
        }

        /// <summary>
        /// True when the message asks the user to update the app to a newer version.
        /// </summary>
        [JsonIgnore]
        public bool IsAppUpdateAvailable => !string.IsNullOrEmpty(UpdateToMobileAppVersion);
    }
}
