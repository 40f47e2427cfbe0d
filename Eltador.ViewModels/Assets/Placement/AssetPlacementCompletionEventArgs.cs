using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets.Placement;

/// <summary>A placement ended: placed, or cancelled by the user.</summary>
public class AssetPlacementCompletionEventArgs(AssetDefinition definition, bool succeeded) : EventArgs
{
    public AssetDefinition Definition { get; } = definition;
    public bool Succeeded { get; } = succeeded;
}
