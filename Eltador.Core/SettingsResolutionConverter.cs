using Eltador.BasicTypes;

namespace Eltador.EltadorSettings.Converter;

public static partial class SettingsResolutionConverter
{
    /// <summary>
    /// The capture size a resolution setting stands for: Custom is the given width and height; HD,
    /// Full HD, 4K UHD and 4.8K are 1280, 1920, 3840 and 4800 wide with the height of the aspect ratio (16:9 when
    /// none is given); the window sizes give null, the renderer then captures at its own size.
    /// </summary>
    public static Tuple<uint, uint>? ConvertResolution(ScreenshotResolution resolution, uint customX, uint customY, double? aspectRatio = null)
    {
        uint? width = resolution switch
        {
            ScreenshotResolution.HD => 1280,
            ScreenshotResolution.FullHD => 1920,
            ScreenshotResolution.FourKUHD => 3840,
            ScreenshotResolution.Resolution4_8K => 4800,
            _ => null,
        };
        if (width is { } presetWidth)
            return Tuple.Create(presetWidth, (uint)Math.Round(presetWidth / (aspectRatio ?? 16.0 / 9.0)));
        return resolution == ScreenshotResolution.Custom ? Tuple.Create(customX, customY) : null;
    }
}
