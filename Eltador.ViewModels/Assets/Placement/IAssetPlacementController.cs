namespace Eltador.ViewModels.Assets.Placement;

/// <summary>Places library assets into the CAD model and tells when a placement starts and ends.</summary>
public interface IAssetPlacementController
{
    event EventHandler<AssetPlacementEventArgs>? AssetPlacementStarted;
    event EventHandler<AssetPlacementCompletionEventArgs>? AssetPlacementEnded;
    event EventHandler<AssetPlacementErrorEventArgs>? AssetPlacementError;

    bool IsPlacementOngoing { get; }

    IReadOnlyList<AssetPlacementMode> PlacementModes { get; }

    /// <summary>Starts placing the asset; the events tell how it ends.</summary>
    void BeginAssetPlacement(AssetPlacementEventArgs placement);
}
