/*
 * JSON calls on one endpoint: a relative path is resolved against the endpoint's URI. A status
 * outside 2xx throws HttpRequestException with that StatusCode; a failed connection throws the
 * provider's HttpRequestException (HttpRequestError.ConnectionError) as it is.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using Chaos.WebServices.Endpoints;

namespace Chaos.WebServices;

public sealed class ApiClient(IHttpProvider httpProvider, IEndpoint endpoint, ApiClientOptions options)
{
    public async Task<T> GetAsync<T>(string path, CancellationToken cancellationToken = default)
    {
        using var response = await SendAsync(new HttpRequestMessage(HttpMethod.Get, new Uri(endpoint.Uri, path)), cancellationToken).ConfigureAwait(false);
        await using var stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);

        return (await JsonSerializer.DeserializeAsync<T>(stream, options.JsonSerializerOptions, cancellationToken).ConfigureAwait(false))!;
    }

    public async Task PostAsync<TRequest>(string path, TRequest body, CancellationToken cancellationToken = default)
    {
        var content = new StringContent(JsonSerializer.Serialize(body, options.JsonSerializerOptions));
        content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

        using var response = await SendAsync(new HttpRequestMessage(HttpMethod.Post, new Uri(endpoint.Uri, path)) { Content = content }, cancellationToken).ConfigureAwait(false);
    }

    private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        using (request)
        {
            var response = await httpProvider.SendAsync(request, null, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
                return response;

            response.Dispose();
            throw new HttpRequestException($"{request.Method} {request.RequestUri} answered {(int)response.StatusCode} {response.ReasonPhrase}.", null, response.StatusCode);
        }
    }
}
