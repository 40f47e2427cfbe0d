namespace Eltador.Views.Assets.Cosmos
{
    // The member of CustomAssetItemEventArgs its constructor sets and does not declare.
    public partial class CustomAssetItemEventArgs
    {
        public CustomAssetTilePanel Item { get; }
    }
}
