namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>Whether a scatter placement can be generated from the chosen variants.</summary>
public enum AssetDistributionState
{
    Default,
    NoAssetMeshes,
    Generated,
}
