/*
 * Declares the read operations of a catalogue client, generic over the item returned and its
 * filter type. In ReadOnlyApiClient every list read here ends in the paged call, and GetAllAsync
 * and the one-argument PageAsync pass a null filter.
 */
namespace Eltador.WebServices;

/// <summary>
/// The reads every catalogue client offers: by guid, by filter, by page, and the matching keys.
/// </summary>
public interface IReadOnlyApiClient<TResponse, TFilter>
{
    Task<TResponse> GetAsync(Guid guid, CancellationToken cancellationToken = default);

    Task<ICollection<TResponse>> GetRangeAsync(IEnumerable<Guid> guids, CancellationToken cancellationToken = default);

    Task<ICollection<Guid>> GetKeysAsync(TFilter? filter, CancellationToken cancellationToken = default);

    Task<ICollection<TResponse>> GetAllAsync(CancellationToken cancellationToken = default);

    Task<ICollection<TResponse>> FilterAsync(TFilter? filter, CancellationToken cancellationToken = default);

    /// <summary>
    /// Same as the overload below with no filter.
    /// </summary>
    Task<PaginationResult<TResponse>> PageAsync(PageOptions pageOptions, CancellationToken cancellationToken = default);

    /// <summary>
    /// The result carries the requested page together with TotalCount over all pages.
    /// </summary>
    Task<PaginationResult<TResponse>> PageAsync(TFilter? filter, PageOptions pageOptions,
        CancellationToken cancellationToken = default);
}
