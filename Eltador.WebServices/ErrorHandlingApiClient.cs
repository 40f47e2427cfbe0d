/*
 * Adds JSON bodies, typed results and error translation on top of the base ApiClient's sending.
 * Typed calls run through SendJsonAsync: ToContentAsync turns the body into content, the base
 * SendAsync sends it, EnsureSuccessAsync throws for a non-2xx status, and the text is then
 * deserialized with Options.SerializerSettings. Calls that return an HttpResponseMessage skip the
 * status check and hand back the response undisposed. GetPageAsync adds the page to the path and,
 * to load everything, repeats PostAsync<TResult> page by page.
 */
using System.Net;
using Eltador.Network;
using Eltador.WebServices.Errors;
using Newtonsoft.Json;

namespace Eltador.WebServices;

/// <summary>
/// The calls that return a typed result throw <see cref="ApiClientException"/> on a status other
/// than 2xx, with the <see cref="ApiError"/> the service sent (or one made from the status); the
/// calls that return the response leave its status to the caller.
/// </summary>
public class ErrorHandlingApiClient : ApiClient
{
    public ErrorHandlingApiClient(IHttpProvider httpProvider, IWebServiceEndpoint endpoint, string basePath = "")
        : base(httpProvider, endpoint, basePath)
    {
    }

    public Task<T> GetAsync<T>(string relativePath, CancellationToken cancellationToken = default) =>
        GetAsync<T>(GetUri(relativePath), cancellationToken);

    public Task<T> GetAsync<T>(Uri uri, CancellationToken cancellationToken = default) =>
        SendJsonAsync<T>(HttpMethod.Get, uri, null, cancellationToken);

    public Task<HttpResponseMessage> GetAsync(Uri uri, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Get, uri, null, cancellationToken);

    public Task<T> PostAsync<T>(object? body, string relativePath = "", CancellationToken cancellationToken = default) =>
        SendJsonAsync<T>(HttpMethod.Post, GetUri(relativePath), body, cancellationToken);

    /// <summary>
    /// Neither this call nor the untyped PutAsync checks the status, and the response is returned
    /// undisposed, so the caller reads StatusCode and disposes it.
    /// </summary>
    public async Task<HttpResponseMessage> PostAsync(object? body, string relativePath = "",
        CancellationToken cancellationToken = default) =>
        await SendAsync(HttpMethod.Post, GetUri(relativePath), await ToContentAsync(body).ConfigureAwait(false),
            cancellationToken).ConfigureAwait(false);

    public Task<T> PutAsync<T>(object? body, string relativePath = "", CancellationToken cancellationToken = default) =>
        SendJsonAsync<T>(HttpMethod.Put, GetUri(relativePath), body, cancellationToken);

    public async Task<HttpResponseMessage> PutAsync(object? body, string relativePath = "",
        CancellationToken cancellationToken = default) =>
        await SendAsync(HttpMethod.Put, GetUri(relativePath), await ToContentAsync(body).ConfigureAwait(false),
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Sends content to an absolute address, for example an upload URL the service handed out.
    /// </summary>
    public Task<HttpResponseMessage> PutAsync(HttpContent content, Uri uri, CancellationToken cancellationToken = default,
        TimeSpan? timeout = null) =>
        SendAsync(HttpMethod.Put, uri, content, cancellationToken, timeout);

    /// <summary>
    /// True when deleted, false when the service does not know the resource (404).
    /// </summary>
    public async Task<bool> DeleteAsync(string relativePath, CancellationToken cancellationToken = default)
    {
        // The response is disposed when the method ends, after its status has been read.
        using var response = await SendAsync(HttpMethod.Delete, GetUri(relativePath), null, cancellationToken)
            .ConfigureAwait(false);
        // This check runs before EnsureSuccessAsync, which would otherwise throw
        // ApiClientException for a 404.
        if (response.StatusCode == HttpStatusCode.NotFound)
            return false;
        await EnsureSuccessAsync(response, cancellationToken).ConfigureAwait(false);
        return true;
    }

    /// <summary>
    /// Posts the filter to relativePath?pageIndex=&amp;pageSize=. With <see cref="PageOptions.LoadAll"/>
    /// it asks for page after page until TotalCount values are in, and returns them as one page.
    /// </summary>
    public async Task<TResult> GetPageAsync<TFilter, TItem, TResult>(TFilter? filter, PageOptions pageOptions,
        string relativePath, CancellationToken cancellationToken = default)
        where TResult : PaginationResult<TItem>
    {
        // A PageSize above zero fetches one page: PageIndex 2 with PageSize 20 posts the filter to
        // "items?pageIndex=2&pageSize=20".
        if (!pageOptions.IsLoadAll)
            return await PostAsync<TResult>(filter, PagePath(relativePath, pageOptions), cancellationToken)
                .ConfigureAwait(false);

        // The first page returned becomes the result, and each later page's values are appended to
        // its Values collection.
        TResult? all = null;
        for (int pageIndex = 0; ; pageIndex++)
        {
            var page = await PostAsync<TResult>(filter,
                    PagePath(relativePath, new PageOptions { PageIndex = pageIndex, PageSize = PageOptions.LoadAllPageSize }),
                    cancellationToken)
                .ConfigureAwait(false);
            if (all == null)
                all = page;
            else
                foreach (var value in page.Values)
                    all.Values.Add(value);
            // An empty page ends the loop even when TotalCount is larger than what arrives.
            // Otherwise the loop stops once the collected values reach the latest TotalCount: 250
            // values take three requests that bring the count to 100, 200 and 250.
            if (page.Values.Count == 0 || all.Values.Count >= page.TotalCount)
            {
                // The merged result reads as a single page at index 0 whose size is the number of
                // values collected, such as 250.
                all.PageIndex = 0;
                all.PageSize = all.Values.Count;
                return all;
            }
        }
    }

    /// <summary>
    /// Shorthand for GetPageAsync when the result type is PaginationResult&lt;TItem&gt; itself.
    /// </summary>
    public Task<PaginationResult<TItem>> GetPagedAsync<TFilter, TItem>(TFilter? filter, PageOptions pageOptions,
        string relativePath, CancellationToken cancellationToken = default) =>
        GetPageAsync<TFilter, TItem, PaginationResult<TItem>>(filter, pageOptions, relativePath, cancellationToken);

    private static string PagePath(string relativePath, PageOptions pageOptions) =>
        $"{relativePath}?pageIndex={pageOptions.PageIndex}&pageSize={pageOptions.PageSize}";

    /// <summary>
    /// A body that is already HttpContent is sent as it is, and any other non-null object goes
    /// through the base's ToHttpContentAsync. A null body sends no content, as for GET.
    /// </summary>
    private async Task<HttpContent?> ToContentAsync(object? body) => body switch
    {
        null => null,
        HttpContent content => content,
        _ => await ToHttpContentAsync(body).ConfigureAwait(false)
    };

    private async Task<T> SendJsonAsync<T>(HttpMethod method, Uri uri, object? body, CancellationToken cancellationToken)
    {
        using var response = await SendAsync(method, uri, await ToContentAsync(body).ConfigureAwait(false),
            cancellationToken).ConfigureAwait(false);
        // The status is checked before reading, so an error body is never deserialized as T.
        await EnsureSuccessAsync(response, cancellationToken).ConfigureAwait(false);
        var text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        return JsonConvert.DeserializeObject<T>(text, Options.SerializerSettings)!;
    }

    private async Task EnsureSuccessAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        if (response.IsSuccessStatusCode)
            return;

        // The body is read first so that the same text can go into the fallback message.
        var text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        ApiError? error = null;
        try
        {
            // A JSON body that is not an error object may still deserialize, giving Kind Unknown
            // and a null Message; the check below treats that like no body.
            error = JsonConvert.DeserializeObject<ApiError>(text, Options.SerializerSettings);
        }
        catch (JsonException)
        {
            // Not an error body of the service, for example a proxy's page: made from the status below.
        }

        // Because && binds tighter than ||, a service error is kept when it has a known Kind or a
        // Message. Otherwise a 404 with an HTML page becomes Kind NotFound and Message "404 Not
        // Found: <html…".
        if (error == null || error.Kind == ApiErrorKind.Unknown && error.Message == null)
            error = new ApiError
            {
                Kind = response.StatusCode switch
                {
                    HttpStatusCode.NotFound => ApiErrorKind.NotFound,
                    HttpStatusCode.Conflict => ApiErrorKind.Conflict,
                    HttpStatusCode.Unauthorized => ApiErrorKind.Unauthorized,
                    HttpStatusCode.Forbidden => ApiErrorKind.Forbidden,
                    _ => ApiErrorKind.Unknown
                },
                Message = $"{(int)response.StatusCode} {response.ReasonPhrase}: {text}"
            };
        // The inner HttpRequestException carries the status code, so handlers that inspect
        // HttpRequestException.StatusCode still find it.
        throw new ApiClientException(error,
            new HttpRequestException(error.Message, null, response.StatusCode));
    }
}
