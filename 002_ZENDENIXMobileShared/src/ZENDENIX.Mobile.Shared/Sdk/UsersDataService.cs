/*
 * Wraps the user-account endpoints of a remote API in typed async methods that all run the same
 * sequence. Each method builds a relative URL and may add encoded query parameters. It looks up a
 * cache policy by the class name and its own method name, then passes a QueryRequest with a cache
 * key and expiration to one of the inherited GetAsync, PostAsync, PutAsync or DeleteAsync helpers.
 * Only after that call completes does it remove the cache keys the policy lists as invalidated, so
 * a write can clear reads it makes stale. UseRealtorAssistantsAccessToken differs from method to
 * method and is passed through as given.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ZENDENIX.Mobile.Shared.Sdk
{
  /// <summary>
  /// Holds no state of its own. CacheService and the HTTP helpers come from BaseDataService, so
  /// every method needs that base set up before it is called.
  /// </summary>
  public class UsersDataService : BaseDataService, IUsersDataService
  {
    /// <summary>
    /// Sends both passwords in the POST body as a string dictionary, not in the URL, so neither
    /// value reaches the query string. The body type is object so the dictionary can be passed
    /// without a dedicated model.
    /// </summary>
    public async Task<ChangePasswordStatus> ChangePasswordAsync(string currentPassword, string newPassword, CancellationToken cancellationToken = default(CancellationToken))
    {
      // The path contains no query, so ParseQueryString returns an empty collection. Writing it
      // straight back leaves the URL as the bare path. Other methods use the same steps to add
      // parameters before the write-back.
      var uriBuilder = new UriBuilder("/users/password");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      // The policy is looked up by these literal strings, so renaming the method without updating
      // both the strings and the cache configuration makes the lookup miss.
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "ChangePasswordAsync");
      // The cache key is built from the method name alone. The passwords are not part of it.
      var result = await PostAsync<object, ChangePasswordStatus>(
          new QueryRequest<object>
          {
            Method = "ChangePasswordAsync",
            Body = new Dictionary<string, string> { ["currentPassword"] = currentPassword, ["newPassword"] = newPassword },
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("ChangePasswordAsync"),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      // Runs only when the awaited request returns normally. If the request throws or is
      // cancelled, the keys the policy would invalidate stay in the cache.
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Deletes one device, with its id placed in the path. DeleteAsync's response is awaited but
    /// not returned.
    /// </summary>
    public async Task DeleteDeviceAsync(string deviceId, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder($"/users/devices/{deviceId}");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "DeleteDeviceAsync");
      // The device id is part of the cache key, so deletes for different devices get distinct
      // keys.
      await DeleteAsync(
          new QueryRequest
          {
            Method = "DeleteDeviceAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("DeleteDeviceAsync", new object[] { deviceId }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
    }

    /// <summary>
    /// Unlike DeleteDeviceAsync, returns the QueryResponse from DeleteAsync to the caller and sets
    /// UseRealtorAssistantsAccessToken to false.
    /// </summary>
    public async Task<QueryResponse> DeleteSettingAsync(string key, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder($"/users/settings/{key}");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "DeleteSettingAsync");
      // The setting key appears twice: in the path and in the cache key.
      var result = await DeleteAsync(
          new QueryRequest
          {
            Method = "DeleteSettingAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("DeleteSettingAsync", new object[] { key }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = false
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Asks the server for a sample password with a POST whose Body is null. The returned string is
    /// handed back unchanged.
    /// </summary>
    public async Task<string> GenerateSamplePasswordAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/passwords/sample");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "GenerateSamplePasswordAsync");
      // The body type is object only so that the null body fits the generic PostAsync signature.
      var result = await PostAsync<object, string>(
          new QueryRequest<object>
          {
            Method = "GenerateSamplePasswordAsync",
            Body = null,
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("GenerateSamplePasswordAsync"),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = false
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Reads a token as a plain string through GetAsync. The cache key has no arguments, so every
    /// call shares one key, and the policy's expiration decides how long it may be reused.
    /// </summary>
    public async Task<string> GetAssistantRealtorAccessTokenAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/tokens/assistants-realtor");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "GetAssistantRealtorAccessTokenAsync");
      var result = await GetAsync<string>(
          new QueryRequest
          {
            Method = "GetAssistantRealtorAccessTokenAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("GetAssistantRealtorAccessTokenAsync"),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Lists the user's devices. SaveDeviceAsync, DeleteDeviceAsync and SetLinkedDevicesAsync act
    /// on the same /users/devices path family. Their policies' InvalidatesKeys decide whether this
    /// list's cached entry is cleared after they run.
    /// </summary>
    public async Task<DevicesViewModel> GetDevicesAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/devices");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "GetDevicesAsync");
      var result = await GetAsync<DevicesViewModel>(
          new QueryRequest
          {
            Method = "GetDevicesAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("GetDevicesAsync"),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Unlike the other token read, this one takes the target login email as a query parameter. The
    /// email is also part of the cache key, so tokens for different emails are keyed apart.
    /// </summary>
    public async Task<string> GetImpersonatedUserAccessTokenAsync(string impersonatedLoginEmail, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/tokens/impersonated-user");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      // string.Format turns a null email into an empty string, so the query becomes
      // impersonatedLoginEmail= with no value. The collection URL-encodes the value when ToString
      // runs on the next line, so characters such as @ or + are escaped rather than breaking the
      // query.
      parameters["impersonatedLoginEmail"] = string.Format("{0}", impersonatedLoginEmail);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "GetImpersonatedUserAccessTokenAsync");
      var result = await GetAsync<string>(
          new QueryRequest
          {
            Method = "GetImpersonatedUserAccessTokenAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("GetImpersonatedUserAccessTokenAsync", new object[] { impersonatedLoginEmail }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Reads login data with UseRealtorAssistantsAccessToken false. GetProfileAsync and
    /// GetDevicesAsync set it to true.
    /// </summary>
    public async Task<LoginDataViewModel> GetLoginDataAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/logindata");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "GetLoginDataAsync");
      var result = await GetAsync<LoginDataViewModel>(
          new QueryRequest
          {
            Method = "GetLoginDataAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("GetLoginDataAsync"),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = false
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Reads the profile from the same /users/profiles path that SaveProfileAsync posts to.
    /// </summary>
    public async Task<ProfileModel> GetProfileAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/profiles");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "GetProfileAsync");
      var result = await GetAsync<ProfileModel>(
          new QueryRequest
          {
            Method = "GetProfileAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("GetProfileAsync"),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// propertyMode defaults to Residential, so callers that omit it always query that mode.
    /// </summary>
    public async Task<List<UserSettingViewModel>> GetSettingsAsync(PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/settings");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      // The enum is sent as its integer value, not its name, giving propertyMode=N where N is the
      // member's underlying number. The cache key below receives the enum value itself.
      parameters["propertyMode"] = string.Format("{0}", (int)propertyMode);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "GetSettingsAsync");
      var result = await GetAsync<List<UserSettingViewModel>>(
          new QueryRequest
          {
            Method = "GetSettingsAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("GetSettingsAsync", new object[] { propertyMode }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = false
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Builds the query the same way as GetSettingsAsync, but propertyMode has no default here, so
    /// every caller must choose a mode.
    /// </summary>
    public async Task<List<PropertySearchDetailViewModel>> GetUserListingsAsync(PropertyMode propertyMode, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/listings");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      // Different modes produce different URLs and cache keys, so listings for each mode are
      // cached separately.
      parameters["propertyMode"] = string.Format("{0}", (int)propertyMode);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "GetUserListingsAsync");
      var result = await GetAsync<List<PropertySearchDetailViewModel>>(
          new QueryRequest
          {
            Method = "GetUserListingsAsync",
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("GetUserListingsAsync", new object[] { propertyMode }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = false
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Writes one device with a PUT to /users/devices/{deviceId}. SetLinkedDevicesAsync instead
    /// POSTs to /users/devices; both return SaveDevicesViewModel.
    /// </summary>
    public async Task<SaveDevicesViewModel> SaveDeviceAsync(string deviceId, DeviceInputModel request, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder($"/users/devices/{deviceId}");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "SaveDeviceAsync");
      // Both the id and the request model go into the cache key. How a model object becomes part
      // of a key is decided by CacheService.GetKey.
      var result = await PutAsync<DeviceInputModel, SaveDevicesViewModel>(
          new QueryRequest<DeviceInputModel>
          {
            Method = "SaveDeviceAsync",
            Body = request,
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("SaveDeviceAsync", new object[] { deviceId, request }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Posts a bare boolean as the body. The response is typed as object and discarded, so the
    /// caller learns of success or failure only from the task completing or throwing.
    /// </summary>
    public async Task SaveMlsOfficeBrokerOptInVoteAsync(bool body, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/mlsOfficeBrokerOptInVote");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "SaveMlsOfficeBrokerOptInVoteAsync");
      // The vote value is part of the cache key, so a true vote and a false vote produce different
      // keys.
      await PostAsync<bool, object>(
          new QueryRequest<bool>
          {
            Method = "SaveMlsOfficeBrokerOptInVoteAsync",
            Body = body,
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("SaveMlsOfficeBrokerOptInVoteAsync", new object[] { body }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
    }

    /// <summary>
    /// deletePhoto and deleteLogo both default to false, so a plain save keeps the stored photo and
    /// logo unless the caller asks otherwise.
    /// </summary>
    public async Task<ProfileModel> SaveProfileAsync(ProfileModel profile, bool deletePhoto = false, bool deleteLogo = false, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/profiles");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      // string.Format renders booleans as True or False. For example, deletePhoto true and
      // deleteLogo false give the query deletePhoto=True&deleteLogo=False. Both flags are always
      // sent, even when false.
      parameters["deletePhoto"] = string.Format("{0}", deletePhoto);
      parameters["deleteLogo"] = string.Format("{0}", deleteLogo);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "SaveProfileAsync");
      // The flags travel in the query and the profile travels in the body. The server's saved
      // ProfileModel is returned to the caller.
      var result = await PostAsync<ProfileModel, ProfileModel>(
          new QueryRequest<ProfileModel>
          {
            Method = "SaveProfileAsync",
            Body = profile,
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("SaveProfileAsync", new object[] { profile, deletePhoto, deleteLogo }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Saves a single setting: the key goes in the path and the value is posted as a bare string
    /// body. propertyMode is added to the query as an integer, as in GetSettingsAsync.
    /// </summary>
    public async Task<UserSettingViewModel> SaveSettingAsync(string key, string value, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder($"/users/settings/{key}");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      parameters["propertyMode"] = string.Format("{0}", (int)propertyMode);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "SaveSettingAsync");
      // The cache key combines key, value and mode, so each distinct write gets its own key.
      var result = await PostAsync<string, UserSettingViewModel>(
          new QueryRequest<string>
          {
            Method = "SaveSettingAsync",
            Body = value,
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("SaveSettingAsync", new object[] { key, value, propertyMode }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = false
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Saves a whole list of settings in one POST for a single property mode. The list the server
    /// sends back is returned.
    /// </summary>
    public async Task<List<UserSettingViewModel>> SaveSettingsAsync(List<UserSettingViewModel> settings, PropertyMode propertyMode = PropertyMode.Residential, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/settings");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      parameters["propertyMode"] = string.Format("{0}", (int)propertyMode);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "SaveSettingsAsync");
      // The request and response share the type List<UserSettingViewModel>, so the caller can
      // replace its local list with the result.
      var result = await PostAsync<List<UserSettingViewModel>, List<UserSettingViewModel>>(
          new QueryRequest<List<UserSettingViewModel>>
          {
            Method = "SaveSettingsAsync",
            Body = settings,
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("SaveSettingsAsync", new object[] { settings, propertyMode }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = false
          }, true);
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }

    /// <summary>
    /// Posts a LinkedDevicesInputModel to the devices collection path and returns the server's
    /// SaveDevicesViewModel.
    /// </summary>
    public async Task<SaveDevicesViewModel> SetLinkedDevicesAsync(LinkedDevicesInputModel request, CancellationToken cancellationToken = default(CancellationToken))
    {
      var uriBuilder = new UriBuilder("/users/devices");
      var parameters = HttpUtility.ParseQueryString(uriBuilder.Query);
      uriBuilder.Query = parameters.ToString();
      var methodCachePolicy = CacheService.GetMethodCachePolicy("UsersDataService", "SetLinkedDevicesAsync");
      var result = await PostAsync<LinkedDevicesInputModel, SaveDevicesViewModel>(
          new QueryRequest<LinkedDevicesInputModel>
          {
            Method = "SetLinkedDevicesAsync",
            Body = request,
            Url = uriBuilder.Uri.PathAndQuery,
            CacheKey = CacheService.GetKey("SetLinkedDevicesAsync", new object[] { request }),
            CacheExpiration = methodCachePolicy.ExpirationTimeSpan,
            CancellationToken = cancellationToken,
            UseRealtorAssistantsAccessToken = true
          }, true);
      // Invalidation follows the awaited call here as in every other method, so a failed request
      // leaves cached device data as it was.
      CacheService.Remove(methodCachePolicy.InvalidatesKeys, true);
      return result;
    }
  }
}
