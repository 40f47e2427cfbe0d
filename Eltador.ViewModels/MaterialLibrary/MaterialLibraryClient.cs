using System.Net.Http.Json;
using Eltador.Endpoints;

namespace Eltador.ViewModels.MaterialLibrary;

/// <summary>A category of the online material library.</summary>
public record MaterialCategory(Guid Id, string Name);

/// <summary>A material of the listing: its id and revision (its data is loaded per tile).</summary>
public record MaterialListing(Guid Id, int Revision);

/// <summary>The query of the listing; null filters take everything.</summary>
public record MaterialQuery(Guid? CategoryId, string? Search, bool NewOnly, bool? Natural, bool? Smart, bool? Own);

/// <summary>
/// The online material library's web service: its categories, the listing by query, each
/// material's data, and its material package.
/// </summary>
public class MaterialLibraryClient(IWebServiceEndpoint endpoint)
{
    public static EndpointDependant<string> Endpoint { get; } = new()
    {
        Production = "https://api.material-library.example/v1/",
        Sandbox = "https://api-sbx.material-library.example/v1/",
        Local = "https://localhost:44351/"
    };

    private readonly HttpClient _httpClient = new() { BaseAddress = endpoint.Uri };

    public async Task<IReadOnlyList<MaterialCategory>> GetCategoriesAsync(CancellationToken cancellationToken = default) =>
        await _httpClient.GetFromJsonAsync<MaterialCategory[]>("categories", cancellationToken).ConfigureAwait(false) ?? [];

    public async Task<IReadOnlyList<MaterialListing>> GetMaterialsAsync(MaterialQuery query, CancellationToken cancellationToken = default)
    {
        var parameters = new List<string>();
        if (query.CategoryId is { } category)
            parameters.Add("category=" + category);
        if (!string.IsNullOrWhiteSpace(query.Search))
            parameters.Add("search=" + Uri.EscapeDataString(query.Search.Trim()));
        if (query.NewOnly)
            parameters.Add("new=true");
        if (query.Natural is { } natural)
            parameters.Add("natural=" + natural.ToString().ToLowerInvariant());
        if (query.Smart is { } smart)
            parameters.Add("smart=" + smart.ToString().ToLowerInvariant());
        if (query.Own is { } own)
            parameters.Add("own=" + own.ToString().ToLowerInvariant());
        var uri = "materials" + (parameters.Count > 0 ? "?" + string.Join("&", parameters) : "");
        return await _httpClient.GetFromJsonAsync<MaterialListing[]>(uri, cancellationToken).ConfigureAwait(false) ?? [];
    }

    public async Task<MaterialDefinition> GetMaterialAsync(Guid id, int revision, CancellationToken cancellationToken = default) =>
        await _httpClient.GetFromJsonAsync<MaterialDefinition>($"materials/{id}?revision={revision}", cancellationToken).ConfigureAwait(false)
        ?? throw new InvalidDataException($"The library sent no data for material {id}.");

    public Task<byte[]> GetPackageAsync(Guid id, CancellationToken cancellationToken = default) =>
        _httpClient.GetByteArrayAsync($"materials/{id}/package", cancellationToken);
}

public static class MaterialLibraryEndpoints
{
    public static IWebServiceEndpoint UseMaterialLibraryEndpoint(this IWebServiceEndpoints endpoints) => endpoints.CreateEndpoint(MaterialLibraryClient.Endpoint);
}
