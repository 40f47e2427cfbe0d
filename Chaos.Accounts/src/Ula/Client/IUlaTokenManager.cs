/*
 * Supplies the Ula token and initialises it, reporting whether it is available.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Chaos.Accounts.Ula.Client;

public interface IUlaTokenManager
{
    string UlaToken { get; }

    Task<UlaTokenState> EnsureInitializedAsync(CancellationToken cancellationToken = default);
}
