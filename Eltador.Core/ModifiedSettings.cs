namespace Eltador.Settings;

/// <summary>The settings of the user that are kept apart from the general settings (choices made in prompts).</summary>
public static class ModifiedSettings
{
    public static class Setting
    {
        // Materials: the user chose not to be asked again before imported textures replace files.
        public record SkipReplaceTextureConfirmation(bool Value = false);
    }
}
