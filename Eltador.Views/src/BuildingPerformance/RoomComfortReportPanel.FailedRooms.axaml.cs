/*
 * Shows one room's thermal comfort result: the constructor copies the room's name, failed
 * percentage and failed count, plus the caller's status, into a view model that the app creates,
 * and makes it the DataContext. The two data templates build their controls in code each time they
 * run. Those controls bind by path to the panel's DataContext and take fonts and brushes from
 * resources looked up through this panel.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Eltador.Abstractions;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.BuildingPerformance.Interfaces;
using BuildingPerformanceStrings = Eltador.Localization.BuildingPerformance;
using MiscellaneousStrings = Eltador.Localization.Miscellaneous;

namespace Eltador.Views.BuildingPerformance;

public partial class RoomComfortReportPanel : UserControl
{
    public IThermalComfortRoomViewModel ViewModel { get; private set; }
    IThermalComfortRoom? point;
    public RoomComfortReportPanel(IThermalComfortRoom point, double status, bool isPdf)
    {
        InitializeComponent();
        this.point = point;
        // The view model comes from the app rather than being constructed here, and its values are
        // copied once, so later changes to the room are not reflected.
        ViewModel = App.Current!.CreateInstance<IThermalComfortRoomViewModel>();
        ViewModel.Name = point.Name;
        ViewModel.FailedPercentage = point.GetFailedPercentage();
        ViewModel.Failed = point.Failed;
        ViewModel.Status = status;
        DataContext = ViewModel;
    }

    /// <summary>
    /// Each read returns a new template, and each use builds a new grid. The template's item and
    /// namescope arguments are ignored.
    /// </summary>
    internal IDataTemplate FailedRoomsTemplate => new FuncDataTemplate<object>((_, _) => CreateFailedRoomsGrid());

    internal ScaledValueConverter PercentageConverter { get; } = new ScaledValueConverter { Scale = 100d };

    internal IDataTemplate DisplayNameTemplate => new FuncDataTemplate<object>((_, _) => CreateDisplayNameText());

    private Control CreateFailedRoomsGrid()
    {
        // Rows take 3/7, 2/7 and 2/7 of the 90 height (about 38.6, 25.7 and 25.7). The two columns
        // split the 200 width into 100 each, with the margin added outside.
        var grid = new Grid
        {
            RowDefinitions = new RowDefinitions("3*,2*,2*"),
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            Width = 200d,
            Height = 90d,
            Margin = new Thickness(6d, 0d, 6d, 0d)
        };

        // With no row or column set, the marker sits at the left of row 0, column 0.
        var failMarker = new Border
        {
            Width = 12d,
            Height = 12d,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            CornerRadius = new CornerRadius(2d)
        };
        SetResourceValue(failMarker, Border.BackgroundProperty, "FailBrush");
        grid.Children.Add(failMarker);

        var failText = new TextBlock
        {
            Text = MiscellaneousStrings.Generic_Fail,
            Margin = new Thickness(20d, 0d, 0d, 0d),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumnSpan(failText, 2);
        SetResourceValue(failText, TextBlock.FontFamilyProperty, "PrimaryFont");
        failText.FontSize = 14d;
        failText.FontWeight = FontWeight.Bold;
        // This text uses a fixed colour, unlike the other texts, which take their brushes from
        // resources.
        failText.Foreground = new ImmutableSolidColorBrush(0xFF3B3B3B);
        grid.Children.Add(failText);

        var roomsLabel = new TextBlock { Text = BuildingPerformanceStrings.ThermalComfort_Rooms };
        Grid.SetRow(roomsLabel, 1);
        SetResourceValue(roomsLabel, TextBlock.ForegroundProperty, "GrayColor");
        roomsLabel.FontSize = 14d;
        SetResourceValue(roomsLabel, TextBlock.FontFamilyProperty, "PrimaryFont");
        grid.Children.Add(roomsLabel);

        var percentageLabel = new TextBlock { Text = BuildingPerformanceStrings.Dashboard_Tooltip_Percentage };
        Grid.SetRow(percentageLabel, 2);
        SetResourceValue(percentageLabel, TextBlock.ForegroundProperty, "GrayColor");
        percentageLabel.FontSize = 14d;
        SetResourceValue(percentageLabel, TextBlock.FontFamilyProperty, "PrimaryFont");
        grid.Children.Add(percentageLabel);

        var failedValue = new TextBlock();
        Grid.SetRow(failedValue, 1);
        Grid.SetColumn(failedValue, 1);
        // The binding has no source, so it resolves against the DataContext inherited from
        // wherever the template is placed.
        failedValue.Bind(TextBlock.TextProperty, new Binding("Failed"));
        SetResourceValue(failedValue, TextBlock.ForegroundProperty, "ChaosBlackColor");
        failedValue.HorizontalAlignment = HorizontalAlignment.Right;
        failedValue.FontSize = 14d;
        SetResourceValue(failedValue, TextBlock.FontFamilyProperty, "PrimaryFont");
        grid.Children.Add(failedValue);

        var percentageValue = new TextBlock();
        Grid.SetRow(percentageValue, 2);
        Grid.SetColumn(percentageValue, 1);
        // The format only appends a percent sign, so a value of 25 shows as "25%". Any scaling
        // must already be applied to the bound value.
        percentageValue.Bind(TextBlock.TextProperty, new Binding("FailedPercentage") { StringFormat = "{0}%" });
        SetResourceValue(percentageValue, TextBlock.ForegroundProperty, "ChaosBlackColor");
        percentageValue.HorizontalAlignment = HorizontalAlignment.Right;
        percentageValue.FontSize = 14d;
        SetResourceValue(percentageValue, TextBlock.FontFamilyProperty, "PrimaryFont");
        grid.Children.Add(percentageValue);

        return grid;
    }

    private Control CreateDisplayNameText()
    {
        var text = new TextBlock();
        // This binding also resolves against the inherited DataContext, so the item there must
        // expose DisplayName.
        text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        return text;
    }

    private void SetResourceValue(AvaloniaObject target, AvaloniaProperty property, string key)
    {
        // The lookup starts from this panel because the new target is not yet in a tree. The value
        // is read once, so a resource that changes later does not update the target.
        target.SetValue(property, this.FindResource(key));
    }
}
