using Eltador.SceneModel;
using GlmSharp;
using SkiaSharp;

namespace Eltador.ViewModels.Materials;

/// <summary>A renderer scene that renders a material on a preview object, one material at a time.</summary>
public interface IMaterialPreviewScene
{
    /// <summary>The pixel size of the next preview.</summary>
    ivec2 RenderSize { get; set; }

    /// <summary>Renders the material; the caller disposes the image.</summary>
    Task<SKBitmap> GenerateMaterialPreviewAsync(Material material, CancellationToken cancellationToken);
}
