/*
 * Implements the catalogue reads on top of two calls through the base class's Authorized:
 * GetPagedAsync on "paged" and a filter posted to "filtered/keys". Every item read ends in
 * PageAsync. GetAllAsync and GetRangeAsync build a filter for FilterAsync, which asks for
 * PageOptions.LoadAll and keeps only the values. GetAsync reuses FilterAsync with a one-guid
 * filter and turns anything but one match into an ApiClientException.
 */
using Eltador.Authentication;
using Eltador.WebServices.Errors;
using Eltador.WebServices.Filters;
using Eltador.WebServices.Filters.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Eltador.WebServices;

/// <summary>
/// The read-only calls over the routes "paged" and "filtered/keys" under the base path; a single
/// item is found through a filter on its guid.
/// </summary>
public class ReadOnlyApiClient<TResponse, TFilter> : ErrorHandlingAuthorizableApiClient,
    IReadOnlyApiClient<TResponse, TFilter>
    where TFilter : FilterRequest?, new()
{
    public ReadOnlyApiClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint, string basePath)
        : base(httpProviders, endpoint, basePath)
    {
    }

    /// <summary>
    /// Throws a FilterNotFound error unless exactly one item has the guid.
    /// </summary>
    public virtual async Task<TResponse> GetAsync(Guid guid, CancellationToken cancellationToken = default)
    {
        // The implicit conversion from Guid makes a single-value OneOrMany, so the guid is sent as
        // a plain value, not an array.
        var filter = new TFilter { Guids = guid };
        var found = await FilterAsync(filter, cancellationToken).ConfigureAwait(false);
        // No match and several matches both fall through to the same error.
        if (found.Count == 1)
            return found.First();

        // The context holds the filter as serialized with Options.SerializerSettings and the short
        // type name, e.g. "LanguageResponse". There is no inner exception.
        throw new ApiClientException(new ApiError
        {
            Kind = ApiErrorKind.FilterNotFound,
            Context = new FilterNotFoundContext
            {
                RequestedFilter = JToken.FromObject(filter, JsonSerializer.Create(Options.SerializerSettings)),
                RequestedType = typeof(TResponse).Name
            },
            Message = $"No single {typeof(TResponse).Name} has the guid {guid}."
        }, null);
    }

    public virtual Task<ICollection<TResponse>> GetRangeAsync(IEnumerable<Guid> guids,
        CancellationToken cancellationToken = default) =>
        FilterAsync(new TFilter { Guids = new OneOrMany<Guid>(guids) }, cancellationToken);

    public virtual Task<ICollection<Guid>> GetKeysAsync(TFilter? filter, CancellationToken cancellationToken = default) =>
        Authorized.PostAsync<ICollection<Guid>>(filter, "filtered/keys", cancellationToken);

    public virtual Task<ICollection<TResponse>> GetAllAsync(CancellationToken cancellationToken = default) =>
        FilterAsync(default, cancellationToken);

    public virtual async Task<ICollection<TResponse>> FilterAsync(TFilter? filter,
        CancellationToken cancellationToken = default) =>
        (await PageAsync(filter, PageOptions.LoadAll, cancellationToken).ConfigureAwait(false)).Values;

    public virtual Task<PaginationResult<TResponse>> PageAsync(PageOptions pageOptions,
        CancellationToken cancellationToken = default) =>
        PageAsync(default, pageOptions, cancellationToken);

    public virtual Task<PaginationResult<TResponse>> PageAsync(TFilter? filter, PageOptions pageOptions,
        CancellationToken cancellationToken = default) =>
        Authorized.GetPagedAsync<TFilter, TResponse>(filter, pageOptions, "paged", cancellationToken);
}
