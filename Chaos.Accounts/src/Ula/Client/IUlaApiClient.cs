/*
 * Calls to the local account service: fetch the signed-in account with its access token or the
 * service's health status, or ask it to sign a user in or out.
 */
using System.Threading;
using System.Threading.Tasks;
using Chaos.Accounts.Ula.Dto;

namespace Chaos.Accounts.Ula.Client;

public interface IUlaApiClient
{
    Task<ActiveAccountResponse> GetActiveAccountAsync(CancellationToken cancellationToken = default);

    Task<StatusResponse> GetStatusAsync(CancellationToken cancellationToken = default);

    Task LoginAsync(LoginAccountRequest request, CancellationToken cancellationToken = default);

    Task LogoutAsync(LogoutAccountRequest request, CancellationToken cancellationToken = default);
}
