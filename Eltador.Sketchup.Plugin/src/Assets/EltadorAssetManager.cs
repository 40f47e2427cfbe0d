/*
 * Finds or creates the component definition for a library asset. Lookup takes the first definition
 * whose name starts with the asset name and whose stored attribute data has the same id and asset
 * source. Creation builds faces from the asset's triangles and writes that same data, so later
 * lookups and placement matching find the definition.
 */
using System.Linq;
using Eltador.Cad.Assets;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Assets
{
    public class EltadorAssetManager : IEltadorAssetManager
    {
        private readonly AssetAttributeSerializer _serializer;


        public EltadorAssetManager(AssetAttributeSerializer serializer)
        {
            _serializer = serializer;
        }


        public bool TryGetAssetComponentDefinition(IModel model, PlaceableAsset asset, out IComponentDefinition? componentDefinition)
        {
            componentDefinition = model.Definitions().FirstOrDefault(d =>
            {
                // Example: asset "Chair" passes this check for "Chair#1" but also for "Chairs",
                // and the attribute check then filters the result.
                if (!d.Name.StartsWith(asset.Name)) // name does not need to be exactly the same
                    return false;

                var lookupData = _serializer.ReadFrom(d);
                return lookupData switch
                {
                    (var guid, var assetSource) => guid == asset.Id && assetSource == asset.AssetSource, // for the correct version of the asset
                    _ => false,
                };
            });

            return componentDefinition is not null;
        }

        public IComponentDefinition CreateAssetComponentDefinition(IModel model, PlaceableAsset asset)
        {
            var result = model.CreateDefinition(asset.Name);

            var points = GetPointsInWorldspace(asset.Points);
            result.Entities.ClearAndAddFaces(points, asset.TriangleIndices);

            _serializer.WriteTo(result, asset);

            return result;
        }

        public dmat4 GetTransformation(dmat4 baseTransformation)
        {
            // Right-multiplies the base transformation by the inverse of SketchupGeometryParser's
            // world transformation.
            return baseTransformation * SketchupGeometryParser.WorldTransformationInverse;
        }


        private dvec3[] GetPointsInWorldspace(vec3[] points)
        {
            // Swaps axes as (x, y, z) to (x, -z, y) and divides by 0.0254, the meters per inch;
            // for example, (1, 2, 3) becomes about (39.37, -118.11, 78.74).
            return points.Select(p => new dvec3(p.x, -p.z, p.y) / 0.0254).ToArray();
        }
    }
}
