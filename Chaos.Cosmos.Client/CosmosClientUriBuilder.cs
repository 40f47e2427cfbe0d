using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Cosmos;

namespace Chaos.Cosmos.Client;

/// <summary>
/// The address of the online catalogue's page for one client (asset library, renderer, material
/// generator), with the client's context as query parameters.
/// </summary>
public partial class CosmosClientUriBuilder(CosmosClientType clientType)
{
    private string? _context;

    public CosmosClientUriBuilder WithContext(string? context)
    {
        _context = context;
        return this;
    }

    public Uri Build()
    {
        var builder = new UriBuilder(CosmosBrowserViewModel.CatalogueAddress);
        var query = $"client={Uri.EscapeDataString(clientType.ToString())}";
        if (!string.IsNullOrEmpty(_context))
        {
            query += $"&context={Uri.EscapeDataString(_context)}";
        }
        builder.Query = query;
        return builder.Uri;
    }
}
