using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Eltador.BuildingPerformance;
using Eltador.Cad.RenderingSync;
using Eltador.Renderer;
using Eltador.ViewModels.BuildingPerformance;
using Eltador.Views.BuildingPerformance;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>Issue 20's tests the building-performance tests lack: the room grid's filters and bulk assignment, the licence page.</summary>
public class Issue20Tests
{
    [AvaloniaFact]
    public async Task FiltersAndBulkRoomTypeAssignmentChangeTheRoomGrid()
    {
        await using var views = await StartAsync();
        BuildingPerformanceTests.Analyse(views);
        var viewModel = views.Container.Resolve<ThermalComfortPanelViewModel>();
        await WaitFor(() => viewModel.RoomsData.Count == 2);

        viewModel.MainFilter = viewModel.RoomsData[1].Name;
        Assert.Equal(viewModel.MainFilter, Assert.Single(viewModel.RoomsData).Name);
        viewModel.ClearFiltersCommand.Execute(null);
        var storage = viewModel.RoomTypes.Single(t => t.RoomType == RoomType.Storage);
        storage.IsChecked = true;
        Assert.Empty(viewModel.RoomsData);
        Assert.True(viewModel.IsFiltered);

        storage.IsChecked = false;
        viewModel.SelectDeselectAllRooms = true;
        viewModel.BulkRoomType = RoomType.Storage;
        viewModel.AssignRoomTypeCommand.Execute(null);
        Assert.Equal(0, viewModel.SelectedRoomCount);
        storage.IsChecked = true;
        Assert.Equal(2, viewModel.RoomsData.Count);
        Assert.All(viewModel.RoomsData, r => Assert.Equal(RoomType.Storage, r.Type));
    }

    [AvaloniaFact]
    public async Task TheRefusedLicenceShowsTheLicencePageInsteadOfThePanel()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.N });
        await WaitFor(() => window.SidePanel is BuildingPerformancePanel);
        var panel = (BuildingPerformancePanel)window.SidePanel!;
        var viewModel = (BuildingPerformancePanelViewModel)panel.DataContext!;
        await viewModel.LicenseTask;
        await WaitFor(() => viewModel.LicenseError == Eltador.License.Services.ChaosLicenseError.NoValidLicense);

        Assert.False(panel.FindControl<TabControl>("ContentTabControl")!.IsVisible);
        await WaitFor(() => panel.GetLogicalDescendants().OfType<TextBlock>()
            .Any(t => t.Text == Localization.Licensing.EltadorImpact_InvalidLicense_Error && t.IsEffectivelyVisible && t.GetVisualRoot() is not null));
    }
}

