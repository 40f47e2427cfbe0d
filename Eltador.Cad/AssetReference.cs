namespace Eltador.Cad.Assets;

/// <summary>A library asset as the CAD links it: its id, name and thumbnail (an encoded image).</summary>
public partial record AssetReference(Guid Id, string Name, byte[]? Thumbnail);
