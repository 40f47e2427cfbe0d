/*
 * Keeps the current agent token and a state that tells callers whether a token is available. A
 * one-shot timer fires as soon as the manager is built, and each tick asks the factory for a
 * 15-minute token. Success schedules the next tick after 10 minutes and failure after 10 seconds.
 * EnsureInitializedAsync checks the state and subscribes to StateChanged under the same semaphore
 * the tick takes to publish its result. A state change therefore cannot slip in between a caller's
 * check and its subscription.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Chaos.Diagnostics;
using Chaos.Utils;

namespace Chaos.Accounts.Ula.Client;

public sealed class UlaTokenManager : IUlaTokenManager
{
    /// <summary>
    /// Tokens live 15 minutes and are replaced after 10, which leaves 5 minutes before the previous
    /// token expires.
    /// </summary>
    static readonly TimeSpan ValidityDurationInterval = TimeSpan.FromMinutes(15);
    static readonly TimeSpan RefreshInterval = TimeSpan.FromMinutes(10);
    static readonly TimeSpan ErrorRefreshInterval = TimeSpan.FromSeconds(10);
    static readonly TimeSpan InfiniteInterval = Timeout.InfiniteTimeSpan;

    readonly ITimer _authorizationRefreshTimer;
    readonly IUlaTokenFactory _tokenFactory;
    readonly ILogSource _logger;
    UlaTokenState _state;
    string? _ulaToken;
    readonly SemaphoreSlim _syncRoot = new(1);

    event EventHandler<UlaTokenChangedEventArgs>? TokenChanged;
    public event EventHandler<UlaTokenStateChangedEventArgs>? StateChanged;
    public string? UlaToken
    {
        get => _ulaToken;
        private set
        {
            // An equal value raises no event, so the same result twice in a row stays silent.
            if(_ulaToken == value)
            {
                return;
            }
            _ulaToken = value;
            TokenChanged?.Invoke(this, new UlaTokenChangedEventArgs(value!));
        }
    }

    public UlaTokenState State
    {
        get => _state;
        private set
        {
            // Only real transitions raise StateChanged; a second failure while already Unavailable
            // notifies no one.
            if(_state == value)
            {
                return;
            }
            _state = value;
            StateChanged?.Invoke(this, new UlaTokenStateChangedEventArgs(value));
        }
    }

    public UlaTokenManager(IUlaTokenFactory tokenFactory, ITimerFactory timerFactory, ILogSource logger)
    {
        _tokenFactory = tokenFactory;
        _logger = logger;
        _authorizationRefreshTimer = timerFactory.Create(
            Timer_OnTick,
            this,
            InfiniteInterval,
            InfiniteInterval);
        // The timer is created stopped and started only here, so _authorizationRefreshTimer is
        // assigned before the first tick calls Change on it. The infinite period makes every tick
        // one-shot, and each tick sets its own next due time.
        _authorizationRefreshTimer.Change(TimeSpan.Zero, InfiniteInterval);
    }

    public async Task<UlaTokenState> EnsureInitializedAsync(CancellationToken cancellationToken = default)
    {
        await _syncRoot.WaitAsync(cancellationToken).ConfigureAwait(false);
        TaskCompletionSource<UlaTokenState> taskCompletionSource;
        try
        {
            // Once a first attempt has finished, callers return at once with the current state;
            // they wait only while the state is still neither Available nor Unavailable.
            if (State is UlaTokenState.Available or UlaTokenState.Unavailable)
            {
                return State;
            }

            taskCompletionSource = new TaskCompletionSource<UlaTokenState>();
            // CancellationTokenRegistration: We dispose it after we get out of waiting for the service discovery to be in
            // either Available or Unavailable state.
            // ReSharper disable once NotDisposedResource
            var tokenRegistration = cancellationToken.CanBeCanceled
                ? cancellationToken.Register(() => taskCompletionSource.TrySetCanceled())
                : default;

            // Runs inside UpdateUlaToken while the semaphore is held; it unsubscribes itself, so
            // each waiter sees only the first change after it subscribed.
            void DiscoveryStateChanged(object? sender, UlaTokenStateChangedEventArgs args)
            {
                var state = args.State;
                StateChanged -= DiscoveryStateChanged;
                tokenRegistration.Dispose();
                taskCompletionSource.TrySetResult(state);
            }

            StateChanged += DiscoveryStateChanged;
        }
        finally
        {
            // Released before the await, so the timer callback can take the semaphore and raise
            // the change this caller is waiting for.
            _syncRoot.Release();
        }

        return await taskCompletionSource.Task.ConfigureAwait(false);
    }

    /// <summary>
    /// The native factory runs outside the semaphore, so a slow token call does not block callers;
    /// only publishing the result is locked.
    /// </summary>
    void UpdateUlaToken()
    {
        string? ulaToken = null;
        Exception? exception = null;
        try
        {
            ulaToken = _tokenFactory.CreateToken("Chaos", ValidityDurationInterval);
        }
        catch (Exception ex)
        {
            exception = ex;
        }

        // A blocking wait, because this runs on the timer's callback thread rather than in async
        // code.
        _syncRoot.Wait();
        try
        {
            if (ulaToken is not null)
            {
                UlaToken = ulaToken;
                State = UlaTokenState.Available;
                _authorizationRefreshTimer.Change(RefreshInterval, InfiniteInterval);
                return;
            }

            // On failure the state becomes Unavailable and a retry is due in 10 seconds; UlaToken
            // keeps its last value, which the HTTP wrapper still sends.
            State = UlaTokenState.Unavailable;
            _authorizationRefreshTimer.Change(ErrorRefreshInterval, InfiniteInterval);
            _logger.Error(exception, "An error occurred while retrieving the current ULA token.");
        }
        finally
        {
            _syncRoot.Release();
        }
    }

    public void Dispose()
    {
        // Stops further ticks, so no refresh or state change happens after disposal.
        _authorizationRefreshTimer.Dispose();
    }

    /// <summary>
    /// The timer's state object is the manager itself, which lets this static callback cast it back
    /// and run the refresh.
    /// </summary>
    static void Timer_OnTick(object? obj) => ((UlaTokenManager)obj!).UpdateUlaToken();
}
