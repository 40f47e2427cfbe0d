/*
 * A room panel whose button click clears the shared thermal comfort view model's select-all flag;
 * the view model is resolved from the application context in the constructor.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

public partial class RoomBulkActionsPanel : UserControl
{
    private readonly ThermalComfortPanelViewModel? _viewModel;

    public RoomBulkActionsPanel()
    {
        AvaloniaContext.Current.Resolve(out _viewModel!);
        InitializeComponent();
    }

    private void DeselectAll_Click(object? sender, RoutedEventArgs e)
    {
        // Assigning false hands deselection to the view model's property setter.
        _viewModel!.SelectDeselectAllRooms = false;
    }
}
