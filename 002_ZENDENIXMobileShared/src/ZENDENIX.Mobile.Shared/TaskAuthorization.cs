using System.Net;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared
{
    /// <summary>
    /// Renews the access token when the api refused a call for want of a valid one
    /// </summary>
    public static class TaskAuthorization
    {
        public static async Task<bool> RenewTokenAsync(QueryRequest request, QueryResponse response)
        {
            // Renewal is tried only for an Unauthorized response to a call that did not use basic
            // auth, and only while the refresh token is still valid.
            if (response == null || response.StatusCode != HttpStatusCode.Unauthorized || request.UseBasicAuth || AuthContext.IsRefreshTokenExpired)
            {
                return false;
            }

            return await DataService.Auth.RefreshAccessTokenAsync() == AuthEnums.AuthorizationStatus.Success;
        }
    }
}
