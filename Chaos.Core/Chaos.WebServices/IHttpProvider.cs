namespace Chaos.WebServices;

public interface IHttpProvider
{
    /// <summary>
    /// Completes when the response headers are read; the content can then be streamed. A null
    /// timeout waits as long as the token allows.
    /// </summary>
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, TimeSpan? timeout = null, CancellationToken cancellationToken = default);
}
