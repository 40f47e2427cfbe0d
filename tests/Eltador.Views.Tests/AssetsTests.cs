/*
 * Runs the asset library against fakes. Each test writes custom asset records to its own temporary
 * folder and builds either bare view models or full headless views. It then checks what lists,
 * panels, dialogs and the CAD's recorded operation batches show. The renderer-window tests share
 * one start sequence: raise the renderer start request on the fake CAD, wait for the
 * RendererWindow, press L on its surface and wait for the asset library side panel. The
 * live-session variant also records every batch of asset operations the fake session receives.
 * Input is simulated by raising pointer and key routed events directly on the renderer surface,
 * with points given as fractions of the surface's size.
 */
using System.IO;
using Avalonia.Headless.XUnit;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Core;
using Eltador.EltadorSettings;
using Eltador.FileSystem;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.Views.Assets;
using Eltador.Views.CustomAssetEditor.Settings;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Eltador.Cad.RenderingSync;
using Eltador.ViewModels;
using Eltador.ViewModels.RendererAssetLibrary;
using Eltador.Views.RendererAssetLibrary;
using Eltador.Views.RendererAssetLibrary.Cosmos;
using Eltador.Cad.Remote;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Views.Assets.Cosmos;
using Avalonia.VisualTree;
using GlmSharp;
using Eltador.Localization;
using Eltador.RendererApi.StandIn;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The asset library: its custom assets, settings file and dialogs, and the renderer window's asset library mode (L) with its selection and placement.</summary>
public class AssetsTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets a fresh temporary directory.
    /// The custom asset records, the settings file and the local assets directory setting all point
    /// here, so tests never see each other's files.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("assets-tests").FullName;

    /// <summary>
    /// The delete is recursive, so it also removes any files the views or the settings manager
    /// wrote into the folder.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task Custom_assets_of_the_local_folder_are_listed_and_filtered_by_search_and_category()
    {
        CustomAssetFolder.WriteAsset(_folder, new CustomAssetRecord { Id = Guid.NewGuid(), Name = "Oak tree", Category = "Vegetation", Created = DateTimeOffset.UtcNow }, null);
        // This record is dated a year back, so the New view below leaves it out. That gives 2
        // variants in total but only 1 new.
        CustomAssetFolder.WriteAsset(_folder, new CustomAssetRecord { Id = Guid.NewGuid(), Name = "Office chair", Category = "Furniture", Created = DateTimeOffset.UtcNow.AddYears(-1) }, null);
        // The settings provider fake hands out an empty settings object. The folder is set
        // directly on the view model, not through the LocalAssetsDirectory setting.
        var viewModel = new CustomAssetLibraryViewModel(FakeCad.Create<ISettingsDataProvider>(new() { ["CurrentSettingsData"] = new EltadorSettingsData() })) { LocalAssetsDirectory = _folder };

        // Nothing is listed until this explicit update runs. AssetSource and Snapshot are both
        // read only after it completes.
        await viewModel.UpdateAssetsAsync(CancellationToken.None);
        Assert.Equal(["Oak tree", "Office chair"], viewModel.AssetSource.Select(a => a.Value!.Name));
        Assert.Equal((2, 1), (viewModel.Snapshot!.AllVariantsCount, viewModel.NewVariantsCount));

        // A search for part of a name keeps only the matching asset.
        viewModel.FilterState.SearchText = "chair";
        Assert.Equal(["Office chair"], viewModel.AssetSource.Select(a => a.Value!.Name));

        viewModel.FilterState.SearchText = null;
        // The search is cleared first so that only the category applies. The filter takes the
        // snapshot's category id, looked up by its name, not the name string itself.
        viewModel.FilterState.SelectedCategory = viewModel.Snapshot.Categories.Single(c => c.Name == "Vegetation").Id;
        Assert.Equal(["Oak tree"], viewModel.AssetSource.Select(a => a.Value!.Name));

        viewModel.FilterState.SelectedCategory = null;
        // With both filters cleared, the New view keeps only the record created just now.
        viewModel.ViewMode = AssetSnapshotView.New;
        Assert.Equal(["Oak tree"], viewModel.AssetSource.Select(a => a.Value!.Name));
    }

    [Fact]
    public void The_editor_settings_file_keeps_the_folders_and_is_valid_only_while_both_exist()
    {
        // The manager reads and writes under the LocalUserData directory that the fake returns,
        // which is the test folder. No settings file exists yet, so Validate starts out false.
        var manager = new CustomAssetSettingsManager(new NativeFileSystemProvider(new EmptyLogger()), FakeCad.Create<IApplicationDirectories>(new() { ["LocalUserData"] = _folder }));
        Assert.False(manager.Validate());
        CustomAssetSettings? saved = null;
        // Captures the settings carried by SettingsSaved, to prove that Save raises the event.
        manager.SettingsSaved += (_, e) => saved = e.Settings;

        var project = Directory.CreateDirectory(Path.Combine(_folder, "project")).FullName;
        // Only the project directory exists on disk at this point; the output directory is just a
        // path.
        manager.Save(new CustomAssetSettings { ProjectDirectory = project, OutputDirectory = Path.Combine(_folder, "output") });
        Assert.Equal((project, Path.Combine(_folder, "output")), (manager.Load().ProjectDirectory, manager.Load().OutputDirectory));
        Assert.NotNull(saved);
        // The saved paths round-trip through Load, yet Validate stays false while the output
        // directory is missing.
        Assert.False(manager.Validate());

        Directory.CreateDirectory(Path.Combine(_folder, "output"));
        // Once both directories exist, Validate passes.
        Assert.True(manager.Validate());

        // Overwriting the settings file with broken JSON does not make Load throw. It returns
        // settings whose OutputDirectory is null.
        File.WriteAllText(Path.Combine(_folder, "CustomAssetEditorSettings.json"), "{ not json");
        Assert.Null(manager.Load().OutputDirectory);
    }

    [AvaloniaFact]
    public async Task An_unreadable_asset_folder_shows_the_invalid_directory_dialog()
    {
        // The dialog is looked up among the owner's OwnedWindows, so the owner must be a real,
        // shown window.
        var owner = new EltadorWindow();
        owner.Show();

        // This task is held rather than awaited at once, because it completes only after the
        // dialog closes. It is awaited after Close below.
        var showing = AssetLibraryDialogs.HandleLoadingErrorsAsync(owner, new IOException("bad"), "/assets/*", AssetSourceType.Custom);
        // The short delay plus running the dispatcher's queued jobs lets the dialog open on the
        // headless UI thread before the assertions.
        await Task.Delay(50);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();

        var dialog = Assert.IsType<InvalidDirectoryDialog>(Assert.Single(owner.OwnedWindows));
        // The dialog shows the directory string exactly as passed in, wildcard included.
        Assert.Equal("/assets/*", dialog.Directory);
        dialog.Close();
        await showing;
        owner.Close();
    }

    [AvaloniaFact]
    public async Task L_shows_the_asset_library_and_a_selected_placed_asset_shows_the_selection()
    {
        // The views are disposed asynchronously at the end of the test through await using.
        var (started, window) = await StartInAssetLibraryModeAsync();
        await using var views = started;
        // Entering the mode with L replaces the contextual panel with the asset library one, as
        // well as the side panel.
        Assert.IsType<AssetLibraryContextualPanel>(window.ContextualPanel);
        var panel = window.SidePanel!;
        Assert.True(panel.GetLogicalDescendants().OfType<AssetLibraryHeaderPanel>().Single().IsVisible);

        // The scene's asset model comes from the same container the views use, so editing its
        // selection drives the panels shown here.
        var assets = views.Container.Resolve<EltadorScene>().Assets;
        var tree = new AssetPlaceholder(assets, AssetSourceType.Local, Guid.NewGuid(), "Oak tree");
        // Adding a Local placeholder with a fresh variant id to SelectedAssets is enough to bring
        // up the selection detail panel.
        assets.SelectedAssets.Add(tree);
        var detail = panel.GetLogicalDescendants().OfType<AssetSelectionDetailPanel>().Single();
        // Panel visibility follows the selection asynchronously, hence the polling wait instead of
        // a direct assert.
        await WaitFor(() => detail.IsVisible);
        // The one selected placeholder forms a single group for its asset, with count 1.
        var group = Assert.IsType<AssetInstanceGroupViewModel>(Assert.Single(detail.FindControl<ListBox>("AssetGroupsListBox")!.Items));
        Assert.Equal(("Oak tree", 1), (group.Asset.Name, group.Count));

        var selection = views.Container.Resolve<AssetSelectionViewModel>();
        // Editing a group swaps the selection detail panel for the group detail panel; the wait
        // below checks that both changes happened.
        selection.EditGroup(group);
        var groupDetail = panel.GetLogicalDescendants().OfType<AssetInstanceGroupDetailPanel>().Single();
        await WaitFor(() => groupDetail.IsVisible && !detail.IsVisible);
        // The group detail's variant selector starts on the placeholder's own variant.
        Assert.Equal(tree.VariantId, Assert.IsType<VariantViewModel>(groupDetail.FindControl<ListBox>("VariantSelector")!.SelectedItem).VariantId);

        // DeleteAll empties the selection and queues one DeleteAssetOperation as a pending change.
        // Both panels then hide.
        selection.DeleteAll();
        Assert.Empty(assets.SelectedAssets);
        Assert.IsType<DeleteAssetOperation>(Assert.Single(assets.PendingChanges));
        await WaitFor(() => !detail.IsVisible && !groupDetail.IsVisible);
    }

    [AvaloniaFact]
    public async Task A_placed_group_switched_to_another_variant_of_its_asset_holds_instances_of_it()
    {
        var (started, window) = await StartInAssetLibraryModeAsync();
        await using var views = started;
        // Both variants share static data whose outline task completes at once with an empty
        // AssetOutline.
        var data = FakeCad.Create<IAssetStaticData>(new() { ["GetOutlineAsync"] = Task.FromResult(new AssetOutline()) });
        VariantViewModel oak = new(Guid.NewGuid(), "Oak tree", null, null, false, data), pine = new(Guid.NewGuid(), "Pine tree", null, null, false, data);
        // Registers one custom asset holding both variants, so the group detail can offer pine as
        // an alternative to oak.
        views.Container.Resolve<AssetLibraryAssets>().Update(AssetSourceType.Custom, [new AssetViewModel(Guid.NewGuid(), AssetSourceType.Custom, null, [oak, pine])]);

        var assets = views.Container.Resolve<EltadorScene>().Assets;
        assets.SelectedAssets.Add(new AssetPlaceholder(assets, AssetSourceType.Custom, oak.VariantId, "Oak tree"));
        var selection = views.Container.Resolve<AssetSelectionViewModel>();
        // The single selected oak placeholder makes exactly one group, and that group is edited.
        selection.EditGroup(selection.SelectedAssetGroups.Single());
        var groupDetail = window.SidePanel!.GetLogicalDescendants().OfType<AssetInstanceGroupDetailPanel>().Single();
        await WaitFor(() => groupDetail.IsVisible);
        groupDetail.FindControl<ListBox>("VariantSelector")!.SelectedItem = pine;

        // The switch is processed asynchronously; the active group's key takes pine's variant id
        // once it is done.
        await WaitFor(() => selection.ActiveGroup?.Group.Key.VariantId == pine.VariantId);
        // The selected placeholders now carry pine's id. The switch is recorded as a create
        // followed by a delete, in that order.
        Assert.Equal([pine.VariantId], assets.SelectedAssets.OfType<AssetPlaceholder>().Select(a => a.VariantId));
        Assert.Equal([typeof(CreateAssetOperation), typeof(DeleteAssetOperation)], assets.PendingChanges.Select(c => c.GetType()));
    }

    [AvaloniaFact]
    public async Task A_custom_asset_placed_in_the_asset_library_mode_goes_to_the_live_session_and_a_pending_one_asks_to_save_or_discard_when_leaving()
    {
        // batches gains one operation array for each call to the fake session. Nothing reaches it
        // until Save is executed.
        var (started, window, batches) = await StartWithLiveSessionAsync();
        await using var views = started;
        var state = views.Container.Resolve<IApplicationState>();

        var assets = views.Container.Resolve<EltadorScene>().Assets;
        // Clicked on the ground below the middle of the renderer's view: the asset stands where the renderer puts that point.
        var ground = await PlaceCustomAssetAsync(views, window);
        // Save, executed on the contextual panel, sends the pending creation to the live session
        // as one batch and clears the pending changes.
        ApplicationCommands.Save.Execute(null, window.ContextualPanel!);
        await WaitFor(() => batches.Count == 1 && !assets.HasPendingChanges);
        var created = Assert.IsType<CreateOperation>(Assert.Single(batches[0]));
        // The record's three points travel with the asset, whose source in the operation is Local.
        Assert.Equal(("Oak tree", 3, AssetSourceType.Local), (created.Asset.Name, created.Asset.Points.Length, created.Asset.AssetSource));
        // The clicked ground point is not null and has z below -1. The creation's translation
        // column equals it exactly.
        Assert.True(ground is { z: < -1 });
        Assert.Equal(ground, created.Transformation.Column3.xyz);

        // A fresh variant id that is placed but never saved. It stays pending, which makes leaving
        // the mode ask first.
        var key = new AssetModelKey(Guid.NewGuid(), AssetSourceType.Custom);
        await assets.BeginSingleAssetPlacementAsync(key, () => new AssetPlaceholder(assets, key.Source, key.VariantId, "Oak tree"));
        // Completing the placeholder transform leaves the placement as a pending change.
        assets.CompletePlaceholderTransform();

        // Pressing L again leaves the mode. Because changes are pending, a dialog owned by the
        // renderer window asks first.
        Press(window, PhysicalKey.L);
        var prompt = await WaitForWindow<DialogWindow>(w => w.Owner == window);
        // Finds the footer button whose content is the localized Discard label. Afterwards the GUI
        // mode is Idle, nothing is pending and the side panel is gone.
        Click(((Control)prompt.Footer!).GetLogicalDescendants().OfType<Button>().Single(b => Equals(b.Content, Miscellaneous.Generic_Discard_Button)));
        await WaitFor(() => state.GuiMode == GuiMode.Idle && !assets.HasPendingChanges);
        Assert.Null(window.SidePanel);
    }

    [AvaloniaFact]
    public async Task The_rotation_chosen_on_the_tool_strip_turns_the_placed_asset_and_a_placed_asset_scaled_there_is_modified()
    {
        var (started, window, batches) = await StartWithLiveSessionAsync();
        await using var views = started;
        var scene = views.Container.Resolve<EltadorScene>();
        var tools = window.SidePanel!.GetLogicalDescendants().OfType<RendererCosmosAssetToolbarPanel>().Single();
        // Selecting an item of this tab strip is what changes the scene's ActiveTool; each change
        // is awaited before going on.
        var strip = tools.FindControl<TabStrip>("InteractionTabStrip")!;
        strip.SelectedItem = tools.FindControl<TabStripItem>("RotationItem");
        await WaitFor(() => scene.Assets.ActiveTool == AssetInteractionTool.Rotation);
        // The fields are taken in logical-tree order and addressed by position. Index 1 takes the
        // 90-degree turn here, and index 3 later takes the 150 % scale.
        var fields = window.ContextualPanel!.GetLogicalDescendants().OfType<NumericTextBox>().ToArray();
        fields[1].Text = "90";

        // Placed with the typed turn about the vertical (Y): its X axis points along -Z.
        var ground = await PlaceCustomAssetAsync(views, window);
        ApplicationCommands.Save.Execute(null, window.ContextualPanel!);
        await WaitFor(() => batches.Count == 1);
        var created = Assert.IsType<CreateOperation>(Assert.Single(batches[0]));
        // A turn of 90° about Y maps the X axis (1, 0, 0) onto (0, 0, -1). Rounding removes
        // floating residue such as 6e-17 before the comparison.
        Assert.Equal(new dvec3(0, 0, -1), Rounded(created.Transformation.Column0.xyz));
        Assert.Equal(ground, created.Transformation.Column3.xyz);

        // The CAD's world now holds it; selected by a click, scaled to 150 % with the scaling tool: a modification.
        scene.FlatWorldHandle = World(created.Asset.Id, created.Transformation);
        strip.SelectedItem = tools.FindControl<TabStripItem>("SelectionItem");
        await WaitFor(() => scene.Assets.ActiveTool == AssetInteractionTool.Pointer);
        // A click just off the placement point at (0.5, 0.75) lands on the instance and selects
        // it.
        ClickOnSurface(window, 0.52, 0.74);
        await WaitFor(() => scene.Assets.SelectedAssets.Count == 1);
        var scaling = tools.FindControl<TabStripItem>("ScalingItem")!;
        // The scaling item is enabled now that an instance is selected.
        Assert.True(scaling.IsEnabled);
        strip.SelectedItem = scaling;
        await WaitFor(() => scene.Assets.ActiveTool == AssetInteractionTool.Scaling);
        // Typing 150 scales the X column from (0, 0, -1) to (0, 0, -1.5). The translation stays at
        // the ground point.
        fields[3].Text = "150";
        ApplicationCommands.Save.Execute(null, window.ContextualPanel!);
        await WaitFor(() => batches.Count == 2);
        var modified = Assert.IsType<ModifyOperation>(Assert.Single(batches[1]));
        // Id 2 is the flat id that World gives its single sub-instance.
        Assert.Equal(2, modified.AssetInstanceId);
        Assert.Equal((new dvec3(0, 0, -1.5), ground), (Rounded(modified.Transformation.Column0.xyz), modified.Transformation.Column3.xyz));
    }

    [AvaloniaFact]
    public async Task A_click_on_a_placed_asset_selects_it_and_its_group_resets_a_colour_changed_there()
    {
        var (started, window) = await StartInAssetLibraryModeAsync();
        await using var views = started;
        var scene = views.Container.Resolve<EltadorScene>();
        var surface = Surface(window);
        var variant = Guid.NewGuid();
        // A one-metre asset standing on the ground point below the middle of the view, centred on it.
        var ground = surface.GroundPointAt(new Point(surface.Bounds.Width / 2, surface.Bounds.Height * 0.75))!.Value;
        // Subtracting (0.5, 0, 0.5) puts the asset's origin half a unit back in x and z. A unit
        // footprint then spans the ground point ±0.5 on both axes.
        scene.FlatWorldHandle = World(variant, dmat4.Translate(ground - new dvec3(0.5, 0, 0.5)));
        scene.Assets.ActiveTool = AssetInteractionTool.Pointer;

        // A click in the upper part of the view misses the asset and leaves the selection empty.
        // The next click, at 0.75 of the height, hits it.
        ClickOnSurface(window, 0.5, 0.25);
        Assert.Empty(scene.Assets.SelectedAssets);
        ClickOnSurface(window, 0.5, 0.75);
        var placed = Assert.IsType<AssetPlaceholder>(Assert.Single(scene.Assets.SelectedAssets));
        // The placeholder built from the world carries flat id 2 and the world's variant id.
        Assert.Equal((2L, variant), (placed.Id, placed.VariantId));

        var selection = views.Container.Resolve<AssetSelectionViewModel>();
        selection.EditGroup(selection.SelectedAssetGroups.Single());
        var groupDetail = window.SidePanel!.GetLogicalDescendants().OfType<AssetInstanceGroupDetailPanel>().Single();
        Eltador.Views.Settings.ColorPicker? picker = null;
        // The picker appears asynchronously. The assignment inside the predicate keeps it once it
        // is found.
        await WaitFor(() => (picker = groupDetail.GetVisualDescendants().OfType<Eltador.Views.Settings.ColorPicker>().FirstOrDefault()) is not null);
        var customization = Assert.Single(selection.ActiveGroup!.MaterialCustomizations);
        // Setting DelayedValue to red marks the single customization as customized. It stores (1,
        // 0, 0) as the placeholder's custom colour, with channels in the 0..1 range.
        picker!.DelayedValue = Avalonia.Media.Colors.Red;
        await WaitFor(() => customization.IsCustomized);
        Assert.Equal(new dvec3(1, 0, 0), placed.CustomColors.Values.Single());

        // Reset drops the customization, and the material's diffuse colour reads 0.8 grey.
        AssetInstanceGroupDetailPanel.ResetCommand.Execute(customization, picker);
        Assert.False(customization.IsCustomized);
        Assert.Equal(new dvec3(0.8, 0.8, 0.8), customization.Material.DiffuseColor);
    }

    [AvaloniaFact]
    public async Task Assets_picked_for_scatter_placement_over_a_dragged_area_are_confirmed_and_applied_through_the_CAD()
    {
        // This second record sits beside the Oak tree that StartWithLiveSessionAsync writes, so
        // the custom library holds two assets.
        CustomAssetFolder.WriteAsset(_folder, new CustomAssetRecord { Id = Guid.NewGuid(), Name = "Pine tree", Created = DateTimeOffset.UtcNow, Points = [[0, 0, 0], [1, 0, 0], [0, 1, 0]], Triangles = [0, 1, 2] }, null);
        var (started, window, batches) = await StartWithLiveSessionAsync();
        await using var views = started;
        var tools = window.SidePanel!.GetLogicalDescendants().OfType<RendererCosmosAssetToolbarPanel>().Single();
        tools.FindControl<TabStrip>("InteractionTabStrip")!.SelectedItem = tools.FindControl<TabStripItem>("MultiAssetPlacementItem");
        // Selecting the custom assets tab makes its tiles load.
        window.SidePanel.GetLogicalDescendants().OfType<TabItem>().Single(t => t.Name == "CustomAssetsLibrarySection").IsSelected = true;
        CustomAssetTilePanel[] tiles = [];
        // Tiles fill their lazy loader's Value asynchronously. The wait ends only when both tiles
        // are selectable and loaded.
        await WaitFor(() => (tiles = window.SidePanel.GetVisualDescendants().OfType<CustomAssetTilePanel>().Where(t => t.IsSelectable && t.DataContext is AssetViewModelLazyLoader { Value: not null }).ToArray()).Length == 2);
        foreach (var thumbnail in tiles.Select(t => t.FindControl<Panel>("Thumbnail")!))
        {
            // Releasing the left button over each tile's thumbnail adds that tile's variant to the
            // scatter selection.
            thumbnail.RaiseEvent(new PointerReleasedEventArgs(thumbnail, new Pointer(0, PointerType.Mouse, true), window, default, 0,
                new PointerPointProperties(RawInputModifiers.None, PointerUpdateKind.LeftButtonReleased), KeyModifiers.None, MouseButton.Left));
        }
        var controls = window.ContextualPanel!.GetLogicalDescendants().OfType<MultiAssetPlacementControls>().Single();
        // Sorting the names makes the check independent of tile order.
        Assert.Equal(["Oak tree", "Pine tree"], controls.ViewModel.SelectedVariants.Select(v => v.Name).Order());

        // A rectangle dragged over the ground below the middle of the renderer's view.
        controls.ViewModel.AreaSelectionMethod = Eltador.RendererApi.MultiAssetPlacementAreaSelectionMethod.Rectangle;
        var surface = Surface(window);
        // Pointer events take positions in window coordinates, so fractions of the surface's size
        // are scaled and then translated to the window.
        Point At(double x, double y) => surface.TranslatePoint(new Point(surface.Bounds.Width * x, surface.Bounds.Height * y), window)!.Value;
        // The press at the left edge, 60 % down, and the release at the right edge, 95 % down,
        // span a rectangle over the lower ground. No move events are raised between them.
        surface.RaiseEvent(new PointerPressedEventArgs(surface, new Pointer(0, PointerType.Mouse, true), window, At(0, 0.6), 0,
            new PointerPointProperties(RawInputModifiers.None, PointerUpdateKind.LeftButtonPressed), KeyModifiers.None));
        surface.RaiseEvent(new PointerReleasedEventArgs(surface, new Pointer(0, PointerType.Mouse, true), window, At(1, 0.95), 0,
            new PointerPointProperties(RawInputModifiers.None, PointerUpdateKind.LeftButtonReleased), KeyModifiers.None, MouseButton.Left));
        // The distribution is computed once the area is set. ConfirmPlacementCommand turns it into
        // pending changes, which Save then sends.
        await WaitFor(() => controls.ViewModel.HasUnsavedDistributionData);
        MultiAssetPlacementControls.ConfirmPlacementCommand.Execute(null, controls);
        await WaitFor(() => views.Container.Resolve<EltadorScene>().Assets.HasPendingChanges);
        ApplicationCommands.Save.Execute(null, window.ContextualPanel!);

        await WaitFor(() => batches.Count == 1);
        // The area yields more than one creation. Each one is one of the two assets with its three
        // points, and m31, the y component of the translation column, is 0.
        Assert.True(batches[0].Length > 1);
        Assert.All(batches[0].Cast<CreateOperation>(), created =>
        {
            Assert.Contains(created.Asset.Name, new[] { "Oak tree", "Pine tree" });
            Assert.Equal((3, 0.0), (created.Asset.Points.Length, created.Transformation.m31));
        });
    }

    [AvaloniaFact]
    public async Task Showing_the_custom_asset_folder_tooltip_leaves_the_folder_setting_as_it_was()
    {
        var (started, window) = await StartInAssetLibraryModeAsync();
        await using var views = started;
        var settings = views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData;
        // Reads the directory setting before the tooltip is shown, so it can be compared
        // afterwards.
        var before = settings.GetValue<Setting.LocalAssetsDirectory, string>();
        window.SidePanel!.GetLogicalDescendants().OfType<TabItem>().Single(t => t.Name == "CustomAssetsLibrarySection").IsSelected = true;
        ClickableIcon? folder = null;
        // Waits for the folder icon: the single ClickableIcon in the command panel whose tip is a
        // TextBlock.
        await WaitFor(() => (folder = window.SidePanel.GetLogicalDescendants().OfType<CustomAssetCommandPanel>().FirstOrDefault()?
            .GetLogicalDescendants().OfType<ClickableIcon>().SingleOrDefault(i => ToolTip.GetTip(i) is TextBlock)) is not null);

        // Opening the tip fills its inlines. With no folder set they include the unset-directory
        // text, and the setting must still equal its earlier value.
        ToolTip.SetIsOpen(folder!, true);
        var tip = (TextBlock)ToolTip.GetTip(folder!)!;
        await WaitFor(() => tip.Inlines!.OfType<Avalonia.Controls.Documents.Run>().Any(r => r.Text == Localization.Assets.Library_LocalDirectoryUnset_Text));
        Assert.Equal(before, settings.GetValue<Setting.LocalAssetsDirectory, string>());
    }

    /// <summary>The views over a live session that records each batch of asset operations it runs, with the host's asset transforms (SketchUp's) and the custom assets of the test's folder (one), the renderer window open in the asset library mode (L).</summary>
    private async Task<(TestViews, RendererWindow, List<ICadAssetOperation[]>)> StartWithLiveSessionAsync()
    {
        // One triangle of three points gives the record real geometry, which later travels in
        // CreateOperation.
        CustomAssetFolder.WriteAsset(_folder, new CustomAssetRecord { Id = Guid.NewGuid(), Name = "Oak tree", Created = DateTimeOffset.UtcNow, Points = [[0, 0, 0], [1, 0, 0], [0, 1, 0]], Triangles = [0, 1, 2] }, null);
        List<ICadAssetOperation[]> batches = [];
        // The handler takes the operations from the call's second argument, records them and
        // answers Success for each one. The views therefore treat every operation as applied.
        var session = FakeCad.Create<ICadRenderingSession>(new()
        {
            ["ExecuteAssetOperationsAsync"] = (Func<object?[]?, object?>)(args =>
            {
                var operations = (ICadAssetOperation[])args![1]!;
                batches.Add(operations);
                return Task.FromResult(operations.Select(_ => AssetOperationResult.Success).ToArray());
            }),
        });
        var sync = FakeCad.Create<ICadRenderingSync>(new() { ["ExportAndStartLiveSyncAsync"] = Task.FromResult(session) });
        // The consumer is connected and told to start before the views exist. It is registered as
        // an instance, so the views use this consumer and its recording session.
        var consumer = new RemoteCadConsumer([FakeCad.Create<ILiveViewport>()], new EmptyLogger());
        consumer.Connect(FakeCad.Create<Eltador.Cad.ICad>(new() { ["RenderingSync"] = sync }));
        FakeCad.Raise(sync, nameof(ICadRenderingSync.StartRendererRequested));
        var views = await StartAsync(builder =>
        {
            builder.RegisterInstance(consumer);
            // The CAD allows mirroring, non-uniform scaling and arbitrary matrices, and offers no
            // placement strategies.
            builder.RegisterInstance(FakeCad.Create<ICadAssets>(new()
            {
                ["AssetTransformationCapabilities"] = new TransformationCapabilities { Mirroring = true, NonUniformScaling = true, ArbitraryMatrix = true },
                ["PlacementStrategies"] = Array.Empty<IAssetPlacementStrategy>(),
            }));
        }, FakeCad.Create<Eltador.Cad.Documents.ICadDocument>(new() { ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true }));
        // Pointing LocalAssetsDirectory at the test folder lets the custom library list the
        // written record.
        views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData.SetValue<Setting.LocalAssetsDirectory, string>(_folder);
        // Raising the start request on the views' own CAD is what opens the renderer window.
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        Press(window, PhysicalKey.L);
        await WaitFor(() => window.SidePanel is RendererCosmosAssetLibraryPanel);
        return (views, window, batches);
    }

    /// <summary>Places the custom asset with its tile's Place and a click on the ground below the middle of the view; returns that ground point.</summary>
    private static async Task<dvec3?> PlaceCustomAssetAsync(TestViews views, RendererWindow window)
    {
        var library = window.SidePanel!.GetLogicalDescendants().OfType<RendererCustomAssetLibraryPanel>().Single();
        var libraryModel = (CustomAssetLibraryViewModel)library.DataContext!;
        window.SidePanel.GetLogicalDescendants().OfType<TabItem>().Single(t => t.Name == "CustomAssetsLibrarySection").IsSelected = true;
        // Waits until the single written record is listed before placing it.
        await WaitFor(() => libraryModel.AssetSource.Count == 1);
        // The Place command starts a placement; the wait below ends once the placeholder transform
        // is active.
        library.PlaceAssetCommand.Execute(libraryModel.AssetSource[0].Value);
        var assets = views.Container.Resolve<EltadorScene>().Assets;
        await WaitFor(() => assets.IsPlaceholderTransformActive);
        // The click is at the horizontal middle, 75 % down. GroundPointAt turns that surface point
        // into a ground point, which may be null.
        return Surface(window).GroundPointAt(ClickOnSurface(window, 0.5, 0.75));
    }

    /// <summary>A world as the CAD's live session hands it to the renderer: one placed asset of a variant (flat id 2, after the root's 1).</summary>
    private static FlatWorldHandle World(Guid variant, dmat4 transformation) => new(new ExportedWorld
    {
        Geometry = new ExportedModelInstance
        {
            Id = ExportId.SpecialRootInstance,
            IsVisible = true,
            IsLayerVisible = true,
            Definition = new ExportedModelDefinition
            {
                SubInstances = [new ExportedModelInstance
                {
                    Id = new ExportId(7),
                    IsVisible = true,
                    IsLayerVisible = true,
                    Transformation = transformation,
                    Definition = new ExportedModelDefinition { Content = new ExportedAsset { Id = variant, Source = AssetSourceType.Custom } },
                }],
            },
        },
    }, new FlatWorldContext());

    /// <summary>
    /// Rounds each component to six decimals. Adding 0.0 turns -0.0 into +0.0, so (6e-17, -0.0, -1)
    /// becomes (0, 0, -1).
    /// </summary>
    private static dvec3 Rounded(dvec3 v) => new(Math.Round(v.x, 6) + 0.0, Math.Round(v.y, 6) + 0.0, Math.Round(v.z, 6) + 0.0);

    /// <summary>The views with the host's asset services, the renderer window open in the asset library mode (L).</summary>
    private static async Task<(TestViews, RendererWindow)> StartInAssetLibraryModeAsync()
    {
        // This CAD allows only uniform scaling and offers no placement strategies.
        var views = await StartAsync(builder => builder.RegisterInstance(FakeCad.Create<ICadAssets>(new()
        {
            ["AssetTransformationCapabilities"] = new TransformationCapabilities { UniformScaling = true },
            ["PlacementStrategies"] = Array.Empty<IAssetPlacementStrategy>(),
        })));
        // The start request on the views' fake CAD opens the renderer window; L then switches it
        // into the asset library mode.
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        Press(window, PhysicalKey.L);
        await WaitFor(() => window.SidePanel is RendererCosmosAssetLibraryPanel);
        return (views, window);
    }

    /// <summary>
    /// The surface is the renderer panel's content. Both casts throw if the panel holds anything
    /// else.
    /// </summary>
    private static RendererSurface Surface(RendererWindow window) => (RendererSurface)((ContentControl)window.RendererPanel).Content!;

    /// <summary>A left click at a point of the renderer's surface given as parts of its width and height; returns that point.</summary>
    private static Point ClickOnSurface(RendererWindow window, double x, double y, KeyModifiers modifiers = KeyModifiers.None)
    {
        var surface = Surface(window);
        var point = new Point(surface.Bounds.Width * x, surface.Bounds.Height * y);
        // Only a press is raised, with no release. The event gets the point in window coordinates,
        // but the point is returned in surface coordinates so GroundPointAt can use it.
        surface.RaiseEvent(new PointerPressedEventArgs(surface, new Pointer(0, PointerType.Mouse, true), window, surface.TranslatePoint(point, window)!.Value, 0,
            new PointerPointProperties(RawInputModifiers.None, PointerUpdateKind.LeftButtonPressed), modifiers));
        return point;
    }

    private static void Press(RendererWindow window, PhysicalKey key)
    {
        var surface = Surface(window);
        // Key down then key up on the surface, with only the physical key set.
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = key });
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyUpEvent, PhysicalKey = key });
    }
}
