/*
 * Keeps an in-memory copy of the local account service's signed-in user, refreshed by a timer that
 * fires at once and then every five seconds. Each tick runs UpdateAccountAsync, which checks the
 * token manager, fetches the active account and sets Account, AccessToken and State, each setter
 * raising its change event. On failure it sorts the cause, and for unexpected errors it asks the
 * status endpoint for details. Callers block in EnsureInitializedAsync until the first tick has
 * moved State away from Uninitialized. One semaphore guards both the update and a waiter's
 * check-and-subscribe, so no state change can fall between them.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Chaos.Accounts.Ula.Client;
using Chaos.Accounts.Ula.Dto;
using Chaos.Diagnostics;
using Chaos.Utils;

namespace Chaos.Accounts.Services;

public sealed class ChaosAccountManager : IChaosAccountManager
{
    /// <summary>
    /// Time between polls; the first tick is due at once because the constructor passes a zero
    /// dueTime.
    /// </summary>
    private static readonly TimeSpan PollingInterval = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Count of one: held either by a running update or by a waiter checking State, so the two
    /// never overlap.
    /// </summary>
    private readonly SemaphoreSlim _syncRoot;
    private readonly ILogSource _logger;
    private readonly IUlaApiClient _apiClient;
    private readonly IUlaTokenManager _tokenManager;
    private readonly ITimer _accountPollingTimer;

    private ChaosAccount _account;
    private string _accessToken;
    /// <summary>
    /// Starts as Uninitialized, the enum's zero value, until the first poll ends.
    /// </summary>
    private AccountState _state;
    private EventHandler<AccessTokenChangedEventArgs> AccessTokenChanged;
    private ChaosAccountErrorDetails _errorDetails;

    public event EventHandler<AccountChangedEventArgs> AccountChanged;
    public event EventHandler<AccountStateChangedEventArgs> StateChanged;

    public ChaosAccount Account
    {
        get => _account;
        private set
        {
            // Change events fire only when the value differs: Account compares with ==,
            // AccessToken ordinally, State by enum value.
            if (_account == value)
                return;

            _account = value;
            AccountChanged?.Invoke(this, new AccountChangedEventArgs(value));
        }
    }

    public string AccessToken
    {
        get => _accessToken;
        private set
        {
            if (string.Equals(_accessToken, value, StringComparison.Ordinal))
                return;

            _accessToken = value;
            AccessTokenChanged?.Invoke(this, new AccessTokenChangedEventArgs(value));
        }
    }

    public AccountState State
    {
        get => _state;
        private set
        {
            if (_state == value)
                return;

            _state = value;
            StateChanged?.Invoke(this, new AccountStateChangedEventArgs(value));
        }
    }

    private ChaosAccountErrorDetails ErrorDetails
    {
        set => _errorDetails = value;
    }

    public ChaosAccountManager(
        IUlaApiClient apiClient,
        IUlaTokenManager tokenManager,
        ITimerFactory timerFactory,
        ILogSource logger)
    {
        _apiClient = apiClient;
        _tokenManager = tokenManager;
        _logger = logger;
        _syncRoot = new SemaphoreSlim(1);
        // Passing this as the timer state lets the static Timer_OnTick reach the instance.
        _accountPollingTimer = timerFactory.Create(
            timer: Timer_OnTick,
            state: this,
            dueTime: TimeSpan.Zero,
            period: PollingInterval);
    }

    /// <summary>
    /// Example: while State is Uninitialized this waits; once a poll sets Unavailable,
    /// Authenticated or Unauthenticated, that state is returned. It doesn't start a poll itself.
    /// </summary>
    public Task<AccountState> EnsureInitializedAsync(CancellationToken cancellationToken = default)
        => WaitForStateAsync([AccountState.Uninitialized], isWhiteList: false, cancellationToken);

    /// <summary>
    /// Asks the agent to sign a user in. Account, AccessToken and State follow on the next poll.
    /// </summary>
    public Task LoginAsync(CancellationToken cancellationToken = default)
        => _apiClient.LoginAsync(new LoginAccountRequest(), cancellationToken);

    /// <summary>
    /// Asks the agent to sign the user out. Account, AccessToken and State follow on the next poll.
    /// </summary>
    public Task LogoutAsync(CancellationToken cancellationToken = default)
        => _apiClient.LogoutAsync(new LogoutAccountRequest(), cancellationToken);

    /// <summary>
    /// With isWhiteList true it waits for a state in states; with false, for any state outside it.
    /// Returns at once when the current state already qualifies, otherwise subscribes to
    /// StateChanged and awaits a task completed by the first qualifying change or cancelled through
    /// the token.
    /// </summary>
    private async Task<AccountState> WaitForStateAsync(AccountState[] states, bool isWhiteList, CancellationToken cancellationToken)
    {
        // Taken so that no update can change State between the check and the subscription below.
        await _syncRoot.WaitAsync(cancellationToken).ConfigureAwait(false);

        TaskCompletionSource<AccountState> taskCompletionSource;

        try
        {
            var currentState = State;

            if (states.Contains(currentState) == isWhiteList)
                return currentState;

            taskCompletionSource = new TaskCompletionSource<AccountState>();
            // A token that can't be cancelled needs no registration; the default registration is a
            // no-op to dispose.
            var tokenRegistration = cancellationToken.CanBeCanceled
                ? cancellationToken.Register(() => taskCompletionSource.TrySetCanceled())
                : default;

            // Explicit handler to allow unregistration below
            EventHandler<AccountStateChangedEventArgs> handler = null;
            handler = (sender, args) =>
            {
                var newState = args.State;

                if (states.Contains(newState) != isWhiteList)
                    return;

                // Unsubscribes so that later state changes no longer reach this handler; it runs
                // inside an update, which already holds _syncRoot.
                StateChanged -= handler;
                tokenRegistration.Dispose();
                taskCompletionSource.TrySetResult(newState);
            };

            StateChanged += handler;
        }
        finally
        {
            _syncRoot.Release();
        }

        // Only reachable when the state condition was not met in the first check
        return await taskCompletionSource.Task.ConfigureAwait(false);
    }

    private async Task UpdateAccountAsync()
    {
        // Wait(0) doesn't block: if a previous tick or a waiter holds the lock, this tick is
        // skipped and the next one retries.
        if (!_syncRoot.Wait(0))
            return;

        try
        {
            try
            {
                var ulaTokenState = await _tokenManager.EnsureInitializedAsync().ConfigureAwait(false);

                // Without an available Ula token the account isn't queried; Account and
                // AccessToken keep their last values.
                if (ulaTokenState != UlaTokenState.Available)
                {
                    ErrorDetails = ChaosAccountError.InitializationFailed;
                    State = AccountState.Unavailable;

                    return;
                }

                // Five-second limit; a timeout surfaces as OperationCanceledException and is
                // handled as NoResponse below.
                using var tokenSource = new CancellationTokenSource(5000);
                var activeAccountResponse = await _apiClient.GetActiveAccountAsync(tokenSource.Token).ConfigureAwait(false);

                // An empty Uuid is only logged; the account is still published.
                if (string.IsNullOrWhiteSpace(activeAccountResponse.AccountDetails.Uuid))
                {
                    _logger.Warning("Chaos Account UUID is empty!");
                }

                ErrorDetails = ChaosAccountError.Ok;

                Account = new ChaosAccount(
                    Id: activeAccountResponse.AccountDetails.Uuid,
                    Email: activeAccountResponse.AccountDetails.Email,
                    FirstName: activeAccountResponse.AccountDetails.FirstName,
                    LastName: activeAccountResponse.AccountDetails.LastName);

                // Account and token are set before State so that StateChanged handlers, including
                // waiters, already see them.
                AccessToken = activeAccountResponse.AccessToken;
                State = AccountState.Authenticated;
            }
            catch (Exception e)
            {
                switch (e)
                {
                    // A 404 from the active-account call means no user is signed in, so account
                    // and token are cleared.
                    case HttpRequestException { StatusCode: HttpStatusCode.NotFound }:
                        ErrorDetails = ChaosAccountError.NoActiveUser;
                        Account = null;
                        AccessToken = null;
                        State = AccountState.Unauthenticated;

                        break;

                    case OperationCanceledException:
                    case HttpRequestException { HttpRequestError: HttpRequestError.ConnectionError }:
                        // When already Unavailable this is skipped, so an outage is logged once
                        // rather than every five seconds, and ErrorDetails keeps its earlier
                        // value.
                        if (State == AccountState.Unavailable)
                            break;

                        ErrorDetails = ChaosAccountError.NoResponse;
                        State = AccountState.Unavailable;
                        _logger.Error("An error occurred while retrieving the current user account.");

                        break;

                    default:
                        // Unexpected errors ask the status endpoint for a finer cause; these are
                        // logged on every tick.
                        ErrorDetails = await GetHealthStatusAsync().ConfigureAwait(false);
                        State = AccountState.Unavailable;
                        _logger.Error(e, "An error occurred while retrieving the current user account.");

                        break;
                }
            }
        }
        finally
        {
            _syncRoot.Release();
        }
    }

    private async Task<ChaosAccountErrorDetails> GetHealthStatusAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var healthStatusResponse = await _apiClient.GetStatusAsync(cancellationToken).ConfigureAwait(false);
            var osUser = Environment.UserDomainName is { } domain ? $@"{domain}\{Environment.UserName}" : Environment.UserName;
            var error = ChaosAccountError.Ok;

            if (!healthStatusResponse.Backend.Oidc.Healthy)
            {
                var oidcBackendError = healthStatusResponse.Backend.Oidc.Error.AsSpan();

                // Example: "unexpected status code: 503" parses 503 and gives BackendServerError,
                // while a 404 there falls to the proxy branch. StartsWith guarantees enough
                // characters for the three-character slice.
                if (oidcBackendError.StartsWith("unexpected status code: ".AsSpan()) &&
                    int.TryParse(oidcBackendError[^3..^0], out var statusCode) &&
                    statusCode >= 500)
                {
                    error = ChaosAccountError.BackendServerError;
                }
                else
                {
                    // The backend is unreachable for a reason other than a server error; it is put
                    // down to the proxy when one is in use.
                    error = healthStatusResponse.Local.Proxy.InUse
                        ? ChaosAccountError.ProxyFailure
                        : ChaosAccountError.NoBackendConnection;
                }
            }
            else if (healthStatusResponse.Local.CurrentOSUser != osUser)
            {
                error = ChaosAccountError.UserMismatch;
            }

            // Returned in every case, including Ok, together with the raw health fields for
            // diagnostics.
            return new ChaosAccountErrorDetails
            {
                Error = error,
                ActiveUserEmail = healthStatusResponse.Local.ActiveUser,
                OsUser = osUser,
                UlaOsUser = healthStatusResponse.Local.CurrentOSUser,
                IsBackendHealthy = healthStatusResponse.Backend.Oidc.Healthy,
                BackendError = healthStatusResponse.Backend.Oidc.Error,
                IsProxyUsed = healthStatusResponse.Local.Proxy.InUse,
                ProxyError = healthStatusResponse.Local.Proxy.Error
            };
        }
        catch (Exception e)
        {
            // If the status call itself fails, only an error code is returned: a 404 gives
            // Outdated and any other failure gives NoResponse.
            return e switch
            {
                HttpRequestException { StatusCode: HttpStatusCode.NotFound } => ChaosAccountError.Outdated,
                OperationCanceledException or HttpRequestException { HttpRequestError: HttpRequestError.ConnectionError } => ChaosAccountError.NoResponse,
                _ => ChaosAccountError.NoResponse
            };
        }
    }

    /// <summary>
    /// Stops further polling.
    /// </summary>
    public void Dispose()
        => _accountPollingTimer.Dispose();

    /// <summary>
    /// Blocks the timer callback until the update finishes, including the early return of a skipped
    /// tick.
    /// </summary>
    private static void Timer_OnTick(object obj)
    {
        ((ChaosAccountManager)obj).UpdateAccountAsync().GetAwaiter().GetResult();
    }
}
