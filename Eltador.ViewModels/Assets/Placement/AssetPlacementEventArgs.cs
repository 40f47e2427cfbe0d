using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets.Placement;

/// <summary>An asset to place: its definition, the library it comes from and the mode (null: the default).</summary>
public class AssetPlacementEventArgs(AssetDefinition definition, AssetSourceType sourceType, AssetPlacementMode? placementMode) : EventArgs
{
    public AssetDefinition Definition { get; } = definition;
    public AssetSourceType SourceType { get; } = sourceType;
    public AssetPlacementMode? PlacementMode { get; } = placementMode;
}
