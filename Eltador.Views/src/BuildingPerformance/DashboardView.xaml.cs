/*
 * Adds two ArchSegment control themes to the view's resources after loading XAML: a dial theme
 * whose Low, Mid and High classes swap its default fill, and an inactive theme with only a fill.
 */
namespace Eltador.Views.BuildingPerformance;

using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;

/// <summary>
///     The <see cref="DashboardView" /> shows the building performance dashboard.
/// </summary>
public partial class DashboardView : UserControl
{
    private void InitializeComponent()
    {
        InitializeComponent(loadXaml: true);
        Resources["DialArchSegmentTheme"] = CreateDialArchSegmentTheme();
        Resources["InactiveArchSegmentTheme"] = CreateInactiveArchSegmentTheme();
    }

    private ControlTheme CreateDialArchSegmentTheme()
    {
        var theme = new ControlTheme(typeof(ArchSegment));
        theme.Setters.Add(new Setter(Shape.FillProperty, new ImmutableSolidColorBrush(0xFFFFA500)));
        theme.Setters.Add(new Setter(ArchSegment.InnerRadiusProperty, 0.8));
        theme.Setters.Add(new Setter(ArchSegment.OuterRadiusProperty, 1d));
        theme.Children.Add(CreateLevelStyle("Low", "DialLowBrush"));
        theme.Children.Add(CreateLevelStyle("Mid", "DialMidBrush"));
        theme.Children.Add(CreateLevelStyle("High", "DialHighBrush"));
        return theme;
    }

    private Style CreateLevelStyle(string className, string brushKey)
    {
        // Nesting matches the themed segment itself, so a segment with this class replaces the
        // theme's default fill.
        var style = new Style(x => x.Nesting().Class(className));
        style.Setters.Add(new Setter(Shape.FillProperty, this.FindResource(brushKey)));
        return style;
    }

    private static ControlTheme CreateInactiveArchSegmentTheme()
    {
        var theme = new ControlTheme(typeof(ArchSegment));
        theme.Setters.Add(new Setter(Shape.FillProperty, new ImmutableSolidColorBrush(0xFF828282)));
        return theme;
    }
}
