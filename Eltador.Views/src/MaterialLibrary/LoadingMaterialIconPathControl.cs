/*
 * Draws a material's texture progress as a row of grey squares, one per expected texture. Draw
 * chooses between showing every expected square and showing only the downloaded ones, capped at
 * the expected count. Squares whose index is below the applied count are filled, and the rest are
 * only outlined. A change to any of the four properties redraws the control, and only the expected
 * count changes its measured width.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Eltador.Views;

/// <summary>How the loading icon shows the textures of a material being downloaded.</summary>
public enum LoadingMaterialIconDrawMode
{
    /// <summary>All expected textures at once.</summary>
    Static,

    /// <summary>Each texture appears as it is downloaded and fills as it is applied.</summary>
    Instantiate,
}

/// <summary>A row of squares, one a texture of the material: outlined once downloaded, filled once applied.</summary>
public class LoadingMaterialIconPathControl : Control
{
    /// <summary>
    /// Side length of each square in device-independent units, which is also the control's height.
    /// </summary>
    private const double Square = 8;
    /// <summary>
    /// Space between neighbouring squares, with none after the last square.
    /// </summary>
    private const double Gap = 3;

    public static readonly StyledProperty<LoadingMaterialIconDrawMode> DrawProperty =
        AvaloniaProperty.Register<LoadingMaterialIconPathControl, LoadingMaterialIconDrawMode>(nameof(Draw));

    public static readonly StyledProperty<int> NumberOfExpectedTexturesProperty =
        AvaloniaProperty.Register<LoadingMaterialIconPathControl, int>(nameof(NumberOfExpectedTextures));

    public static readonly StyledProperty<int> NumberOfDownloadedTexturesProperty =
        AvaloniaProperty.Register<LoadingMaterialIconPathControl, int>(nameof(NumberOfDownloadedTextures));

    public static readonly StyledProperty<int> NumberOfAnimatedAppliedTexturesProperty =
        AvaloniaProperty.Register<LoadingMaterialIconPathControl, int>(nameof(NumberOfAnimatedAppliedTextures));

    static LoadingMaterialIconPathControl()
    {
        AffectsRender<LoadingMaterialIconPathControl>(DrawProperty, NumberOfExpectedTexturesProperty, NumberOfDownloadedTexturesProperty, NumberOfAnimatedAppliedTexturesProperty);
        AffectsMeasure<LoadingMaterialIconPathControl>(NumberOfExpectedTexturesProperty);
    }

    public LoadingMaterialIconDrawMode Draw
    {
        get => GetValue(DrawProperty);
        set => SetValue(DrawProperty, value);
    }

    public int NumberOfExpectedTextures
    {
        get => GetValue(NumberOfExpectedTexturesProperty);
        set => SetValue(NumberOfExpectedTexturesProperty, value);
    }

    public int NumberOfDownloadedTextures
    {
        get => GetValue(NumberOfDownloadedTexturesProperty);
        set => SetValue(NumberOfDownloadedTexturesProperty, value);
    }

    public int NumberOfAnimatedAppliedTextures
    {
        get => GetValue(NumberOfAnimatedAppliedTexturesProperty);
        set => SetValue(NumberOfAnimatedAppliedTexturesProperty, value);
    }

    /// <summary>
    /// The width is n squares plus n-1 gaps, so 3 textures give 3*(8+3)-3 = 30, and 0 textures give
    /// max(0, -3) = 0.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize) =>
        new(Math.Max(0, NumberOfExpectedTextures * (Square + Gap) - Gap), Square);

    public override void Render(DrawingContext context)
    {
        // In Instantiate mode the downloaded count is capped at the expected count, so 5
        // downloaded of 3 expected still draws 3 squares.
        var shown = Draw == LoadingMaterialIconDrawMode.Instantiate ? Math.Min(NumberOfDownloadedTextures, NumberOfExpectedTextures) : NumberOfExpectedTextures;
        var pen = new Pen(Brushes.Gray, 1);
        for (var i = 0; i < shown; i++)
        {
            var rect = new Rect(i * (Square + Gap), 0, Square, Square);
            // Squares with an index below the applied count are filled and the rest are outlined,
            // so 2 applied of 4 shown fills the first two.
            context.DrawRectangle(i < NumberOfAnimatedAppliedTextures ? Brushes.Gray : null, pen, rect);
        }
    }
}
