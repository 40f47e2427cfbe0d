using Avalonia.Markup.Xaml;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// <c>{DynamicResource {theme:BrushKey PanelBackground}}</c>: gives the resource key of a theme
/// brush (the <see cref="BrushKeys"/> value), which <see cref="ThemeBrushes"/> defines per theme variant.
/// </summary>
public class BrushKeyExtension : MarkupExtension
{
    public BrushKeyExtension()
    {
    }

    public BrushKeyExtension(BrushKeys key)
    {
        Key = key;
    }

    public BrushKeys Key { get; set; }

    public override object ProvideValue(IServiceProvider? serviceProvider) => Key;
}
