namespace Eltador.ViewModels.Cosmos;

/// <summary>Which product part an online catalogue (Cosmos) browser serves.</summary>
public enum CosmosClientType
{
    AssetLibrary,
    RendererAssetLibrary,
    AIMaterialGenerator,
    Renderer = RendererAssetLibrary,
}
