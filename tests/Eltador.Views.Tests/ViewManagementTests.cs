/*
 * Exercises the F-mode view management in the renderer window. Each test registers the host's
 * views as ICadViews: either a FakeCad object answering with two fixed views, or HostViews, which
 * adds a view on each CreateViewAsync and applies renames through HostView.SetAsync. View data,
 * visual presets and light presets are kept in separate SiteContextTests.MemoryStore objects
 * returned by a faked ICadEmbeddedData. The checks read them back through a fresh
 * EltadorViewDataManager. Panel content appears after asynchronous loads, so every step polls with
 * WaitFor before touching controls.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Views;
using Eltador.License.Services;
using Eltador.RendererApi.StandIn;
using Eltador.ViewModels.ViewManagement;
using Eltador.Views.ViewManagement;
using GlmSharp;
using ViewProperty = Eltador.Cad.Views.ViewProperty;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The view management (F mode) in the renderer window, over the host document's views.</summary>
public class ViewManagementTests
{
    [AvaloniaFact]
    public async Task PressingFListsTheViewsAndAnEditedViewKeepsItsFavouriteAndPreset()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true, ["SupportsEmbeddedData"] = true });
        // Plan's camera differs from the default camera, so reaching it after PageDown can be
        // detected by equality.
        var planCamera = new PerspectiveCamera { Position = new dvec3(2, 1.7, 8), Orientation = new dquat(0, 0, 0, 1) };
        ICadView[] hostViews = [View("Front", document, new PerspectiveCamera()), View("Plan", document, planCamera)];
        var cadViews = FakeCad.Create<ICadViews>(new() { ["GetAllViewsAsync"] = Task.FromResult(hostViews), ["CanCreateViewAsync"] = Task.FromResult(true) });
        var viewData = new SiteContextTests.MemoryStore();
        var presets = new SiteContextTests.MemoryStore();
        var dusk = Guid.NewGuid();
        // One visual preset, Dusk, is stored under a new Guid, so the preset combo box has a
        // single entry at index 0.
        await presets.ExecuteOperationsAsync(document, [new SetEmbeddedDataOperation(new Eltador.Cad.EmbeddedData.DataObject(new(dusk, "VisualSettingPresets"), "{\"Name\": \"Dusk\"}"))]);
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["EltadorViews"] = viewData, ["VisualSettingPresets"] = presets, ["LightPresets"] = new SiteContextTests.MemoryStore() });
        await using var views = await StartAsync(b =>
        {
            b.RegisterInstance(cadViews).As<ICadViews>();
            b.RegisterInstance(embeddedData).As<ICadEmbeddedData>();
        }, document);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();

        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        // Only KeyDown is raised. F is enough to open the management panel.
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.F });
        await WaitFor(() => window.SidePanel is ViewManagementPanel);
        var panel = (ViewManagementPanel)window.SidePanel!;
        // Waits for one edit button per host view.
        await WaitFor(() => EditButtons(panel).Count == 2);
        var viewModel = (ViewManagementPanelViewModel)panel.DataContext!;
        Assert.Equal(["Front", "Plan"], viewModel.Projects.Single().Items.Select(v => v.Name));

        var planEdit = EditButtons(panel)[1];
        // Runs the Plan row's edit command with the row's item as parameter, as a click would.
        planEdit.Command!.Execute(planEdit.CommandParameter);
        await WaitFor(() => panel.GetVisualDescendants().OfType<ViewEditPanel>().Any());
        var editPanel = panel.GetVisualDescendants().OfType<ViewEditPanel>().Single();
        Assert.Equal("Plan", editPanel.ViewModel!.Name);
        // The view is made a favourite, the first preset is chosen and Save is executed. Editing
        // is over once EditingView is null.
        Click(editPanel.FindControl<Button>("FavoriteButton")!);
        editPanel.FindControl<ComboBox>("VisualPresetComboBox")!.SelectedIndex = 0;
        var save = editPanel.FindControl<Button>("SaveButton")!;
        save.Command!.Execute(null);
        await WaitFor(() => viewModel.EditingView is null);

        // A new manager over the same embedded data reads what was persisted for Plan: the
        // favourite flag and Dusk's identifier.
        var kept = new EltadorViewDataManager(embeddedData).GetViewData(hostViews[1]);
        Assert.True(kept.IsFavorite);
        Assert.Equal(dusk, kept.VisualPreset!.Identifier);
        Assert.Equal(["Plan"], viewModel.FavoriteViews.Select(v => v.Name));

        // PageDown steps to the favourite, which the renderer then shows.
        var camera = views.Container.Resolve<RendererViewCamera>();
        // The camera is reset to the default, so reaching planCamera proves that PageDown stepped
        // to the favourite.
        camera.SetCamera(new PerspectiveCamera());
        panel.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.PageDown });
        await WaitFor(() => camera.Camera == planCamera);
        Assert.Equal("Plan", viewModel.ActiveView!.Name);
    }

    [AvaloniaFact]
    public async Task ANewViewIsMadeFromTheRenderersCameraWithTheNextFreeName()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true, ["SupportsEmbeddedData"] = true });
        // HostViews starts with a single view named View 2, and the new view is expected to be
        // named View 3.
        var hostViews = new HostViews();
        hostViews.Views.Add(View("View 2", document, new PerspectiveCamera()));
        var embeddedData = FakeCad.Create<ICadEmbeddedData>(new() { ["EltadorViews"] = new SiteContextTests.MemoryStore(), ["VisualSettingPresets"] = new SiteContextTests.MemoryStore(), ["LightPresets"] = new SiteContextTests.MemoryStore() });
        await using var views = await StartAsync(b =>
        {
            b.RegisterInstance(hostViews).As<ICadViews>();
            b.RegisterInstance(embeddedData).As<ICadEmbeddedData>();
            b.RegisterType<MaterialsTests.ValidSessions>().As<IChaosSessionManager>().SingleInstance();
        }, document);
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        // An orthogonal camera unlike the default, so the created view's camera can only have come
        // from the renderer.
        var rendererCamera = new OrthogonalCamera { Position = new dvec3(1, 2, 3), Orientation = dquat.FromMat3(new dmat3(dvec3.UnitX, -dvec3.UnitZ, dvec3.UnitY)) };
        views.Container.Resolve<RendererViewCamera>().SetCamera(rendererCamera);
        // The mode is switched directly here, without the F key.
        await window.SwitchGuiModeAsync(ViewModels.GuiMode.ViewManager);
        await WaitFor(() => window.SidePanel is ViewManagementPanel);
        var panel = (ViewManagementPanel)window.SidePanel!;
        var viewModel = (ViewManagementPanelViewModel)panel.DataContext!;
        await WaitFor(() => viewModel.CanCreateViewWithCurrentSettings);

        // Create view, clicked where it shows: no editor lies over the list until a view is edited.
        Button? create = null;
        // The create button is found by its localized caption. The test waits until it is
        // effectively enabled, and no edit panel may be shown yet.
        await WaitFor(() => (create = panel.GetVisualDescendants().OfType<Button>().SingleOrDefault(b => Equals(b.Content, Localization.ViewManagement.CreateView_Button))) is { IsEffectivelyEnabled: true });
        Assert.Empty(panel.GetVisualDescendants().OfType<ViewEditPanel>());
        // Recomputes the button's centre in window coordinates on each call, since layout can move
        // it. WaitForHit makes sure the last rendered frame puts the button under that point
        // before the headless mouse press.
        Point OnCreate() => create!.TranslatePoint(new Point(create.Bounds.Width / 2, create.Bounds.Height / 2), window)!.Value;
        await WaitForHit(window, OnCreate, create!);
        var point = OnCreate();
        window.MouseDown(point, MouseButton.Left);
        window.MouseUp(point, MouseButton.Left);
        await WaitFor(() => viewModel.EditingView is not null);
        Assert.Equal("View 3", viewModel.EditingView!.Name);
        viewModel.EditingView.IsFavorite = true;
        // Save is routed through ApplicationCommands.Save with the panel as target.
        ApplicationCommands.Save.Execute(null, panel);
        await WaitFor(() => viewModel.EditingView is null);

        // CreateViewAsync appended a HostView, so the last entry is the new view. It must carry
        // the renderer camera, be a favourite in the embedded data, and be the active view.
        var created = hostViews.Views.Last();
        Assert.Equal("View 3", created.Name);
        Assert.Equal(rendererCamera, await created.GetCameraAsync());
        Assert.True(new EltadorViewDataManager(embeddedData).GetViewData(created).IsFavorite);
        Assert.Equal("View 3", viewModel.ActiveView!.Name);
        // The list refreshes asynchronously, so the test waits for View 3's edit button.
        await WaitFor(() => EditButtons(panel).Any(b => ((ViewItemViewModel)b.CommandParameter!).Name == "View 3"));

        // Renamed in the edit panel, the host's view and the list take the new name; it stays a favourite.
        await viewModel.StartEditingAsync(viewModel.Projects.Single().Items.Single(v => v.Name == "View 3"));
        // Renaming goes through HostView.SetAsync, which changes the created view's Name in place.
        viewModel.EditingView!.Name = "Garden";
        ApplicationCommands.Save.Execute(null, panel);
        await WaitFor(() => viewModel.EditingView is null);
        Assert.Equal("Garden", created.Name);
        Assert.Equal(["Garden", "View 2"], viewModel.Projects.Single().Items.Select(v => v.Name).Order());
        Assert.True(new EltadorViewDataManager(embeddedData).GetViewData(created).IsFavorite);
    }

    /// <summary>
    /// Collects the per-row edit buttons by their control name, in visual-tree order.
    /// </summary>
    private static List<Button> EditButtons(ViewManagementPanel panel) =>
        panel.GetVisualDescendants().OfType<Button>().Where(b => b.Name == "ViewEditButton").ToList();

    /// <summary>The host's views: new ones are made from the snapshot's camera.</summary>
    private sealed class HostViews : ICadViews
    {
        /// <summary>
        /// The test reads this list directly to see the views that were created.
        /// </summary>
        public List<ICadView> Views { get; } = [];

        public Task<ICadView[]> GetAllViewsAsync(ICadDocument document) => Task.FromResult(Views.ToArray());

        public Task<bool> CanCreateViewAsync(ICadDocument document, ProjectionState projectionState) => Task.FromResult(true);

        /// <summary>
        /// Adds a HostView built from the snapshot's document and camera, under the given name.
        /// </summary>
        public Task CreateViewAsync(ViewportSnapshot viewportSnapshot, string viewName)
        {
            Views.Add(new HostView { Name = viewName, Document = viewportSnapshot.Document, Camera = viewportSnapshot.Camera });
            return Task.CompletedTask;
        }

        /// <summary>
        /// A name is valid only when no current view already uses it.
        /// </summary>
        public Task<ViewNameValidationResult> ValidateViewNameAsync(string name) =>
            Task.FromResult(new ViewNameValidationResult { IsNameValid = Views.All(v => v.Name != name) });

        /// <summary>
        /// Handlers are accepted and dropped, so none of these events is ever raised.
        /// </summary>
        public event EventHandler<ViewAddedEventArgs>? ViewAdded { add { } remove { } }
        public event EventHandler<ViewRemovedEventArgs>? ViewRemoved { add { } remove { } }
        public event EventHandler<ViewChangedEventArgs>? ViewChanged { add { } remove { } }
        public event EventHandler<OpenViewPanelRequestedEventArgs>? OpenViewPanelRequested { add { } remove { } }
    }

    /// <summary>
    /// Builds a fixed FakeCad view with a name, document, camera and a default sun position.
    /// </summary>
    private static ICadView View(string name, ICadDocument document, Camera camera) => FakeCad.Create<ICadView>(new()
    {
        ["Name"] = name,
        ["Document"] = document,
        ["GetCameraAsync"] = Task.FromResult(camera),
        ["GetSunPositionAsync"] = Task.FromResult<SunPosition>(new PlaceAndTimeSunPosition()),
    });

    /// <summary>
    /// A host view whose name and camera can be changed after creation.
    /// </summary>
    private sealed class HostView : ICadView
    {
        public ICadDocument Document { get; init; } = null!;
        public string Name { get; set; } = "";
        public Camera Camera { get; set; } = null!;

        public Task<ViewProperty[]> GetLockedPropertiesAsync() => Task.FromResult<ViewProperty[]>([]);

        /// <summary>
        /// Applies only a non-null Name and Camera, keeps the other values, and reports no
        /// per-property results.
        /// </summary>
        public Task<(ViewProperty Property, ViewPropertySetResult Result)[]> SetAsync(ViewProperties viewProperties)
        {
            Name = viewProperties.Name ?? Name;
            Camera = viewProperties.Camera ?? Camera;
            return Task.FromResult<(ViewProperty, ViewPropertySetResult)[]>([]);
        }

        public Task<Camera> GetCameraAsync() => Task.FromResult(Camera);
        public Task<SunPosition> GetSunPositionAsync() => Task.FromResult<SunPosition>(new PlaceAndTimeSunPosition());
        public Task<ViewSectionPlanes> GetViewSectionPlanesAsync() => Task.FromResult(ViewSectionPlanes.NoAssociatedSectionPlanes);
        /// <summary>
        /// World export is not supported and always throws.
        /// </summary>
        public Task<IFlatWorldHandle> ExportWorldAsync(Eltador.Cad.IExportProgress exportProgress) => throw new NotSupportedException();
    }
}
