/*
 * Declares account calls: password change and sample password generation, access tokens, login
 * data, profile, devices, settings and listings. Settings are keyed by string; their read and both
 * write calls default the property mode to Residential, while delete takes only the key. Device
 * writes go through SaveDeviceAsync or SetLinkedDevicesAsync and come back in the same result
 * model.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    public interface IUsersDataService
    {
        /// <summary>
        /// The result is a status value, so callers have to inspect it rather than treat completion
        /// alone as success.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.ChangePasswordStatus> ChangePasswordAsync(string currentPassword, string newPassword, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task DeleteDeviceAsync(string deviceId, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike DeleteDeviceAsync, which returns a bare Task, this returns a QueryResponse, the
        /// same type the note delete returns.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.QueryResponse> DeleteSettingAsync(string key, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<string> GenerateSamplePasswordAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<string> GetAssistantRealtorAccessTokenAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.DevicesViewModel> GetDevicesAsync(System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Both token calls return a plain string; this one needs the impersonated login email,
        /// while the assistant variant above takes no argument.
        /// </summary>
        System.Threading.Tasks.Task<string> GetImpersonatedUserAccessTokenAsync(string impersonatedLoginEmail, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.LoginDataViewModel> GetLoginDataAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.ProfileModel> GetProfileAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.UserSettingViewModel>> GetSettingsAsync(ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Mode is required with no default, unlike the settings calls.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.PropertySearchDetailViewModel>> GetUserListingsAsync(ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes the device id separately from the input model and returns the same
        /// SaveDevicesViewModel as SetLinkedDevicesAsync.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.SaveDevicesViewModel> SaveDeviceAsync(string deviceId, ZENDENIX.Mobile.Shared.Sdk.DeviceInputModel request, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes a single bool and returns no result.
        /// </summary>
        System.Threading.Tasks.Task SaveMlsOfficeBrokerOptInVoteAsync(bool body, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// deletePhoto and deleteLogo both default to false, so a plain save does not ask to delete
        /// either one; a ProfileModel is returned.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.ProfileModel> SaveProfileAsync(ZENDENIX.Mobile.Shared.Sdk.ProfileModel profile, bool deletePhoto = false, bool deleteLogo = false, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Saves one key and value, both strings, and returns a single setting model.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.UserSettingViewModel> SaveSettingAsync(string key, string value, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes and returns a list of setting models, the batch form of SaveSettingAsync, with the
        /// same Residential default.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.UserSettingViewModel>> SaveSettingsAsync(System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.UserSettingViewModel> settings, ZENDENIX.Mobile.Shared.Sdk.PropertyMode propertyMode = ZENDENIX.Mobile.Shared.Sdk.PropertyMode.Residential, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes a linked-devices input model with no separate device id, unlike SaveDeviceAsync.
        /// </summary>
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.SaveDevicesViewModel> SetLinkedDevicesAsync(ZENDENIX.Mobile.Shared.Sdk.LinkedDevicesInputModel request, System.Threading.CancellationToken cancellationToken = default);
    }
}
