namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Assets: the folder the custom asset library lists (the custom asset editor's output folder).
    public record LocalAssetsDirectory(string Value = "");
}
