using Eltador.ViewModels.Assets.Cosmos;
using Eltador.ViewModels.Assets.Placement;
using Eltador.ViewModels.Cosmos;

namespace Eltador.ViewModels.RendererAssetLibrary.Cosmos;

/// <summary>The online catalogue's browser of the renderer's asset library: its availability, and the errors of the placements it starts.</summary>
public class RendererCosmosBrowserViewModel : CosmosBrowserViewModel
{
    private readonly IAssetPlacementController _placementController;

    public RendererCosmosBrowserViewModel(IAssetPlacementController placementController)
    {
        _placementController = placementController;
        ClientType = CosmosClientType.RendererAssetLibrary;
    }

    public event EventHandler<AssetPlacementErrorEventArgs>? AssetPlacementError
    {
        add => _placementController.AssetPlacementError += value;
        remove => _placementController.AssetPlacementError -= value;
    }
}
