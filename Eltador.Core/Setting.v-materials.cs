namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Materials: the folder the textures of imported materials are written to (empty until chosen).
    public record ImportedTexturesPath(string Value = "");

    // Materials: the online library materials the user marked as favourites.
    public record MaterialLibraryFavorites(Guid[]? Value = null);
}
