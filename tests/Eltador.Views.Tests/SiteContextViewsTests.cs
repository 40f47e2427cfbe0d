/*
 * Runs one long scenario through the renderer window's site-context mode on the headless platform.
 * Pressing O on the renderer surface enters and leaves the mode. The import dialog finds and
 * imports a street. The panel's eye icons, edit mode, the Delete key and the Save and Discard
 * prompts change what the controller stores. Register supplies the sessions, a MemoryStore with
 * AsTheCad set so store changes come back from another thread, an empty site location and one view
 * named Front. The steps must run in order, because later checks read the hidden ids,
 * transformation and search left by earlier ones.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Eltador.AvaloniaTheme;
using Eltador.Cad.RenderingSync;
using Eltador.ViewModels;
using Eltador.ViewModels.SiteContext;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.SiteLocations;
using Eltador.Cad.Views;
using Eltador.Views.Screenshot;
using Eltador.Views.SiteContext;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The site-context panels, the import from the mode and the batch rendering dialog load their XAML and bind.</summary>
public class SiteContextViewsTests
{
    [AvaloniaFact]
    public async Task SiteContextIsImportedFromTheModeAndTheDialogsOpen()
    {
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true });
        await using var views = await StartAsync(Register, document);

        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        // The renderer panel's content is the surface that receives key and pointer input.
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        // Entering the mode must show both site-context panels, sharing one view model.
        PressO();
        await WaitFor(() => window.SidePanel is SiteContextPanel && window.ContextualPanel is SiteContextContextualPanel);
        var panel = (SiteContextPanel)window.SidePanel!;
        Assert.Same(panel.ViewModel, ((SiteContextContextualPanel)window.ContextualPanel!).DataContext);
        Assert.Equal(GuiMode.SiteContext, views.Container.Resolve<IApplicationState>().GuiMode);

        // The panel's import button opens the import dialog; the place found is imported into the panel.
        panel.GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, Localization.Actions.Import_Title)).Command!.Execute(null);
        var import = await WaitForWindow<SiteContextImportDialog>();
        import.ViewModel.SearchText = "Graben Vienna";
        await WaitFor(() => import.ViewModel.Suggestions.Count > 0);
        // A press on the suggestion chooses it and closes its popup (which so gets no release); one click on Import imports.
        var suggestion = (Control)import.FindControl<ListBox>("SuggestionList")!.ContainerFromIndex(0)!;
        var popup = TopLevel.GetTopLevel(suggestion)!;
        // A point 5,5 inside the item's top-left corner, in the popup's coordinates.
        Point OnSuggestion() => suggestion.TranslatePoint(new Point(5, 5), popup)!.Value;
        // Presses only after a hit test at that point lands on the item.
        await WaitForHit(popup, OnSuggestion, suggestion);
        popup.MouseDown(OnSuggestion(), MouseButton.Left);
        Assert.Null(import.ViewModel.ImportDisabledReason);
        Assert.Equal("Graben", import.ViewModel.Address!.Road);
        // A real press and release on the button's centre, not a direct command call.
        await ClickOn(import.FindControl<Button>("ImportButton")!);
        // The dialog hides after importing, and the panel lists Graben.
        await WaitFor(() => !import.IsVisible && panel.ViewModel.Streets.Any(s => s.DisplayName == "Graben"));
        Assert.NotEmpty(panel.ViewModel.Buildings);

        // The ☰ menu's Edit enters edit mode, a drag on the surface with the Move tool moves the site
        // context on the ground (right and away: east and north), and the panel's Save stores the move.
        var controller = views.Container.Resolve<ISiteContextController>();
        // The transformation before the move, compared after Save.
        var placed = controller.Data!.Transformation;
        // A search is shown and an eye change is not saved yet; the store's changes come back from the CAD's thread.
        panel.ViewModel.SearchQuery = "Rotenturm";
        // The last building is hidden without saving. After the store's changes come back, its row
        // object is replaced and must still be hidden.
        var unsaved = panel.ViewModel.Buildings[^1];
        unsaved.IsHidden = true;

        // The eye of a row whose name is longer than the panel is clicked, and the element is hidden.
        TreeViewItem? row = null;
        // Only a visible row with a positive width counts, so the row has been laid out before its
        // coordinates are used.
        await WaitFor(() => (row = panel.GetVisualDescendants().OfType<TreeViewItem>().FirstOrDefault(t =>
            t.DataContext is IMetadataView { DisplayName: var name } && name == "Rotenturmstraße" && t.IsEffectivelyVisible && t.Bounds.Width > 0)) is not null);
        var rowView = (IMetadataView)row!.DataContext!;
        // Hovers over the row, then waits for its eye icon to be visible and sized.
        window.MouseMove(row.TranslatePoint(new Point(row.Bounds.Width / 2, 10), window)!.Value);
        var eye = row.GetVisualDescendants().OfType<ClickableToggleIcon>().First();
        await WaitFor(() => eye.IsEffectivelyVisible && eye.Bounds.Width > 0);
        // Centre of the eye in window coordinates. It is computed again after the wait so it
        // reflects the current layout.
        Point EyeCentre() => eye.TranslatePoint(new Point(eye.Bounds.Width / 2, eye.Bounds.Height / 2), window)!.Value;
        await WaitForHit(window, EyeCentre, eye);
        var eyeCentre = EyeCentre();
        window.MouseMove(eyeCentre);
        // A down and an up on the same point make the click.
        window.MouseDown(eyeCentre, MouseButton.Left);
        window.MouseUp(eyeCentre, MouseButton.Left);
        Assert.True(rowView.IsHidden);
        var burger = panel.FindControl<Button>("Burger")!;
        // Clicking Burger opens its ContextMenu. The Edit item's command is run directly and the
        // menu is closed.
        Click(burger);
        burger.ContextMenu!.Items.OfType<MenuItem>().Single(i => Equals(i.Header, Localization.SiteContext.EditSiteContext_Button)).Command!.Execute(null);
        burger.ContextMenu.Close();
        await WaitFor(() => panel.ViewModel.IsEditModeEnabled);
        // Maps fractions of the surface size to window coordinates. For example, 0.5, 0.8 on a 400
        // by 300 surface is 200, 240 in surface space.
        Point At(double x, double y) => surface.TranslatePoint(new Point(surface.Bounds.Width * x, surface.Bounds.Height * y), window)!.Value;
        await WaitForHit(window, () => At(0.5, 0.8), surface);
        // The drag goes from 0.5, 0.8 to 0.6, 0.7, that is right and up on screen, which the check
        // below reads as larger X and Y.
        window.MouseDown(At(0.5, 0.8), MouseButton.Left);
        window.MouseMove(At(0.6, 0.7));
        window.MouseUp(At(0.6, 0.7), MouseButton.Left);
        panel.GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, Localization.Miscellaneous.Generic_Save_Button)).Command!.Execute(null);
        await WaitFor(() => !panel.ViewModel.IsEditModeEnabled);
        Assert.True(controller.Data!.Transformation.X > placed.X && controller.Data.Transformation.Y > placed.Y);
        // The last building's row object is new once the saved data has been read back from the
        // store.
        await WaitFor(() => !ReferenceEquals(panel.ViewModel.Buildings[^1], unsaved));
        Assert.True(panel.ViewModel.Buildings[^1].IsHidden);

        // A selected building and Delete pressed on the surface: the building is hidden, and that is stored.
        var building = panel.ViewModel.Buildings[0];
        building.IsSelected = true;
        // Only KeyDown is raised for Delete.
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.Delete });
        // Delete stores the id without a prompt, as the DialogWindow check below confirms. The
        // earlier unsaved eye change is stored along with it.
        await WaitFor(() => controller.Data!.HiddenIds.Contains(building.Item.Id));
        Assert.True(building.IsHidden);
        Assert.Contains(unsaved.Item.Id, controller.Data!.HiddenIds);
        Assert.DoesNotContain(OpenedWindows, w => w is DialogWindow { IsVisible: true });

        // Leaving the mode with the site context moved asks what to do: Save stores the move, Discard drops it.
        var moved = controller.Data!.Transformation with { X = 10 };
        await LeaveAfterMovingAsync(moved, Localization.Miscellaneous.Generic_Save_Button);
        Assert.Equal(moved, controller.Data!.Transformation);
        PressO();
        await WaitFor(() => window.SidePanel is SiteContextPanel);
        await LeaveAfterMovingAsync(moved with { X = 20 }, Localization.Miscellaneous.Generic_Discard_Button);
        // After Discard, both the stored and the pending transformation equal the one saved
        // before.
        Assert.Equal((moved, moved), (controller.Data!.Transformation, controller.PendingTransformation));

        // Removed while the search is shown (the kept search's results, also in the panel made on entry): the panel empties.
        PressO();
        await WaitFor(() => window.SidePanel is SiteContextPanel);
        // Re-entering keeps the earlier search, so SearchResultsDataTree is the selected tab.
        Assert.Equal("SearchResultsDataTree", ((Control)window.SidePanel!.FindControl<TabControl>("TreeViewTabs")!.SelectedItem!).Name);
        await panel.ViewModel.RemoveSiteContextAsync();
        // Both the buildings list and the search results must be empty.
        await WaitFor(() => panel.ViewModel.Buildings.Count == 0 && panel.ViewModel.BuildingSearch.Count == 0);

        var batch = views.Container.Resolve<BatchRenderingDialog>();
        batch.Show();
        await WaitFor(() => batch.ViewSelectorViewModel.Views is not null);
        // Front is the only view registered.
        Assert.Equal(["Front"], batch.ViewSelectorViewModel.Views!.Select(v => v.Name));
        batch.Close();

        // Enters edit mode, sets a pending move and presses O to leave. It answers the prompt
        // owned by the renderer window with the given footer button, then waits until the panel is
        // gone and edit mode is off.
        async Task LeaveAfterMovingAsync(SiteContextTransformation to, string button)
        {
            await panel.ViewModel.EnterEditModeAsync(CancellationToken.None);
            controller.PendingTransformation = to;
            PressO();
            var prompt = await WaitForWindow<DialogWindow>(w => w.Owner == window);
            Click(((Control)prompt.Footer!).GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, button)));
            await WaitFor(() => window.SidePanel is null && !panel.ViewModel.IsEditModeEnabled);
        }

        static async Task ClickOn(Control control)
        {
            var topLevel = TopLevel.GetTopLevel(control)!;
            // Bounds.Center minus Bounds.Position is the centre in the control's own space. For
            // example, bounds at 10,20 sized 100 by 40 give 50,20.
            Point Centre() => control.TranslatePoint(control.Bounds.Center - control.Bounds.Position, topLevel)!.Value;
            await WaitForHit(topLevel, Centre, control);
            var centre = Centre();
            topLevel.MouseDown(centre, MouseButton.Left);
            topLevel.MouseUp(centre, MouseButton.Left);
        }

        void PressO()
        {
            // Raises both KeyDown and KeyUp for O, one full key press on the surface.
            surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.O });
            surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyUpEvent, PhysicalKey = PhysicalKey.O });
        }

        void Register(ContainerBuilder builder)
        {
            // MaterialsTests.ValidSessions is registered as the single session manager.
            builder.RegisterType<MaterialsTests.ValidSessions>().As<Eltador.License.Services.IChaosSessionManager>().SingleInstance();
            var store = new SiteContextTests.MemoryStore { AsTheCad = true };
            // One store backs the site context, the views and the visual setting presets.
            builder.RegisterInstance(FakeCad.Create<ICadEmbeddedData>(new() { ["SiteContextData"] = store, ["EltadorViews"] = store, ["VisualSettingPresets"] = store })).As<ICadEmbeddedData>();
            // GetSiteLocationAsync returns a default SiteLocation.
            builder.RegisterInstance(FakeCad.Create<ICadSiteLocations>(new() { ["GetSiteLocationAsync"] = Task.FromResult(new SiteLocation()) })).As<ICadSiteLocations>();
            var view = FakeCad.Create<ICadView>(new()
            {
                ["Name"] = "Front",
                ["Document"] = document,
                ["GetCameraAsync"] = Task.FromResult<Camera>(new PerspectiveCamera()),
                ["GetSunPositionAsync"] = Task.FromResult<SunPosition>(new PlaceAndTimeSunPosition()),
            });
            // GetAllViewsAsync returns only the Front view, which the batch dialog lists.
            builder.RegisterInstance(FakeCad.Create<ICadViews>(new() { ["GetAllViewsAsync"] = Task.FromResult(new[] { view }) })).As<ICadViews>();
        }
    }
}
