/*
 * Wraps the unauthenticated HTTP provider. For requests to the vendor's host or its subdomains, it
 * sets a Bearer Authorization header from the account manager's current token before passing the
 * request on; other requests go through untouched.
 */
using System;
using Autofac.Features.AttributeFilters;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Chaos.WebServices;

namespace Chaos.Accounts.Services;

/// <summary>
/// KeyFilter makes Autofac inject the provider registered under the Authorization.None key.
/// </summary>
public sealed class AuthenticatedHttpProvider(
    [KeyFilter(Authorization.None)] IHttpProvider httpProvider,
    IChaosAccountManager accountManager
) : IHttpProvider
{
    private readonly IHttpProvider _httpProvider = httpProvider;
    private readonly IChaosAccountManager _accountManager = accountManager;

    public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
    {
        var domain = request.RequestUri?.Host;

        // Waits for the first poll so the token isn't read before one exists; an empty token
        // removes any Authorization header the caller set.
        if (domain is not null && IsChaosDomain(domain))
        {
            await _accountManager.EnsureInitializedAsync(cancellationToken).ConfigureAwait(false);
            var accessToken = _accountManager.AccessToken;

            request.Headers.Authorization = !string.IsNullOrEmpty(accessToken)
                ? new AuthenticationHeaderValue(scheme: "Bearer", parameter: accessToken)
                : null;
        }

        return await _httpProvider.SendAsync(request, timeout, cancellationToken);
    }

    /// <summary>
    /// Matches the exact host or a suffix that begins with a dot: api.vendor.example matches, but
    /// xvendor.example doesn't.
    /// </summary>
    private static bool IsChaosDomain(string domain)
        => domain.Equals("vendor.example", StringComparison.OrdinalIgnoreCase) ||
            domain.EndsWith(".vendor.example", StringComparison.OrdinalIgnoreCase);
}
