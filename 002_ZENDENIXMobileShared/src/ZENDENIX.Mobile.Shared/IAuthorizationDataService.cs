/*
 * Contract for account access: sign-in that returns required data, authorization checks, token
 * issue and refresh, sign-out, password reset by token, and NRDS-based account creation. Sign-in,
 * the authorization check and byte download take a CancellationToken that defaults to none.
 * RequestPasswordResetAsync returns a nullable status, so callers must handle null as well as each
 * ForgotPasswordStatus.
 */
using System.Threading.Tasks;
using static ZENDENIX.Mobile.Shared.AuthEnums;
using static ZENDENIX.Mobile.Shared.CommonEnums;

namespace ZENDENIX.Mobile.Shared
{
    public interface IAuthorizationDataService
    {
        Task<SigninDataResponse> SignInAndGetRequiredDataAsync(string username, string password, bool updateAllLinkedDevices = false, System.Threading.CancellationToken cancellationToken = default);
        Task<SigninDataResponse> CheckAuthorizationAndGetRequiredDataAsync(bool refreshAndInspectToken = true, System.Threading.CancellationToken cancellationToken = default);
        Task<TokenAuthorizationResponse> GetAccessAndRefreshTokensAsync(string username, string password, bool incrementAllDeviceExpirationDates = false);
        Task<AuthorizationStatus> RefreshAccessTokenAsync();
        void SignOut();
        Task<ForgotPasswordStatus?> RequestPasswordResetAsync(string emailAddress);
        Task<bool> IsPasswordResetTokenValid(string token);
        Task<PasswordResetResponse> ResetPasswordAsync(string token, string password);

        /// <summary>
        /// nrdsId is a nullable int, so this first creation step can be called without a number.
        /// </summary>
        Task<NrdsMemberStep1Response> CreateAccountStep1Async(int? nrdsId, string nrdsLastName, string nrdsEmailAddress);
        Task<NrdsMemberResponse> GetNrdsMemberAsync(string token);
        Task<SignUpStatus> CreateUserAsync(CreateUserAndProfileRequest request);
        Task<byte[]> GetBytesAsync(string url, HttpAcceptValue acceptValue, System.Threading.CancellationToken cancellationToken = default);
    }
}
