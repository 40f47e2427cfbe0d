/*
 * Drives ChaosAccountManager through EnsureInitializedAsync against the agent server that
 * AgentTestBase starts for each test, and checks which AccountState each agent condition leads to.
 * A signed-in agent gives Authenticated with the account and a token, and an agent with nobody
 * signed in gives Unauthenticated. A stopped agent, or a token the agent refuses, gives
 * Unavailable. CreateManager connects a token manager and an API client to the agent's loopback
 * port, and each test sets up the agent (signed in or disposed) before it creates the manager.
 */
using Chaos.Accounts.Services;
using Chaos.Accounts.Ula.Client;
using Chaos.Diagnostics;
using Chaos.Utils;
using Chaos.WebServices;
using Chaos.WebServices.Endpoints;

namespace Chaos.Accounts.Tests;

/// <summary>
/// How the manager maps the agent's answers to its state, against the account-agent stand-in on a
/// free loopback port, with tokens from the ula-token stand-in library.
/// </summary>
public sealed class ChaosAccountManagerTests : AgentTestBase
{
    [Fact]
    public async Task SignedInAccountIsAuthenticated()
    {
        Agent.SignIn();
        using var manager = CreateManager(new UlaTokenFactory());

        Assert.Equal(AccountState.Authenticated, await InitializedStateAsync(manager));
        // The manager's account must match the agent's account in all four fields: uuid, email,
        // first name and last name.
        Assert.Equal(new ChaosAccount(Account.Uuid, Account.Email, Account.FirstName, Account.LastName), manager.Account);
        Assert.False(string.IsNullOrEmpty(manager.AccessToken));
    }

    [Fact]
    public async Task SignedInAccountSignsOutThroughTheAgent()
    {
        Agent.SignIn();
        using var manager = CreateManager(new UlaTokenFactory());
        Assert.Equal(AccountState.Authenticated, await InitializedStateAsync(manager));

        await manager.LogoutAsync();

        // Logging out has to reach the agent itself, so afterwards the agent reports that nobody
        // is signed in.
        Assert.False(Agent.IsSignedIn);
    }

    [Fact]
    public async Task NobodySignedInIsUnauthenticated()
    {
        using var manager = CreateManager(new UlaTokenFactory());

        Assert.Equal(AccountState.Unauthenticated, await InitializedStateAsync(manager));
        Assert.Null(manager.Account);
    }

    [Fact]
    public async Task AgentNotRunningIsUnavailable()
    {
        // The agent is disposed before the manager exists, so every call to its port fails; the
        // manager must treat that as Unavailable, not Unauthenticated.
        await Agent.DisposeAsync();
        using var manager = CreateManager(new UlaTokenFactory());

        Assert.Equal(AccountState.Unavailable, await InitializedStateAsync(manager));
    }

    [Fact]
    public async Task TokenRefusedByTheAgentIsUnavailable()
    {
        Agent.SignIn();
        // The agent is signed in, but every token this factory makes is already a minute past
        // expiry, so the agent refuses it; the manager must then report Unavailable and expose no
        // account.
        using var manager = CreateManager(new ExpiredTokenFactory());

        Assert.Equal(AccountState.Unavailable, await InitializedStateAsync(manager));
        Assert.Null(manager.Account);
    }

    /// <summary>
    /// Puts a 20-second bound on initialization, so a hung call fails the test with a timeout
    /// instead of stalling the run.
    /// </summary>
    private static Task<AccountState> InitializedStateAsync(IChaosAccountManager manager)
        => manager.EnsureInitializedAsync().WaitAsync(TimeSpan.FromSeconds(20));

    private ChaosAccountManager CreateManager(IUlaTokenFactory tokenFactory)
    {
        var log = new EmptyLogSource();
        var timers = new NativeTimerFactory();
        var tokenManager = new UlaTokenManager(tokenFactory, timers, log);
        // The endpoint uses the port this test's agent picked at start, so each manager talks only
        // to its own agent.
        var apiClient = new UlaApiClient(new HttpProvider(), tokenManager, new Endpoint(new Uri($"http://localhost:{Agent.Port}/")));
        return new ChaosAccountManager(apiClient, tokenManager, timers, log);
    }

    private sealed class ExpiredTokenFactory : IUlaTokenFactory
    {
        /// <summary>
        /// Builds the issuer and a Unix time 60 seconds before now into the string, e.g.
        /// "ula1.&lt;issuer&gt;.&lt;now − 60&gt;", whatever expiration duration is asked for.
        /// </summary>
        public string CreateToken(string issuer, TimeSpan expirationDuration)
            => $"ula1.{issuer}.{DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeSeconds()}";
    }
}
