using System.Collections.Concurrent;

namespace Eltador.ViewModels.MaterialLibrary;

/// <summary>
/// Loads the tiles' data from the library, once per material revision; a listing load can be
/// cancelled by its tile when the tile scrolls away.
/// </summary>
public class MaterialLoadingOperationManager(MaterialLibraryClient client)
{
    private readonly ConcurrentDictionary<(Guid, int), MaterialDefinition> _loaded = new();
    private readonly ConcurrentDictionary<Guid, CancellationTokenSource> _listingLoads = new();

    public async Task<MaterialDefinition> LoadMaterialMetaDataAsync(Guid id, int revision, OperationSchedule schedule = OperationSchedule.Immediate,
        CancellationToken cancellationToken = default)
    {
        if (_loaded.TryGetValue((id, revision), out var definition))
        {
            return definition;
        }
        using var load = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        if (schedule == OperationSchedule.Listing)
        {
            _listingLoads[id] = load;
        }
        try
        {
            definition = await client.GetMaterialAsync(id, revision, load.Token).ConfigureAwait(false);
            return _loaded[(id, revision)] = definition;
        }
        finally
        {
            _listingLoads.TryRemove(new KeyValuePair<Guid, CancellationTokenSource>(id, load));
        }
    }

    public void CancelLoadMaterialDefiniton(MaterialDefinitionViewModel material)
    {
        if (_listingLoads.TryRemove(material.Id, out var load))
        {
            load.Cancel();
        }
    }
}
