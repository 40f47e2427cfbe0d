/*
 * Contract for checking whether an access code is valid; the code parameter is typed as nullable.
 */
using System.Threading;
using System.Threading.Tasks;
using Eltador.AssetDeployment2.Dto.AccessGroups;

namespace Eltador.AssetDeployment2.Client
{
    public interface IAccessCodeApiClient
    {
        Task<AccessCodeStateResponse> GetStateAsync(string? accessCode,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
