using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets;

/// <summary>Names an asset variant of a library.</summary>
public partial record AssetModelKey(Guid VariantId, AssetSourceType Source);
