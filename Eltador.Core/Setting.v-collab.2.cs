namespace Eltador.EltadorSettings;

public static partial class Setting
{
    // Capture: what a screenshot writes besides the image
    public record ExportBackgroundMask(bool Value = false) : ISingleValueObject<bool>;
    public record ScreenshotJsonExport(bool Value = false) : ISingleValueObject<bool>;
    public record ApplyAlphaChannelDuringImageExport(bool Value = false) : ISingleValueObject<bool>;

    // Sound: whether the renderer draws the sound sources' icons
    public record RenderSoundSources(bool Value = true) : ISingleValueObject<bool>;
}
