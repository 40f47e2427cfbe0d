using Eltador.ViewModels.Assets.Placement;

namespace Eltador.ViewModels.Assets;

/// <summary>A placement mode as the tile's placement menu lists it; the default one is shown bold.</summary>
public partial class AssetPlacementModeViewModel(AssetPlacementMode value, bool isDefault)
{
    public AssetPlacementMode Value { get; } = value;
    public string Text => Value.DisplayName;
    public bool IsDefault { get; } = isDefault;
}
