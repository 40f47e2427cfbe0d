namespace Eltador.ViewModels.Assets;

/// <summary>Which part of an asset library is listed.</summary>
public enum AssetSnapshotView
{
    Asset,
    Favorite,
    New,
    AssetList,
    Default = AssetList,
}
