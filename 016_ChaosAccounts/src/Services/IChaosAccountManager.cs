/*
 * Account manager contract: the current account and access token, an account-change event, and a
 * wait for initialisation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Chaos.Accounts.Services;

public interface IChaosAccountManager : IDisposable
{
    event EventHandler<AccountChangedEventArgs>? AccountChanged;

    ChaosAccount? Account { get; }

    string? AccessToken { get; }

    Task<AccountState> EnsureInitializedAsync(CancellationToken cancellationToken = default);
}
