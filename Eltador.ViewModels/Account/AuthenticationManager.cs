using Chaos.Accounts.Services;

namespace Eltador.Account.Authentication;

/// <summary>Whether the user is signed in to the product's account.</summary>
public enum AuthenticationStatus
{
    Unknown,
    Unauthenticated,
    Authenticated,
}

/// <summary>The sign-in status of the user's account and its changes.</summary>
public interface IAuthenticationManager
{
    AuthenticationStatus AuthenticationStatus { get; }

    event Action<AuthenticationStatus>? AuthenticationStatusChanged;
}

/// <summary>The sign-in status as the accounts library's manager reports it.</summary>
public sealed class AuthenticationManager : IAuthenticationManager
{
    private readonly IChaosAccountManager _accountManager;

    public AuthenticationManager(IChaosAccountManager accountManager)
    {
        _accountManager = accountManager;
        _accountManager.StateChanged += (_, e) => AuthenticationStatusChanged?.Invoke(ToStatus(e.State));
    }

    public AuthenticationStatus AuthenticationStatus => ToStatus(_accountManager.State);

    public event Action<AuthenticationStatus>? AuthenticationStatusChanged;

    private static AuthenticationStatus ToStatus(AccountState state) => state switch
    {
        AccountState.Authenticated => AuthenticationStatus.Authenticated,
        AccountState.Unauthenticated => AuthenticationStatus.Unauthenticated,
        _ => AuthenticationStatus.Unknown,
    };
}
