using SkiaSharp;

using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets;

/// <summary>The asset (one variant of it) a placement puts into the model.</summary>
public partial record AssetDefinition
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public string? Description { get; init; }
    public SKBitmap? PreviewImage { get; init; }
    public AssetOutline? Outline { get; init; }
}
