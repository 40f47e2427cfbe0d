/*
 * The material preview scene. The native renderer that draws the preview scene is a program of its
 * own, outside this build: here the scene draws the preview itself, in software, the way the
 * renderer's preview looks: a sphere lit from the upper left, wearing the material's diffuse texture
 * (or its colour), over a floor gradient. Renders run one at a time, off the UI thread.
 */
using Eltador.Core.Logging;
using Eltador.EltadorSettings;
using Eltador.RendererApi;
using Eltador.SceneModel;
using GlmSharp;
using SkiaSharp;

namespace Eltador.ViewModels.Materials;

public sealed class MaterialPreviewScene : IMaterialPreviewScene
{
    private readonly IRendererLogger _rendererLogger;
    private readonly ILogger _logger;
    private readonly SemaphoreSlim _renderLock = new(1, 1);

    private MaterialPreviewScene(ivec2 renderSize, IRendererLogger rendererLogger, ILogger logger)
    {
        RenderSize = renderSize;
        _rendererLogger = rendererLogger;
        _logger = logger;
    }

    public ivec2 RenderSize { get; set; }

    /// <summary>The settings (sky and the like) the scene is rendered with.</summary>
    public IRendererSetting[] Settings { get; set; } = [];

    /// <summary>Starts a preview scene of the given pixel size.</summary>
    public static MaterialPreviewScene StartNew(ivec2 renderSize, IRendererLogger rendererLogger, ILogger logger)
    {
        logger.LogInformation($"Material preview scene started ({renderSize.x}x{renderSize.y}).");
        return new MaterialPreviewScene(renderSize, rendererLogger, logger);
    }

    public async Task<SKBitmap> GenerateMaterialPreviewAsync(Material material, CancellationToken cancellationToken)
    {
        var size = RenderSize;
        if (size.x <= 0 || size.y <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(RenderSize), $"{size.x}x{size.y}");
        }
        await _renderLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                using var scope = _rendererLogger.BeginScope($"Rendering the preview of '{material.Name}'.", $"Preview of '{material.Name}' rendered.");
                return Render(material, size, cancellationToken);
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _renderLock.Release();
        }
    }

    private SKBitmap Render(Material material, ivec2 size, CancellationToken cancellationToken)
    {
        using var texture = LoadTexture(material.TextureData.DiffuseTexture.File);
        var bitmap = new SKBitmap(size.x, size.y, SKColorType.Rgba8888, SKAlphaType.Premul);
        try
        {
            var radius = Math.Min(size.x, size.y) * 0.42;
            var cx = size.x / 2.0;
            var cy = size.y / 2.0;
            // Light from the upper left, in front of the sphere.
            var (lx, ly, lz) = Normalize(-0.5, -0.6, 0.62);
            for (var y = 0; y < size.y; y++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                for (var x = 0; x < size.x; x++)
                {
                    var nx = (x + 0.5 - cx) / radius;
                    var ny = (y + 0.5 - cy) / radius;
                    var d2 = nx * nx + ny * ny;
                    if (d2 > 1)
                    {
                        var floor = (byte)(200 - 90.0 * y / size.y);
                        bitmap.SetPixel(x, y, new SKColor(floor, floor, floor));
                        continue;
                    }
                    var nz = Math.Sqrt(1 - d2);
                    var albedo = Albedo(material, texture, nx, ny, nz);
                    var diffuse = Math.Max(0, nx * lx + ny * ly + nz * lz);
                    // Blinn highlight with the viewer on the z axis.
                    var (hx, hy, hz) = Normalize(lx, ly, lz + 1);
                    var specular = Math.Pow(Math.Max(0, nx * hx + ny * hy + nz * hz), 40) * 0.25;
                    var light = 0.18 + 0.82 * diffuse;
                    bitmap.SetPixel(x, y, new SKColor(
                        ToByte(albedo.x * light + specular),
                        ToByte(albedo.y * light + specular),
                        ToByte(albedo.z * light + specular)));
                }
            }
            return bitmap;
        }
        catch
        {
            bitmap.Dispose();
            throw;
        }
    }

    /// <summary>The texture's colour at the sphere point (longitude and latitude as UV), else the material's colour.</summary>
    private static dvec3 Albedo(Material material, SKBitmap? texture, double nx, double ny, double nz)
    {
        if (texture is null)
        {
            return material.DiffuseColor;
        }
        var u = 0.5 + Math.Atan2(nx, nz) / (2 * Math.PI);
        var v = 0.5 + Math.Asin(Math.Clamp(ny, -1, 1)) / Math.PI;
        var pixel = texture.GetPixel(
            Math.Clamp((int)(u * texture.Width), 0, texture.Width - 1),
            Math.Clamp((int)(v * texture.Height), 0, texture.Height - 1));
        return new dvec3(pixel.Red / 255.0, pixel.Green / 255.0, pixel.Blue / 255.0);
    }

    private SKBitmap? LoadTexture(string file)
    {
        if (string.IsNullOrEmpty(file))
        {
            return null;
        }
        var texture = File.Exists(file) ? SKBitmap.Decode(file) : null;
        if (texture is null)
        {
            _rendererLogger.Log(RendererLogLevel.Warning, $"The texture '{file}' could not be read.");
        }
        return texture;
    }

    private static (double X, double Y, double Z) Normalize(double x, double y, double z)
    {
        var length = Math.Sqrt(x * x + y * y + z * z);
        return (x / length, y / length, z / length);
    }

    private static byte ToByte(double value) => (byte)Math.Clamp(Math.Round(value * 255), 0, 255);
}
