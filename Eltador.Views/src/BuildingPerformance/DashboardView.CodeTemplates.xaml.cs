/*
 * Builds, in code, the dashboard's energy end-use item and a room visualizator data template. The
 * end-use item binds to the item's own Color, Name, Value and Percentage, but takes its units from
 * the data context of the element named Root. Fonts and colors are looked up through SetResource,
 * which turns a Color resource into a brush when the target property expects one.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Eltador.AvaloniaTheme;
using Eltador.Views.ValueConverter;

namespace Eltador.Views.BuildingPerformance;

public partial class DashboardView : UserControl
{
    /// <summary>
    /// Returns a fresh control tree on each call, so each caller gets its own grid and bindings.
    /// </summary>
    private Control BuildEnergyEndUseItem()
    {
        // Rows split the 90 px height 3:2:2, about 38.6, 25.7 and 25.7 px; the two columns get 100
        // px each out of 200.
        var energyEuiStack = new Grid
        {
            RowDefinitions = new RowDefinitions
            {
                new RowDefinition(new GridLength(3.0, GridUnitType.Star)),
                new RowDefinition(new GridLength(2.0, GridUnitType.Star)),
                new RowDefinition(new GridLength(2.0, GridUnitType.Star))
            },
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1.0, GridUnitType.Star))
            },
            Width = 200.0,
            Height = 90.0,
            Margin = new Thickness(6.0, 0.0, 6.0, 0.0)
        };

        var tagIndicator = new Border
        {
            Width = 12.0,
            Height = 12.0,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            CornerRadius = new CornerRadius(2.0, 2.0, 2.0, 2.0)
        };
        energyEuiStack.Children.Add(tagIndicator);
        Grid.SetRow(tagIndicator, 0);
        Grid.SetColumn(tagIndicator, 0);
        // The converter comes from BrushConverter's ProvideValue, cast to IValueConverter, and
        // turns the bound Color into the indicator's Background.
        tagIndicator.Bind(Border.BackgroundProperty, new Binding("Color")
        {
            Converter = (IValueConverter)new BrushConverter().ProvideValue(null!)
        });

        var tagText = new TextBlock();
        energyEuiStack.Children.Add(tagText);
        Grid.SetRow(tagText, 0);
        Grid.SetColumn(tagText, 0);
        // The name shares the indicator's cell and spans both columns; the 20 px left margin moves
        // it past the 12 px indicator.
        Grid.SetColumnSpan(tagText, 2);
        tagText.Bind(TextBlock.TextProperty, new Binding("Name"));
        tagText.Margin = new Thickness(20.0, 0.0, 0.0, 0.0);
        tagText.VerticalAlignment = VerticalAlignment.Center;
        SetResource(tagText, TextBlock.FontFamilyProperty, "PrimaryFont");
        tagText.FontSize = 14.0;
        tagText.FontWeight = FontWeight.Bold;
        tagText.Foreground = new ImmutableSolidColorBrush(4282071867u);

        var valueLabel = new TextBlock();
        energyEuiStack.Children.Add(valueLabel);
        Grid.SetRow(valueLabel, 1);
        Grid.SetColumn(valueLabel, 0);
        valueLabel.Text = global::Eltador.Localization.BuildingPerformance.Dashboard_Tooltip_Value;
        SetResource(valueLabel, TextBlock.ForegroundProperty, "GrayColor");
        valueLabel.FontSize = 14.0;
        SetResource(valueLabel, TextBlock.FontFamilyProperty, "PrimaryFont");

        var percentageLabel = new TextBlock();
        energyEuiStack.Children.Add(percentageLabel);
        Grid.SetRow(percentageLabel, 2);
        Grid.SetColumn(percentageLabel, 0);
        percentageLabel.Text = global::Eltador.Localization.BuildingPerformance.Dashboard_Tooltip_Percentage;
        SetResource(percentageLabel, TextBlock.ForegroundProperty, "GrayColor");
        percentageLabel.FontSize = 14.0;
        SetResource(percentageLabel, TextBlock.FontFamilyProperty, "PrimaryFont");

        // A horizontal stack keeps the number and its units together in the right-hand column of
        // the value row.
        var energyEuiValueStack = new StackPanel();
        energyEuiStack.Children.Add(energyEuiValueStack);
        Grid.SetRow(energyEuiValueStack, 1);
        Grid.SetColumn(energyEuiValueStack, 1);
        energyEuiValueStack.Orientation = Orientation.Horizontal;

        var energyEuiValueText = new TextBlock();
        energyEuiValueStack.Children.Add(energyEuiValueText);
        // Value goes through ScaledNumberConverter before it is shown.
        energyEuiValueText.Bind(TextBlock.TextProperty, new Binding("Value")
        {
            Converter = ScaledNumberConverter.Instance
        });
        SetResource(energyEuiValueText, TextBlock.ForegroundProperty, "ChaosBlackColor");
        energyEuiValueText.HorizontalAlignment = HorizontalAlignment.Right;
        energyEuiValueText.FontSize = 14.0;
        SetResource(energyEuiValueText, TextBlock.FontFamilyProperty, "PrimaryFont");

        var energyEuiUnitsText = new TextBlock();
        energyEuiValueStack.Children.Add(energyEuiUnitsText);
        // Units are read from the DataContext of the element named Root, not from the item, so
        // every item shows the same units. The explicit NameScope is this view's scope, which lets
        // the #Root name resolve for a control built in code.
        energyEuiUnitsText.Bind(TextBlock.TextProperty, new Binding("#Root.DataContext.EnergyEndUseMetricUnits")
        {
            NameScope = new WeakReference<INameScope?>(NameScope.GetNameScope(this))
        });
        SetResource(energyEuiUnitsText, TextBlock.ForegroundProperty, "ChaosBlackColor");
        energyEuiUnitsText.HorizontalAlignment = HorizontalAlignment.Right;
        energyEuiUnitsText.FontSize = 14.0;
        SetResource(energyEuiUnitsText, TextBlock.FontFamilyProperty, "PrimaryFont");
        energyEuiUnitsText.Margin = new Thickness(1.0, 0.0, 0.0, 0.0);

        var percentageText = new TextBlock();
        energyEuiStack.Children.Add(percentageText);
        Grid.SetRow(percentageText, 2);
        Grid.SetColumn(percentageText, 1);
        // P0 treats the value as a fraction and shows a whole percentage, so 0.256 displays as
        // about 26 percent.
        percentageText.Bind(TextBlock.TextProperty, new Binding("Percentage")
        {
            StringFormat = "{0:P0}"
        });
        SetResource(percentageText, TextBlock.ForegroundProperty, "ChaosBlackColor");
        percentageText.HorizontalAlignment = HorizontalAlignment.Right;
        percentageText.FontSize = 14.0;
        SetResource(percentageText, TextBlock.FontFamilyProperty, "PrimaryFont");

        return energyEuiStack;
    }

    private IDataTemplate BuildRoomVisualizatorTemplate()
    {
        // Both template arguments are ignored, so the content built does not depend on the item
        // passed in.
        return new FuncDataTemplate<BuildingPerformanceRoomVisualizator>((_, _) => BuildRoomVisualizatorContent());
    }

    /// <summary>
    /// Sets property on target from the resource found under key, searching from this view.
    /// </summary>
    private void SetResource(AvaloniaObject target, AvaloniaProperty property, string key)
    {
        object? value = this.FindResource(key);
        // A Color found for an IBrush property, as with the "GrayColor" foregrounds, is wrapped in
        // a solid brush; any other value is set exactly as found.
        if (value is Color color && property.PropertyType == typeof(IBrush))
        {
            value = new ImmutableSolidColorBrush(color);
        }
        target.SetValue(property, value);
    }
}
