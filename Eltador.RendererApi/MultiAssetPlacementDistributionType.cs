namespace Eltador.RendererApi;

/// <summary>How the renderer's scatter placement spreads the assets over the area.</summary>
public enum MultiAssetPlacementDistributionType
{
    Uniform,
    Jitter,
    Random,
}
