using Eltador.Cad.Assets;

namespace Eltador.ViewModels;

/// <summary>The CAD host's asset transforms, as its assets interface states them.</summary>
public class CadAssetModificator(ICadAssets cadAssets) : IAssetModificator
{
    public TransformationCapabilities AssetTransformationCapabilities => cadAssets.AssetTransformationCapabilities;
}
