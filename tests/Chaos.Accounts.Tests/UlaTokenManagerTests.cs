/*
 * Tests UlaTokenManager by passing the test class itself as its timer factory, its timer and its
 * token factory. Create captures the manager's callback and state, Change records each due time
 * the manager asks for, and CreateToken records the requested validity and then returns or throws
 * the next queued result. Calling _tick by hand stands for the timer firing. Each test queues one
 * result per tick before it builds the manager.
 */
using Chaos.Accounts.Ula.Client;
using Chaos.Diagnostics;
using Chaos.Utils;

namespace Chaos.Accounts.Tests;

/// <summary>
/// The token manager's refresh rules, with a timer the test fires by hand.
/// </summary>
public sealed class UlaTokenManagerTests : ITimerFactory, ITimer, IUlaTokenFactory
{
    /// <summary>
    /// One entry per expected CreateToken call, used in order; Dequeue on an empty queue throws
    /// InvalidOperationException.
    /// </summary>
    private readonly Queue<Func<string>> _tokens = new();
    private readonly List<TimeSpan> _dueTimes = [];
    private readonly List<TimeSpan> _requestedValidity = [];
    private TimerCallback _tick = null!;
    private object? _state;

    [Fact]
    public async Task TokenIsReplacedBeforeItExpires()
    {
        _tokens.Enqueue(() => "first");
        _tokens.Enqueue(() => "second");
        var manager = new UlaTokenManager(this, this, new EmptyLogSource());

        _tick(_state);
        Assert.Equal(UlaTokenState.Available, await manager.EnsureInitializedAsync());
        Assert.Equal("first", manager.UlaToken);
        // The refresh has to be scheduled sooner than the validity requested for the token just
        // issued, so a new token arrives before the old one runs out.
        Assert.True(_dueTimes[^1] < _requestedValidity[^1], "the next refresh must come before the token expires");

        _tick(_state);
        Assert.Equal("second", manager.UlaToken);
    }

    [Fact]
    public async Task FailedTokenIsRetriedSoonAndTheLastTokenKept()
    {
        _tokens.Enqueue(() => throw new UlaNativeException("no agent key"));
        _tokens.Enqueue(() => "token");
        _tokens.Enqueue(() => throw new UlaNativeException("no agent key"));
        var manager = new UlaTokenManager(this, this, new EmptyLogSource());

        _tick(_state);
        Assert.Equal(UlaTokenState.Unavailable, await manager.EnsureInitializedAsync());
        // After a failed fetch, the manager schedules the next try 10 seconds later.
        Assert.Equal(TimeSpan.FromSeconds(10), _dueTimes[^1]);

        _tick(_state);
        Assert.Equal(UlaTokenState.Available, manager.State);
        var refresh = _dueTimes[^1];

        _tick(_state);
        Assert.Equal(UlaTokenState.Unavailable, manager.State);
        Assert.Equal("token", manager.UlaToken);
        // After a success, a later failure must schedule the next try sooner than the normal
        // refresh, and the last good token stays readable.
        Assert.True(_dueTimes[^1] < refresh);
    }

    public ITimer Create(TimerCallback timer, object? state, TimeSpan dueTime, TimeSpan period)
    {
        _tick = timer;
        // The state is handed back unchanged on each manual tick, as a real timer would pass it.
        _state = state;
        return this;
    }

    public bool Change(TimeSpan dueTime, TimeSpan period)
    {
        _dueTimes.Add(dueTime);
        return true;
    }

    public string CreateToken(string issuer, TimeSpan expirationDuration)
    {
        _requestedValidity.Add(expirationDuration);
        return _tokens.Dequeue()();
    }

    public void Dispose()
    {
    }

    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}
