/*
 * Bundles an account error code with optional details about the OS and agent users, the agent
 * backend's health and the proxy. Values are supplied in an object initializer through init-only
 * properties that write readonly fields. The constructor and the implicit conversion let a bare
 * error code stand in for the whole struct.
 */
using System.Diagnostics.CodeAnalysis;

namespace Chaos.Accounts.Services;

/// <summary>
/// Chaos Account error details.
/// </summary>
public readonly struct ChaosAccountErrorDetails
{
    private readonly ChaosAccountError _error;
    private readonly string? _activeUserEmail;
    private readonly string? _osUser;
    private readonly string? _ulaOsUser;
    private readonly bool? _isBackendHealthy;
    private readonly bool? _isProxyUsed;
    private readonly string? _backendError;
    private readonly string? _proxyError;

    /// <summary>
    /// SetsRequiredMembers lets `new ChaosAccountErrorDetails(error)` compile without also setting
    /// the required Error property, because this constructor assigns it.
    /// </summary>
    [SetsRequiredMembers]
    public ChaosAccountErrorDetails(ChaosAccountError error)
    {
        _backendError = null;
        _proxyError = null;
        _activeUserEmail = null;
        _isBackendHealthy = null;
        _isProxyUsed = null;
        _osUser = null;
        _ulaOsUser = null;
        _error = error;
    }

    /// <summary>
    /// Error.
    /// </summary>
    public required ChaosAccountError Error { init => _error = value; }

    /// <summary>
    /// Email address of the active user account.
    /// </summary>
    public string? ActiveUserEmail { init => _activeUserEmail = value; }

    /// <summary>
    /// OS user.
    /// </summary>
    public string? OsUser { init => _osUser = value; }

    /// <summary>
    /// ULA OS user.
    /// </summary>
    public string? UlaOsUser { init => _ulaOsUser = value; }

    /// <summary>
    /// Is ULA backend service is healthy.
    /// </summary>
    public bool? IsBackendHealthy { init => _isBackendHealthy = value; }

    /// <summary>
    /// Is Proxy service is being used.
    /// </summary>
    public bool? IsProxyUsed { init => _isProxyUsed = value; }

    /// <summary>
    /// ULA backend error.
    /// </summary>
    public string? BackendError { init => _backendError = value; }

    /// <summary>
    /// Proxy error.
    /// </summary>
    public string? ProxyError { init => _proxyError = value; }

    /// <summary>
    /// Lets a bare ChaosAccountError be used wherever details are expected; every optional value
    /// then stays null.
    /// </summary>
    public static implicit operator ChaosAccountErrorDetails(ChaosAccountError error)
        => new(error);
}
