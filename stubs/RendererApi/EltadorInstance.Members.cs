// Stand-in for the native renderer (see EltadorInstance.cs): while running it is its own rendering
// session and counts the viewport exports it is asked for; its capture API; its still capture, which
// writes its one plain grey frame at the asked size (an empty raw HDR file beside it when asked; no HDR
// encoder here); and its standalone export, which writes a viewer page and a record of the export.
using System.Text.Json;
using SkiaSharp;
using Eltador.RendererApi;

namespace Eltador.RendererApi.StandIn;

public partial class EltadorInstance : IRenderingSession
{
    public ScreenshotApi Screenshots { get; } = new();

    public StandaloneApi Standalone { get; } = new();

    /// <summary>The capture the scopes hand out; its frame rate and path length stand for the renderer's video settings.</summary>
    public CaptureApi Capture { get; } = new();

    public int ViewportExportCount { get; private set; }

    public Task ExportViewportAsync()
    {
        ViewportExportCount++;
        return Task.CompletedTask;
    }

    private sealed partial class ApiScope
    {
        public bool TryGetCaptureApi(out ICaptureApi api)
        {
            api = instance.Capture;
            return instance.IsRunning;
        }

        public bool TryGetScreenshotApi(out IScreenshotApi api)
        {
            api = instance.Screenshots;
            return instance.IsRunning;
        }

        public bool TryGetStandaloneApi(out IStandaloneApi api)
        {
            api = instance.Standalone;
            return instance.IsRunning;
        }
    }
}

public sealed class ScreenshotApi : IScreenshotApi
{
    /// <summary>The size drawn when the caller leaves it to the renderer (0).</summary>
    public (uint Width, uint Height) WindowSize { get; set; } = (640, 360);

    public List<(string FileName, uint Width, uint Height, bool RawHdr)> Taken { get; } = [];

    public EltadorResult TakeScreenshot(string fileName, uint width, uint height, bool rawHdr, Action<float> progress)
    {
        if (string.IsNullOrEmpty(fileName))
            return EltadorResult.InvalidParameter;
        (width, height) = width == 0 || height == 0 ? WindowSize : (width, height);
        using (var bitmap = new SKBitmap((int)width, (int)height))
        {
            bitmap.Erase(new SKColor(0x50, 0x50, 0x50));
            progress(0.5f);
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(fileName, data.ToArray());
        }
        if (rawHdr)
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(fileName)!, Path.GetFileNameWithoutExtension(fileName) + "_raw.exr"), []);
        Taken.Add((fileName, width, height, rawHdr));
        progress(1f);
        return EltadorResult.Success;
    }
}

public sealed class StandaloneApi : IStandaloneApi
{
    public List<(string TargetDirectory, string Name, bool ForWeb)> Exports { get; } = [];

    public EltadorResult ExportStandalone(string targetDirectory, string name, bool forWeb)
    {
        if (!Directory.Exists(targetDirectory))
            return EltadorResult.InvalidParameter;
        File.WriteAllText(Path.Combine(targetDirectory, "index.html"), $"<!DOCTYPE html><html><head><title>{System.Net.WebUtility.HtmlEncode(name)}</title></head><body></body></html>");
        File.WriteAllText(Path.Combine(targetDirectory, "standalone.json"), JsonSerializer.Serialize(new { name, forWeb }));
        Exports.Add((targetDirectory, name, forWeb));
        return EltadorResult.Success;
    }
}
