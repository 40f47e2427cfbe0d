/*
 * Lets an IHttpProvider stand where a HttpMessageHandler is expected (e.g. a gRPC channel).
 */
namespace Chaos.WebServices.Extensions;

public static class HttpProviderExtensions
{
    public static HttpMessageHandler AsHttpMessageHandler(this IHttpProvider provider) => new HttpProviderMessageHandler(provider);

    private sealed class HttpProviderMessageHandler(IHttpProvider provider) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => provider.SendAsync(request, null, cancellationToken);
    }
}
