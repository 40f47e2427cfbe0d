/*
 * Wraps IHttpProvider.SendAsync in GET, POST and PUT helpers. The typed helpers build the request,
 * await the response, dispose of it once read, and pass it through ReadJsonAsync, which throws on
 * a failed status before it deserializes the body with Newtonsoft. GetUrlEncodedAsync feeds into
 * GetJsonAsync, and the typed PostAsync into PostJsonAsync. Only PutAsync forwards a timeout; the
 * other helpers pass null, so the provider's default applies.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using Eltador.WebServices.Utils;
using Newtonsoft.Json;

namespace Eltador.Network;

/// <summary>
/// Short forms of the common requests on an <see cref="IHttpProvider"/>, with JSON bodies
/// written and read by Newtonsoft's default settings.
/// </summary>
public static class HttpProviderExtensions
{
    public static Task<HttpResponseMessage> GetAsync(this IHttpProvider provider, Uri uri,
        CancellationToken cancellationToken = default) =>
        provider.SendAsync(new HttpRequestMessage(HttpMethod.Get, uri), null, cancellationToken);

    public static async Task<T> GetJsonAsync<T>(this IHttpProvider provider, Uri uri,
        CancellationToken cancellationToken = default)
    {
        // The response is disposed only after ReadJsonAsync has read the whole body as a string.
        using var response = await provider.GetAsync(uri, cancellationToken).ConfigureAwait(false);
        return await ReadJsonAsync<T>(response, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends the public properties of the request as query parameters (nulls left out, enums by
    /// name) and reads the JSON answer.
    /// </summary>
    public static Task<TResponse> GetUrlEncodedAsync<TRequest, TResponse>(this IHttpProvider provider, Uri uri,
        TRequest request, CancellationToken cancellationToken = default)
    {
        var builder = UrlBuilder.From(uri);
        // Reflection runs over TRequest, not the runtime type, so properties found only on a
        // subclass are not sent. A null property value reaches AddQuery as null and is dropped.
        // The invariant culture keeps numbers fixed, e.g. 1.5 stays "1.5" under any culture.
        foreach (var property in typeof(TRequest).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            builder.AddQuery(property.Name,
                property.GetValue(request) is { } value ? Convert.ToString(value, CultureInfo.InvariantCulture) : null);
        // No relative path is set, so the query is added to the given URI as it stands.
        return provider.GetJsonAsync<TResponse>(builder.Build(), cancellationToken);
    }

    public static Task<HttpResponseMessage> PostAsync(this IHttpProvider provider, Uri uri, HttpContent content,
        CancellationToken cancellationToken = default) =>
        provider.SendAsync(new HttpRequestMessage(HttpMethod.Post, uri) { Content = content }, null, cancellationToken);

    public static Task<HttpResponseMessage> PostJsonAsync(this IHttpProvider provider, Uri uri, object body,
        CancellationToken cancellationToken = default) =>
        provider.PostAsync(uri, ToJsonContent(body), cancellationToken);

    public static async Task<TResponse> PostAsync<TRequest, TResponse>(this IHttpProvider provider, Uri uri,
        TRequest body, CancellationToken cancellationToken = default)
    {
        // A null body is serialized as the JSON literal null.
        using var response = await provider.PostJsonAsync(uri, body!, cancellationToken).ConfigureAwait(false);
        return await ReadJsonAsync<TResponse>(response, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// The URI comes first here, unlike the API clients' PutAsync.
    /// </summary>
    public static Task<HttpResponseMessage> PutAsync(this IHttpProvider provider, Uri uri, HttpContent content,
        CancellationToken cancellationToken = default, TimeSpan? timeout = null) =>
        provider.SendAsync(new HttpRequestMessage(HttpMethod.Put, uri) { Content = content }, timeout, cancellationToken);

    /// <summary>
    /// UTF-8 text with the content type application/json.
    /// </summary>
    private static StringContent ToJsonContent(object body) =>
        new(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

    private static async Task<T> ReadJsonAsync<T>(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        // Throws HttpRequestException for any status outside 200–299, so the body of an error
        // response is never parsed here.
        response.EnsureSuccessStatusCode();
        var text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        // A body of JSON null yields null despite the non-null return type.
        return JsonConvert.DeserializeObject<T>(text)!;
    }
}
