/*
 * Declares finding or creating an asset's component definition in a model, and converting a base
 * transformation into the host's space.
 */
using Eltador.Cad.Assets;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Assets
{
    public interface IEltadorAssetManager
    {
        bool TryGetAssetComponentDefinition(IModel model, PlaceableAsset asset, out IComponentDefinition? componentDefinition);
        IComponentDefinition CreateAssetComponentDefinition(IModel model, PlaceableAsset asset);
        dmat4 GetTransformation(dmat4 baseTransformation);
    }
}
