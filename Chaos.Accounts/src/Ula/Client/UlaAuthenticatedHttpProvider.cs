/*
 * Wraps an unauthenticated HTTP provider so that each request carries the agent token. It waits
 * until the token manager reaches Available or Unavailable. It then sets or clears the bearer
 * header and forwards the request with its timeout and cancellation unchanged.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autofac.Features.AttributeFilters;
using Chaos.WebServices;

namespace Chaos.Accounts.Ula.Client;

public sealed class UlaAuthenticatedHttpProvider : IHttpProvider
{
    private readonly IHttpProvider _httpProvider;
    private readonly IUlaTokenManager _tokenManager;

    public UlaAuthenticatedHttpProvider(
        [KeyFilter(Authorization.NoAuthorization)] IHttpProvider httpProvider,
        IUlaTokenManager tokenManager)
    {
        _httpProvider = httpProvider;
        _tokenManager = tokenManager;   
    }

    public async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default)
    {
        // The first requests wait here until the first token attempt finishes; cancelling the
        // token ends that wait with a cancellation.
        await _tokenManager.EnsureInitializedAsync(cancellationToken).ConfigureAwait(false);
        var authorization = _tokenManager.UlaToken;
        // A null or empty token removes any Authorization header already on the request instead of
        // sending an empty bearer value.
        request.Headers.Authorization = string.IsNullOrEmpty(authorization)
            ? null
            : new AuthenticationHeaderValue("Bearer", authorization);

        return await _httpProvider.SendAsync(request, timeout, cancellationToken).ConfigureAwait(false);
    }
}
