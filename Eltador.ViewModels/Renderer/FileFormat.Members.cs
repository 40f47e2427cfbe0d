namespace Eltador.ViewModels.Renderer;

public partial record FileFormat
{
    /// <summary>The format's first extension (without the dot), the one files are saved with.</summary>
    public string Extension => Extensions[0];

    /// <summary>The formats screenshots are saved in.</summary>
    public static IReadOnlyList<FileFormat> ScreenshotFormats { get; } =
    [
        new("PNG", ["png"]),
        new("JPEG", ["jpg", "jpeg"]),
        new("TIFF", ["tif", "tiff"]),
        new("BMP", ["bmp"]),
    ];

    /// <summary>The extensions of <see cref="ScreenshotFormats"/> a screenshot can be saved with.</summary>
    public static IReadOnlyList<string> ScreenshotFormatExtensions { get; } = ScreenshotFormats.Select(f => f.Extension).ToList();
}
