using Eltador.Network;
using Eltador.Threading.Tasks;

namespace Eltador.Http;

/// <summary>
/// Sends requests through one shared HttpClient; each request gets its own time limit, 100 s
/// unless the caller passes one.
/// </summary>
public class HttpProvider : IHttpProvider
{
    public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(100);

    private readonly HttpClient _client;

    /// <summary>
    /// A null handler uses the default one.
    /// </summary>
    public HttpProvider(HttpMessageHandler? handler)
    {
        _client = new HttpClient(handler ?? new SocketsHttpHandler()) { Timeout = Timeout.InfiniteTimeSpan };
    }

    public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, TimeSpan? timeout = null,
        CancellationToken cancellationToken = default)
    {
        using var source = CancellationTokens.WithTimeout(cancellationToken, timeout ?? DefaultTimeout);
        return await _client.SendAsync(request, source.Token).ConfigureAwait(false);
    }
}
