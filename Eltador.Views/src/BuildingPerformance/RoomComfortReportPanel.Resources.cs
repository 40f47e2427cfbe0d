/*
 * Builds the panel's resources in code: a radio button theme, status brushes, a bordered room icon
 * theme and a data template for the pass legend. AddResources has to run before the panel looks up
 * any of these keys. The legend template builds a new grid each time it is applied. The grid holds
 * a marker, a bold header, and two label/value rows whose values bind to Passed and
 * PassedPercentage on the inherited data context.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using static Eltador.Localization.BuildingPerformance;
using static Eltador.Localization.Miscellaneous;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

public partial class RoomComfortReportPanel
{
    private void AddResources()
    {
        // If there is no current application, or the lookup finds no ControlTheme, the cast yields
        // null and BasedOn is left unset.
        Resources["SeasonRadioTheme"] = new ControlTheme(typeof(RadioButton))
        {
            BasedOn = Application.Current?.FindResource("RadioToggleTheme") as ControlTheme
        };

        Resources["PassBrush"] = new SolidColorBrush(Color.FromUInt32(0xFF3BA9A1));
        Resources["FailBrush"] = new SolidColorBrush(Color.FromUInt32(0xFFE74549));
        Resources["NoDataBrush"] = new SolidColorBrush(Color.FromUInt32(0xFFDBDBDB));
        Resources["WarningBrush"] = new SolidColorBrush(Color.FromUInt32(0xFFEDD47B));
        Resources["WarmBrush"] = new SolidColorBrush(Color.FromUInt32(0xFFFF8E4E));
        Resources["RoomIconBorderBackground"] = new SolidColorBrush(Color.FromUInt32(0xFFF6F6F6));

        var roomIconTheme = new ControlTheme(typeof(Border));
        roomIconTheme.Setters.Add(new Setter(Border.CornerRadiusProperty, new CornerRadius(4)));
        roomIconTheme.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(1)));
        // Reads the brush stored a few lines above, so that assignment must come first.
        roomIconTheme.Setters.Add(new Setter(Border.BackgroundProperty, Resources["RoomIconBorderBackground"]));
        roomIconTheme.Setters.Add(new Setter(Border.BorderBrushProperty, new ImmutableSolidColorBrush(0xFFC8C8C8)));
        roomIconTheme.Setters.Add(new Setter(Layoutable.HeightProperty, 40d));
        roomIconTheme.Setters.Add(new Setter(Layoutable.WidthProperty, 40d));
        roomIconTheme.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
        Resources["RoomIconBorderTheme"] = roomIconTheme;

        // Both template arguments are ignored, and the data type is object, so the template
        // matches any item and returns a fresh legend each time.
        Resources["PassLegendTemplate"] = new FuncDataTemplate<object>((_, _) => CreatePassLegend());
    }

    private Control CreatePassLegend()
    {
        // Star rows split the 90 height 3:2:2, giving the header row about 38.6 and each value row
        // about 25.7. The two star columns get 100 each of the 200 width.
        var grid = new Grid
        {
            RowDefinitions = new RowDefinitions("3*,2*,2*"),
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            Width = 200,
            Height = 90,
            Margin = new Thickness(6, 0, 6, 0)
        };

        // Sits in row 0, column 0 by default, left-aligned so the header can start beside it.
        var passMarker = new Border
        {
            Width = 12,
            Height = 12,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            CornerRadius = new CornerRadius(2),
            Background = Resources["PassBrush"] as IBrush
        };
        grid.Children.Add(passMarker);

        // The 20 left margin clears the 12-wide marker, leaving an 8 gap.
        var passHeader = new TextBlock
        {
            Text = Generic_Pass,
            Margin = new Thickness(20, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 14,
            FontWeight = FontWeight.Bold,
            Foreground = new ImmutableSolidColorBrush(0xFF3B3B3B)
        };
        // Spans both columns so a long header is not cut off at the 100-wide first column.
        Grid.SetColumnSpan(passHeader, 2);
        passHeader.Bind(TextBlock.FontFamilyProperty, new DynamicResourceExtension("PrimaryFont"));
        grid.Children.Add(passHeader);

        var roomsLabel = CreateLegendText("GrayColor");
        roomsLabel.Text = ThermalComfort_Rooms;
        Grid.SetRow(roomsLabel, 1);
        grid.Children.Add(roomsLabel);

        var percentageLabel = CreateLegendText("GrayColor");
        percentageLabel.Text = Dashboard_Tooltip_Percentage;
        Grid.SetRow(percentageLabel, 2);
        grid.Children.Add(percentageLabel);

        var passedValue = CreateLegendText("ChaosBlackColor");
        passedValue.HorizontalAlignment = HorizontalAlignment.Right;
        // Resolved against the DataContext of the element the template is applied to.
        passedValue.Bind(TextBlock.TextProperty, new Binding("Passed"));
        Grid.SetRow(passedValue, 1);
        Grid.SetColumn(passedValue, 1);
        grid.Children.Add(passedValue);

        var percentageValue = CreateLegendText("ChaosBlackColor");
        percentageValue.HorizontalAlignment = HorizontalAlignment.Right;
        // A PassedPercentage of 75 is shown as "75%".
        percentageValue.Bind(TextBlock.TextProperty, new Binding("PassedPercentage") { StringFormat = "{0}%" });
        Grid.SetRow(percentageValue, 2);
        Grid.SetColumn(percentageValue, 1);
        grid.Children.Add(percentageValue);

        return grid;
    }

    /// <summary>
    /// Foreground and font are bound as dynamic resources, so they follow later changes to those
    /// resource keys.
    /// </summary>
    private static TextBlock CreateLegendText(string foregroundKey)
    {
        var textBlock = new TextBlock { FontSize = 14 };
        textBlock.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension(foregroundKey));
        textBlock.Bind(TextBlock.FontFamilyProperty, new DynamicResourceExtension("PrimaryFont"));
        return textBlock;
    }
}
