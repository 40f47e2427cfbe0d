/*
 * Lets the provider report whether the licence service runs, as a property or by asynchronous
 * query.
 */
namespace Eltador.License.Services;

/// <summary>Whether the licence service answers.</summary>
public enum CgAuthStatus
{
    Unknown,
    NotRunning,
    Running,
}

public partial interface ICgAuthInfoProvider
{
    CgAuthStatus Status { get; }

    Task<CgAuthStatus> GetStatusAsync();
}
