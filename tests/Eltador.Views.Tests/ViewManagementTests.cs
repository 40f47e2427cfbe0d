using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Views;
using Eltador.RendererApi.StandIn;
using Eltador.ViewModels.ViewManagement;
using Eltador.Views.ViewManagement;
using GlmSharp;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The view management (F mode) in the renderer window, over the host document's views.</summary>
public class ViewManagementTests
{
    [AvaloniaFact]
    public async Task PressingFListsTheViewsAndAnEditedViewKeepsItsFavouriteAndPreset()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true });
        var planCamera = new PerspectiveCamera { Position = new dvec3(2, 1.7, 8), Orientation = new dquat(0, 0, 0, 1) };
        ICadView[] hostViews = [View("Front", document, new PerspectiveCamera()), View("Plan", document, planCamera)];
        var cadViews = FakeCad.Create<ICadViews>(new() { ["GetAllViewsAsync"] = Task.FromResult(hostViews), ["CanCreateViewAsync"] = Task.FromResult(true) });
        var viewData = new SiteContextTests.MemoryStore();
        var presets = new SiteContextTests.MemoryStore();
        var dusk = Guid.NewGuid();
        await presets.ExecuteOperationsAsync(document, [new SetEmbeddedDataOperation(new Eltador.Cad.EmbeddedData.DataObject(new(dusk, "VisualSettingPresets"), "{\"Name\": \"Dusk\"}"))]);
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["EltadorViews"] = viewData, ["VisualSettingPresets"] = presets });
        await using var views = await StartAsync(b =>
        {
            b.RegisterInstance(cadViews).As<ICadViews>();
            b.RegisterInstance(embeddedData).As<ICadEmbeddedData>();
        }, document);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();

        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.F });
        await WaitFor(() => window.SidePanel is ViewManagementPanel);
        var panel = (ViewManagementPanel)window.SidePanel!;
        await WaitFor(() => EditButtons(panel).Count == 2);
        var viewModel = (ViewManagementPanelViewModel)panel.DataContext!;
        Assert.Equal(["Front", "Plan"], viewModel.Projects.Single().Items.Select(v => v.Name));

        var planEdit = EditButtons(panel)[1];
        planEdit.Command!.Execute(planEdit.CommandParameter);
        await WaitFor(() => panel.GetVisualDescendants().OfType<ViewEditPanel>().Any());
        var editPanel = panel.GetVisualDescendants().OfType<ViewEditPanel>().Single();
        Assert.Equal("Plan", editPanel.ViewModel!.Name);
        Click(editPanel.FindControl<Button>("FavoriteButton")!);
        editPanel.FindControl<ComboBox>("VisualPresetComboBox")!.SelectedIndex = 0;
        var save = editPanel.FindControl<Button>("SaveButton")!;
        save.Command!.Execute(null);
        await WaitFor(() => viewModel.EditingView is null);

        var kept = new EltadorViewDataManager(embeddedData).GetViewData(hostViews[1]);
        Assert.True(kept.IsFavorite);
        Assert.Equal(dusk, kept.VisualPreset!.Identifier);
        Assert.Equal(["Plan"], viewModel.FavoriteViews.Select(v => v.Name));

        // PageDown steps to the favourite, which the renderer then shows.
        var camera = views.Container.Resolve<RendererViewCamera>();
        camera.SetCamera(new PerspectiveCamera());
        panel.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.PageDown });
        await WaitFor(() => camera.Camera == planCamera);
        Assert.Equal("Plan", viewModel.ActiveView!.Name);
    }

    private static List<Button> EditButtons(ViewManagementPanel panel) =>
        panel.GetVisualDescendants().OfType<Button>().Where(b => b.Name == "ViewEditButton").ToList();

    private static ICadView View(string name, ICadDocument document, Camera camera) => FakeCad.Create<ICadView>(new()
    {
        ["Name"] = name,
        ["Document"] = document,
        ["GetCameraAsync"] = Task.FromResult(camera),
        ["GetSunPositionAsync"] = Task.FromResult<SunPosition>(new PlaceAndTimeSunPosition()),
    });
}
