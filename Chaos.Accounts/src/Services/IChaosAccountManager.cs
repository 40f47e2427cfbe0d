/*
 * Account manager contract: the current account, access token and state with their change events,
 * a wait for initialisation, and a sign-in and sign-out through the agent.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Chaos.Accounts.Services;

public interface IChaosAccountManager : IDisposable
{
    event EventHandler<AccountChangedEventArgs>? AccountChanged;

    event EventHandler<AccountStateChangedEventArgs>? StateChanged;

    ChaosAccount? Account { get; }

    string? AccessToken { get; }

    AccountState State { get; }

    Task<AccountState> EnsureInitializedAsync(CancellationToken cancellationToken = default);

    Task LoginAsync(CancellationToken cancellationToken = default);

    Task LogoutAsync(CancellationToken cancellationToken = default);
}
