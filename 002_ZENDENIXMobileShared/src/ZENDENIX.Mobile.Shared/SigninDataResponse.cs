/*
 * Carries the outcome of a sign-in together with the profile, settings, centroid and
 * status-duration settings loaded for the user; two computed flags sum up whether the app can go
 * on with it.
 */
using System.Collections.Generic;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// The outcome of a sign-in and the data the app needs once signed in
    /// </summary>
    public class SigninDataResponse
    {
        public AuthEnums.AuthorizationStatus Status { get; set; }

        public int? RemainingAttempts { get; set; }

        public bool IsDeviceNotLinked { get; set; }

        public bool IsPasswordChangeRequired { get; set; }

        public string EmailAddress { get; set; }

        public ProfileModel Profile { get; set; }

        public List<UserSettingViewModel> UserSettings { get; set; }

        public GeoPointModel UserCentroid { get; set; }

        public PropertyStatusDurationSettingsViewModel ResidentialPropertyStatusDurationSettings { get; set; }

        public PropertyStatusDurationSettingsViewModel CommercialPropertyStatusDurationSettings { get; set; }

        public bool IsMissingData => Profile == null || UserSettings == null;

        /// <summary>
        /// True on any status other than Success, an unlinked device, a required password change or
        /// missing data; for example, a Success result whose UserSettings is null still has issues.
        /// </summary>
        public bool HasIssues => Status != AuthEnums.AuthorizationStatus.Success || IsDeviceNotLinked || IsPasswordChangeRequired || IsMissingData;
    }
}
