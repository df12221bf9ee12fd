/*
 * Declares two logging calls that take only a cancellation token and return a bare Task, so no
 * result comes back to the caller.
 */
namespace ZENDENIX.Mobile.Shared.Sdk
{
    using System.Threading;
    using System.Threading.Tasks;
    public interface IUsageDataService
    {
        System.Threading.Tasks.Task LogRevisitLoginEventAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task LogSessionEventAsync(System.Threading.CancellationToken cancellationToken = default);
    }
}
