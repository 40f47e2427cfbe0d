using System.Text;
using Eltador.Network;
using Newtonsoft.Json;

namespace Eltador.WebServices;

/// <summary>
/// A client of one service: routes are resolved against the endpoint address plus a base path,
/// which is treated as a folder, and JSON follows the client's options.
/// </summary>
public class ApiClient
{
    public ApiClient(IHttpProvider httpProvider, IWebServiceEndpoint endpoint, string basePath = "")
    {
        HttpProvider = httpProvider;
        Endpoint = endpoint;
        BasePath = basePath;
    }

    public IHttpProvider HttpProvider { get; }

    public IWebServiceEndpoint Endpoint { get; }

    public string BasePath { get; }

    public ApiClientOptions Options { get; private set; } = new();

    /// <summary>
    /// The endpoint address with the base path appended.
    /// </summary>
    public Uri AbsoluteUri => BasePath.Length == 0
        ? Endpoint.Uri
        : new Uri(Endpoint.Uri, BasePath.EndsWith('/') ? BasePath : BasePath + "/");

    public void UseOptions(ApiClientOptions options) => Options = options;

    public Uri GetUri(string relativePath) =>
        relativePath.Length == 0 ? AbsoluteUri : new Uri(AbsoluteUri, relativePath);

    /// <summary>
    /// The value as JSON content written with the client's serializer settings.
    /// </summary>
    public Task<HttpContent> ToHttpContentAsync(object? value) =>
        Task.FromResult<HttpContent>(new StringContent(JsonConvert.SerializeObject(value, Options.SerializerSettings),
            Encoding.UTF8, "application/json"));

    public Task<HttpResponseMessage> PostAsync(HttpContent content, string relativePath = "",
        CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, GetUri(relativePath), content, cancellationToken);

    protected Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri uri, HttpContent? content,
        CancellationToken cancellationToken, TimeSpan? timeout = null) =>
        HttpProvider.SendAsync(new HttpRequestMessage(method, uri) { Content = content }, timeout, cancellationToken);
}
