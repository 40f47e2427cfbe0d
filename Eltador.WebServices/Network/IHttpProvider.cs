namespace Eltador.Network;

/// <summary>
/// Sends HTTP requests; a null timeout means the provider's default, Timeout.InfiniteTimeSpan none.
/// </summary>
public interface IHttpProvider
{
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, TimeSpan? timeout = null,
        CancellationToken cancellationToken = default);
}
