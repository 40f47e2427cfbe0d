namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>The asset library's strip over the renderer: the scene it edits and the transform fields of the active tool.</summary>
public class AssetLibraryPanelViewModel(EltadorScene scene, AssetTransformationViewModel assetTransformationViewModel)
{
    public EltadorScene Scene { get; } = scene;

    public AssetTransformationViewModel AssetTransformationViewModel { get; } = assetTransformationViewModel;
}
