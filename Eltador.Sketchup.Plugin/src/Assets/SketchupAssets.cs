/*
 * Exposes the single asset placement strategy to common asset code and re-raises its AssetPlaced
 * events with itself as sender. Opening the asset library is delegated to whoever handles
 * OpenAssetLibraryRequested, and the request is awaited. Transformation capabilities allow
 * mirroring, non-uniform scaling and arbitrary matrices.
 */
using System;
using System.Threading.Tasks;
using Eltador.Cad.Assets;

namespace Eltador.Sketchup.Plugin.Assets
{
    public class SketchupAssets : ICadAssets
    {
        public IAssetPlacementStrategy[] PlacementStrategies { get; }

        public event EventHandler<AssetPlacedEventArgs>? AssetPlaced;

        public event EventHandler<AsyncEventArgs>? OpenAssetLibraryRequested;

        public event EventHandler<LinkAssetToFamilyEventArgs>? LinkAssetToFamilyRequested;

        /// <summary>
        /// Each read returns a new capabilities object.
        /// </summary>
        public TransformationCapabilities AssetTransformationCapabilities => new()
        {
            Mirroring = true,
            NonUniformScaling = true,
            ArbitraryMatrix = true
        };


        public SketchupAssets(AssetPlacementStrategy assetPlacementStrategy)
        {
            PlacementStrategies = [assetPlacementStrategy];

            assetPlacementStrategy.AssetPlaced += (_, args) => AssetPlaced?.Invoke(this, args);
        }


        public async Task RequestOpenAssetLibraryAsync()
        {
            await OpenAssetLibraryRequested.InvokeAsync(this, new AsyncEventArgs());
        }
    }
}
