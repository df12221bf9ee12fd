/*
 * Asynchronous lookups of organizations by integer state place id and of the states themselves. It
 * also includes a boolean check of an agent id against an org id, an integer NRDS id and a last
 * name.
 */
using ZENDENIX.Mobile.Shared.Sdk;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Shared.Sdk
{
    public interface IOrgsDataService
    {
        Task<List<OrgLookupViewModel>> GetOrgLookupsAsync(int statePlaceId, CancellationToken cancellationToken = default(CancellationToken));
        Task<List<LookupViewModelOfNullableInt32>> GetOrgStateLookupsAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> IsAgentIdValidAsync(string orgId, string agentId, int nrdsId, string nrdsLastName, CancellationToken cancellationToken = default(CancellationToken));
    }
}
