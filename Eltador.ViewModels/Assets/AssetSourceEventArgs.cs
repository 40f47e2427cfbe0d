using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets;

/// <summary>Names the asset source an event is about.</summary>
public class AssetSourceEventArgs(AssetSourceType source) : EventArgs
{
    public AssetSourceType Source { get; } = source;
}
