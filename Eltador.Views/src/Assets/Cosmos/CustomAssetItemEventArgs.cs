/*
 * Event data that pairs a custom asset tile panel with an asset view model for event handlers.
 */
using System;
using Eltador.ViewModels.Assets;

namespace Eltador.Views.Assets.Cosmos
{
    public partial class CustomAssetItemEventArgs : EventArgs
    {
        public AssetViewModel Asset { get; }

        public CustomAssetItemEventArgs(CustomAssetTilePanel item, AssetViewModel asset)
        {
            Item = item;
            Asset = asset;
        }
    }
}
