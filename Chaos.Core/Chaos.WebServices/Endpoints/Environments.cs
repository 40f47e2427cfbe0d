/*
 * Picks production or staging from the account back end's URL: a host starting with "dev." or
 * holding "staging" means staging. The setting CHAOS_ENDPOINT_BASE_URL (environment variable, or
 * the constructor's baseUrlOverride) replaces scheme, host and port of every endpoint, keeping its
 * path, so that all services can be pointed at this machine.
 */
using Chaos.Diagnostics;

namespace Chaos.WebServices.Endpoints;

public sealed class Environments : IEnvironments
{
    public const string BaseUrlOverrideVariable = "CHAOS_ENDPOINT_BASE_URL";

    private readonly bool _isStaging;
    private readonly Uri? _baseUrlOverride;

    public Environments(string? backendUrl, ILogSource logger, string? baseUrlOverride = null)
    {
        _isStaging = Uri.TryCreate(backendUrl, UriKind.Absolute, out var backend)
                     && (backend.Host.StartsWith("dev.", StringComparison.OrdinalIgnoreCase)
                         || backend.Host.Contains("staging", StringComparison.OrdinalIgnoreCase));

        baseUrlOverride ??= Environment.GetEnvironmentVariable(BaseUrlOverrideVariable);
        if (!string.IsNullOrEmpty(baseUrlOverride))
            _baseUrlOverride = new Uri(baseUrlOverride, UriKind.Absolute);

        logger.Info($"Using the {(_isStaging ? "staging" : "production")} environment{(_baseUrlOverride is null ? "" : $" at {_baseUrlOverride}")}.");
    }

    public IEndpoint CreateEndpoint(EnvironmentDependant<string> addresses)
    {
        var uri = new Uri(_isStaging ? addresses.Staging : addresses.Production, UriKind.Absolute);

        if (_baseUrlOverride is not null)
            uri = new UriBuilder(uri) { Scheme = _baseUrlOverride.Scheme, Host = _baseUrlOverride.Host, Port = _baseUrlOverride.Port }.Uri;

        return new Endpoint(uri);
    }
}
