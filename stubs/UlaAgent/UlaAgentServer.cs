/*
 * Stand-in for the local account agent ("ULA") that the accounts code (016) calls over HTTP on
 * localhost. It listens on 127.0.0.1 (port 0 picks a free one) and, once started, writes the files
 * the accounts code reads under {data directory}/Chaos/UnifiedLogin: run/port and config.json; run/port
 * goes when it stops.
 * Every api/v1 call needs a bearer token of the ula-token stand-in ("ula1.<issuer>.<expiry>") that
 * has not expired, else 401. It holds one account: POST api/v1/login signs it in with a new access
 * token ("<account uuid>.<random>", so the web services stand-in keys its data by the account), POST api/v1/logout signs it out, GET api/v1/active_account answers 404 while nobody is signed in, GET api/v1/status
 * reports a healthy back end.
 */
using System.Globalization;
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace UlaAgent;

public sealed class UlaAgentServer : IAsyncDisposable
{
    public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);

    private readonly WebApplication _app;
    private readonly string _directory;
    private readonly UlaAccount _account;
    private readonly Lock _lock = new();
    private (string Token, DateTimeOffset Expiry)? _session;

    public UlaAgentServer(string dataDirectory, UlaAccount account, int port = 0)
    {
        _directory = Path.Combine(dataDirectory, "Chaos", "UnifiedLogin");
        _account = account;

        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, port));
        _app = builder.Build();

        var api = _app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
            IsValidUlaToken(context.HttpContext.Request.Headers.Authorization.ToString()) ? await next(context) : Results.Unauthorized());
        api.MapPost("/login", () =>
        {
            SignIn();
            return Results.NoContent();
        });
        api.MapPost("/logout", () =>
        {
            SignOut();
            return Results.NoContent();
        });
        api.MapGet("/active_account", () => ActiveAccount() is { } active ? Results.Json(active) : Results.NotFound());
        api.MapGet("/status", () => Results.Json(new
        {
            backend = new { oidc = new { healthy = true, error = (string?)null } },
            local = new
            {
                currentOSUser = $@"{Environment.UserDomainName}\{Environment.UserName}",
                activeUser = IsSignedIn ? _account.Email : null,
                proxy = new { inUse = false, error = (string?)null }
            }
        }));
    }

    public int Port { get; private set; }

    public bool IsSignedIn
    {
        get
        {
            lock (_lock)
                return _session is not null;
        }
    }

    public async Task StartAsync(CancellationToken cancellationToken = default)
    {
        await _app.StartAsync(cancellationToken);
        Port = new Uri(_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;

        Directory.CreateDirectory(Path.Combine(_directory, "run"));
        await File.WriteAllTextAsync(Path.Combine(_directory, "run", "port"), Port.ToString(CultureInfo.InvariantCulture), cancellationToken);
        await File.WriteAllTextAsync(Path.Combine(_directory, "config.json"), JsonSerializer.Serialize(Settings(), new JsonSerializerOptions { WriteIndented = true }), cancellationToken);
    }

    public void SignOut()
    {
        lock (_lock)
            _session = null;
    }

    public void SignIn()
    {
        lock (_lock)
            _session = ($"{_account.Uuid}.{Guid.NewGuid():N}", DateTimeOffset.UtcNow + AccessTokenLifetime);
    }

    public Task WaitForShutdownAsync(CancellationToken cancellationToken = default) => _app.WaitForShutdownAsync(cancellationToken);

    /// <summary>Stops serving and removes run/port, so the accounts code no longer sees the agent running.</summary>
    public async ValueTask DisposeAsync()
    {
        await _app.DisposeAsync();
        File.Delete(Path.Combine(_directory, "run", "port"));
    }

    private object? ActiveAccount()
    {
        lock (_lock)
        {
            if (_session is not { } session)
                return null;

            return new
            {
                accessToken = session.Token,
                accessTokenExpiry = session.Expiry.ToUnixTimeSeconds(),
                accountDetails = new { uuid = _account.Uuid, active = true, email = _account.Email, firstName = _account.FirstName, lastName = _account.LastName }
            };
        }
    }

    /// <summary>
    /// The agent's settings file in the accounts code's format (snake_case keys).
    /// </summary>
    private object Settings() => new Dictionary<string, object>
    {
        ["backend"] = new Dictionary<string, object> { ["url"] = $"http://127.0.0.1:{Port}/" },
        ["application"] = new Dictionary<string, object> { ["loglevel"] = "info", ["logs_dir"] = Path.Combine(_directory, "logs") },
        ["http"] = new Dictionary<string, object>
        {
            ["host"] = $"127.0.0.1:{Port}", ["read_timeout"] = 30, ["write_timeout"] = 30, ["idle_timeout"] = 120, ["shutdown_timeout"] = 5
        },
        ["oauth"] = new Dictionary<string, object> { ["redirect_path"] = "/callback", ["client_id"] = "ula", ["dial_timeout"] = 10, ["timeout"] = 30 },
        ["sso"] = new Dictionary<string, object> { ["dial_timeout"] = 10, ["timeout"] = 30 },
        ["db"] = new Dictionary<string, object> { ["path"] = _directory, ["dbname"] = "ula.db", ["username"] = Environment.UserName },
        ["auth_token"] = new Dictionary<string, object> { ["expiration"] = 900 },
        ["proxy"] = new Dictionary<string, object> { ["enabled"] = "false", ["url"] = "" }
    };

    private static bool IsValidUlaToken(string authorization)
    {
        const string prefix = "Bearer ula1.";
        if (!authorization.StartsWith(prefix, StringComparison.Ordinal))
            return false;

        var expiry = authorization[(authorization.LastIndexOf('.') + 1)..];
        return long.TryParse(expiry, NumberStyles.None, CultureInfo.InvariantCulture, out var seconds)
               && DateTimeOffset.FromUnixTimeSeconds(seconds) > DateTimeOffset.UtcNow;
    }
}
