/*
 * Models the agent's status reply. The backend part reports the health of its Oidc item. The local
 * part gives the OS user, the agent's active user and whether a proxy is in use, each flag with an
 * optional error string.
 */
namespace Chaos.Accounts.Ula.Dto;

public class BackendStatus
{
    public required StatusItem Oidc { get; init; }
}

public class ProxyStatus
{
    public required bool InUse { get; init; }
    public string? Error { get; init; }
}

public class LocalStatus
{
    public required string CurrentOSUser { get; init; }
    public string? ActiveUser { get; init; }
    public required ProxyStatus Proxy { get; init; }
}

public class StatusItem
{
    public required bool Healthy { get; init; }
    public string? Error { get; init; }    
}

public class StatusResponse
{
    public required BackendStatus Backend { get; init; }
    public required LocalStatus Local { get; init; }
}
