using Eltador.Cad.Assets;

namespace Eltador.ViewModels;

/// <summary>What the CAD host can do to placed assets (the transforms the asset tools may offer).</summary>
public partial interface IAssetModificator
{
    TransformationCapabilities AssetTransformationCapabilities { get; }
}
