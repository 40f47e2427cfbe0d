namespace Eltador.Cad.Assets;

/// <summary>A family and the asset it is linked to, if any.</summary>
public partial record FamilyWithLinkedAsset(Family Family, AssetReference? LinkedAsset);
