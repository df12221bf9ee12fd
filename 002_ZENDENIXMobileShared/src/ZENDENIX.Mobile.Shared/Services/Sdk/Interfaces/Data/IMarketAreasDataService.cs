/*
 * Asynchronous contract that lists, saves and deletes market areas.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public interface IMarketAreasDataService 
    {
        Task DeleteMarketAreaAsync(int id, CancellationToken cancellationToken = default(CancellationToken));
        Task<System.Collections.Generic.List<ZENDENIX.Mobile.Shared.Sdk.MarketAreaModel>> GetMarketAreasAsync(CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Save returns a MarketAreaModel, while delete takes only the integer id and returns no
        /// value.
        /// </summary>
        Task<ZENDENIX.Mobile.Shared.Sdk.MarketAreaModel> SaveMarketAreaAsync(ZENDENIX.Mobile.Shared.Sdk.MarketAreaModel input, CancellationToken cancellationToken = default(CancellationToken));
    }
}
