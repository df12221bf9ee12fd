/*
 * Declares reads of a config model, lookups and a session model, plus sending feedback; none of
 * the three reads takes any argument beyond a cancellation token.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Threading;
    using System.Threading.Tasks;
    public interface ISettingsDataService
    {
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.ConfigViewModel> GetConfigAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.LookupsViewModel> GetLookupsAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<ZENDENIX.Mobile.Shared.Sdk.SessionViewModel> GetSpatialStreamSessionAsync(System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Sends feedback as an input model and returns no result.
        /// </summary>
        System.Threading.Tasks.Task SendFeedbackAsync(ZENDENIX.Mobile.Shared.Sdk.MobileFeedbackInputModel body, System.Threading.CancellationToken cancellationToken = default);
    }
}
