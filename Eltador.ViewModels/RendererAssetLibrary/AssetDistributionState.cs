namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>Whether a scatter placement can be confirmed: a distribution of the chosen variants is there (default), no variant is chosen, or nothing is generated yet.</summary>
public enum AssetDistributionState
{
    Default,
    NoAssetMeshes,
    NoDistribution,
}
