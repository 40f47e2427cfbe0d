using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets;

/// <summary>The stored data of a library's assets, read per variant.</summary>
public interface IAssetStaticData
{
    string GetName(Guid variantId);

    Task<AssetOutline> GetOutlineAsync(Guid variantId);
}
