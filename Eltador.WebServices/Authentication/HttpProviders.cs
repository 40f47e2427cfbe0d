using System.Net.Http.Headers;
using Eltador.Network;

namespace Eltador.Authentication;

/// <summary>
/// Unauthorized sends through the given provider as it is; Authorized first sets the bearer token
/// that accessToken gives (and removes the header when it gives none).
/// </summary>
public class HttpProviders : IHttpProviders
{
    public HttpProviders(IHttpProvider httpProvider, Func<CancellationToken, Task<string?>> accessToken)
    {
        Unauthorized = httpProvider;
        Authorized = new BearerHttpProvider(httpProvider, accessToken);
    }

    public IHttpProvider Authorized { get; }

    public IHttpProvider Unauthorized { get; }

    private sealed class BearerHttpProvider(IHttpProvider httpProvider, Func<CancellationToken, Task<string?>> accessToken)
        : IHttpProvider
    {
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, TimeSpan? timeout = null,
            CancellationToken cancellationToken = default)
        {
            var token = await accessToken(cancellationToken).ConfigureAwait(false);
            request.Headers.Authorization = string.IsNullOrEmpty(token) ? null : new AuthenticationHeaderValue("Bearer", token);
            return await httpProvider.SendAsync(request, timeout, cancellationToken).ConfigureAwait(false);
        }
    }
}
