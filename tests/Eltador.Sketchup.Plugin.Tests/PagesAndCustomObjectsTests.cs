/*
 * Drives a running SketchUp host from tests: Ruby snippets sent through PluginHost.Eval build
 * models, move the mouse and click, while the plugin's CAD views and custom objects are queried
 * and their events awaited. Pages are checked as views, with their camera, sun, section planes,
 * hidden layers and names. Lights, sounds and assets are checked through their placement and edit
 * tools and through the data stored in their component definitions. Most tests begin with
 * Sketchup.file_new so each one sees a fresh model. Events are awaited with PluginHost.Next, which
 * is given a subscription and the action that should raise the event; Selected wraps it for
 * selection changes.
 */
using Autofac;
using Eltador.Cad.Assets;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.Views;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Tests;

/// <summary>
/// Every test here drives the one shared host and its active model, so xUnit runs the members of
/// the "Host" collection one after another rather than in parallel.
/// </summary>
[Collection("Host")]
public class PagesAndCustomObjectsTests
{
    /// <summary>
    /// Read on each use rather than cached, so it follows whatever plugin instance the host holds.
    /// </summary>
    private static ICadViews Views => PluginHost.Plugin.Cad.Views;

    [Fact]
    public async Task Pages_are_views_created_renamed_and_removed_with_their_camera_and_sun()
    {
        // Sets a camera and a sun time on the active model before adding the page, so the page
        // 'Front' captures both.
        PluginHost.Eval("Sketchup.file_new; m = Sketchup.active_model; m.active_view.camera = Sketchup::Camera.new([100, -500, 200], [0, 0, 0], [0, 0, 1]); m.shadow_info['ShadowTime_time_t'] = Time.utc(2026, 6, 21, 14, 0).to_i; m.pages.add('Front')");
        var document = PluginHost.Plugin.Cad.Documents.ActiveDocument!;
        var front = Assert.Single(await Views.GetAllViewsAsync(document));
        Assert.Equal("Front", front.Name);
        var camera = Assert.IsType<PerspectiveCamera>(await front.GetCameraAsync());
        // The camera's inch coordinates (100, -500, 200) come back in metres with the up axis
        // moved to Y and the depth axis negated: 100 in = 2.54 m, 200 in = 5.08 m, and -500 in
        // becomes +12.7 m.
        Assert.Equal(new GlmSharp.dvec3(2.54, 5.08, 12.7), camera.Position, new Near());
        var sun = Assert.IsType<PlaceAndTimeSunPosition>(await front.GetSunPositionAsync());
        // The shadow time was set as 14:00 UTC, and it reads back with a local hour of 14.
        Assert.Equal(14, sun.LocalTime.Hour);

        // The handler is attached before CreateViewAsync runs, and the call is waited on
        // synchronously inside the trigger. The copied camera gets a 4:3 aspect ratio while
        // keeping the page's position.
        var added = await PluginHost.Next<ViewAddedEventArgs>(raised => Views.ViewAdded += (_, e) => raised(e),
            () => Views.CreateViewAsync(new ViewportSnapshot { Document = document, Camera = camera with { AspectRatio = 4 / 3.0 }, SunPosition = sun }, "Copy").Wait());
        Assert.Equal("Copy", added.View.Name);
        Assert.Equal(camera.Position, (await added.View.GetCameraAsync()).Position, new Near());
        Assert.Equal(2, (await Views.GetAllViewsAsync(document)).Length);

        var changed = await PluginHost.Next<ViewChangedEventArgs>(raised => Views.ViewChanged += (_, e) => raised(e),
            () => PluginHost.Eval("Sketchup.active_model.pages['Copy'].name = 'Back'"));
        // A rename made on the SketchUp side reaches the view as a ViewChanged event that carries
        // both the old name and the new one.
        Assert.Equal(("Copy", "Back"), (changed.OldName, changed.View.Name));

        var removed = await PluginHost.Next<ViewRemovedEventArgs>(raised => Views.ViewRemoved += (_, e) => raised(e),
            () => PluginHost.Eval("p = Sketchup.active_model.pages; p.erase(p['Back'])"));
        // Removal reports the same view object that the rename carried, so a view keeps its
        // identity across a rename.
        Assert.Same(changed.View, removed.View);
        Assert.Equal([front], await Views.GetAllViewsAsync(document));
        // A name 30001 characters long is rejected by validation.
        Assert.False((await Views.ValidateViewNameAsync(new string('x', 30001))).IsNameValid);
    }

    [Fact]
    public async Task A_view_reads_its_pages_section_plane_sets_its_name_and_sun_and_exports_with_its_pages_hidden_layers()
    {
        // The 'Cut' page is captured while the Trees layer is hidden and a section plane at 39.37
        // in (one metre) is active. Trees is then shown and the plane cleared before 'Open' is
        // added, so the two pages differ in exactly these two settings.
        PluginHost.Eval("""
            Sketchup.file_new
            m = Sketchup.active_model
            trees = m.layers.add('Trees')
            g = m.entities.add_group
            g.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0])
            g.layer = trees
            m.entities.add_group.entities.add_face([0, 0, 0], [-100, 0, 0], [-100, -100, 0])
            m.entities.active_section_plane = m.entities.add_section_plane([0, 0, 1, -39.37])
            trees.visible = false
            m.pages.add('Cut')
            trees.visible = true
            m.entities.active_section_plane = nil
            m.pages.add('Open')
            """);
        var views = await Views.GetAllViewsAsync(PluginHost.Plugin.Cad.Documents.ActiveDocument!);
        var (cut, open) = (views.Single(v => v.Name == "Cut"), views.Single(v => v.Name == "Open"));

        var plane = Assert.Single((await cut.GetViewSectionPlanesAsync()).SectionPlanes!);
        // The horizontal cut comes back in the exported frame as normal (0, -1, 0) with offset -1.
        // Rounding to three places absorbs the inch-to-metre conversion.
        Assert.Equal((0, -1, 0, -1), (Math.Round(plane.x, 3), Math.Round(plane.y, 3), Math.Round(plane.z, 3), Math.Round(plane.w, 3)));
        Assert.Empty((await open.GetViewSectionPlanesAsync()).SectionPlanes!);
        // Reading the section planes of both pages must leave the model as it was: 'Open' still
        // selected and no active section plane.
        Assert.Equal("Open nil", PluginHost.EvalString("m = Sketchup.active_model; \"#{m.pages.selected_page.name} #{m.entities.active_section_plane.inspect}\""));

        // A single SetAsync call reports one result per property it was given, in order: name
        // first, then sun position.
        var changed = await PluginHost.Next<ViewChangedEventArgs>(raised => Views.ViewChanged += (_, e) => raised(e), () => Assert.Equal(
            [(ViewProperty.Name, ViewPropertySetResult.Success), (ViewProperty.SunPosition, ViewPropertySetResult.Success)],
            open.SetAsync(new ViewProperties { Name = "Garden", SunPosition = new PlaceAndTimeSunPosition { LocalTime = new DateTimeOffset(2026, 3, 1, 9, 30, 0, TimeSpan.Zero) } }).Result));
        Assert.Equal(("Open", "Garden"), (changed.OldName, open.Name));
        Assert.Equal(9, ((PlaceAndTimeSunPosition)await open.GetSunPositionAsync()).LocalTime.Hour);
        // 'Garden' is already taken by the renamed 'Open' view, so renaming 'Cut' to it fails with
        // Error rather than success.
        Assert.Equal(ViewPropertySetResult.Error, (await cut.SetAsync(new ViewProperties { Name = "Garden" }))[0].Result);

        // Clicking the start command begins a rendering session. The finally block stops its live
        // sync, so later tests in the shared host don't inherit a running session.
        PluginHost.Click(Eltador.Localization.Commands.Start_Title);
        try
        {
            var world = (await cut.ExportWorldAsync(new NoProgress())).World;
            var groups = world.Geometry.Definition.SubInstances;
            // Only sub-instances that carry a layer name are compared. Ordering by visibility puts
            // the hidden Trees group first, because exporting 'Cut' applies that page's hidden
            // layers.
            Assert.Equal([("Trees", false), ("Layer0", true)], groups.Where(g => g.LayerName is not null).Select(g => (g.LayerName, g.IsLayerVisible)).OrderBy(g => g.IsLayerVisible));
        }
        finally
        {
            var state = PluginHost.Get<Eltador.Sketchup.Plugin.RenderingSync.CurrentRenderingStateProvider>().CurrentState;
            PluginHost.Run(() => state.Session!.StopLiveSyncAsync().GetAwaiter().GetResult());
        }
    }

    /// <summary>
    /// The view-model here needs Avalonia's headless dispatcher, which is why this test uses
    /// AvaloniaFact instead of Fact.
    /// </summary>
    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_view_edited_in_the_view_management_reads_and_writes_its_pages_direction_as_yaw_and_pitch()
    {
        PluginHost.Eval("Sketchup.file_new; m = Sketchup.active_model; m.active_view.camera = Sketchup::Camera.new([0, -500, 100], [0, 0, 100], [0, 0, 1]); m.pages.add('North')");
        var builder = new ContainerBuilder();
        // Builds a separate GUI container around the plugin's CAD, logger and custom objects. It
        // is disposed when the test ends.
        builder.RegisterModule(new Eltador.Gui.GuiModule(PluginHost.Plugin.Cad, PluginHost.Get<Eltador.Core.Logging.ILogger>(), CustomObjects));
        using var ui = builder.Build();
        var panel = ui.Resolve<Eltador.ViewModels.ViewManagement.ViewManagementPanelViewModel>();
        await panel.LoadTask;

        await panel.StartEditingAsync(panel.Projects.SelectMany(p => p.AllViews).Single(v => v.Name == "North"));
        var edit = panel.EditingView!;
        // The camera looks from y = -500 to y = 0 at a constant height of 100, which is level and
        // due along +Y, so both pitch and yaw read as zero.
        Assert.Equal((0, 0), (edit.Pitch, edit.Yaw));
        (edit.Pitch, edit.Yaw) = (30, 90);
        // The collection SaveViewAsync returns must not contain the Camera property.
        Assert.DoesNotContain(Eltador.ViewModels.ViewManagement.ViewProperty.Camera, await panel.SaveViewAsync(edit));

        // Turned a quarter to the left (west) and raised by 30°, the page's up leaning back east.
        Assert.Equal("[-0.866, 0.0, 0.5] [0.5, 0.0, 0.866]", PluginHost.EvalString(
            "c = Sketchup.active_model.pages['North'].camera; [c.direction, c.up].map { |v| v.to_a.map { |x| x.round(3) + 0.0 }.inspect }.join(' ')"));
    }

    /// <summary>
    /// Export progress sink that discards every report, for exports whose progress the test
    /// ignores.
    /// </summary>
    private sealed class NoProgress : Eltador.Cad.IExportProgress
    {
        public void ReportProgress(Eltador.Cad.ProgressInfo progress) { }
        public void Dispose() { }
    }

    /// <summary>
    /// Resolved from the host on each use, like Views.
    /// </summary>
    private static ISketchupCustomObjects CustomObjects => PluginHost.Get<ISketchupCustomObjects>();

    [Fact]
    public async Task A_spot_light_placed_by_clicks_stores_its_data_and_draws_its_proxy_and_its_radius_handle_edits_it()
    {
        // Ruby collects its garbage first: the tools' input points must survive it.
        PluginHost.Eval("GC.start; Sketchup.file_new");
        // BeamAngle is in radians: π/4 is the starting angle that the later handle drag must
        // increase.
        var light = new SpotLight { LuminousIntensity = 500, BeamAngle = Math.PI / 4 };
        await CustomObjects.PlaceNewObjectAsync(light);
        // The centre where the view's centre meets the ground, then the target to its right: each point is picked and confirmed.
        var placed = await Selected(() => PluginHost.Eval(
            "h = SketchupHost; h.mouse_move(400, 300); h.left_click(400, 300); h.left_click(400, 300); h.mouse_move(500, 300); h.left_click(500, 300); h.left_click(500, 300)"),
            e => e.CustomObjectData is SpotLight);

        Assert.Equal(light, placed.CustomObjectData);
        // Checks the stored definition's name, that there is one instance, that it has faces, and
        // which kinds of primitive the view drew, deduplicated and sorted.
        Assert.Equal("Eltador.SpotLight 1 faces, drawn: 3, 6, lines, points",
            PluginHost.EvalString("m = Sketchup.active_model; i = m.entities.grep(Sketchup::ComponentInstance).first; " +
                "\"#{i.definition.name} #{m.entities.grep(Sketchup::ComponentInstance).size} #{i.definition.entities.grep(Sketchup::Face).empty? ? 'no' : ''}faces, drawn: #{m.active_view.drawn.map { |d| d[0].to_s }.uniq.sort.join(', ')}\""));

        // The radius handle is drawn last: dragging it outwards widens the beam.
        var edited = await Selected(() => PluginHost.Eval(
            "v = Sketchup.active_model.active_view; s = v.screen_coords(v.drawn.select { |d| d[0] == :points }.last[1][0]); " +
            "SketchupHost.left_click(s.x.round, s.y.round); SketchupHost.mouse_move(s.x.round, s.y.round - 40); SketchupHost.left_click(s.x.round, s.y.round - 40)"),
            e => e.CustomObjectData is SpotLight { BeamAngle: > Math.PI / 4 });
        // Reads the light back from the definition's stored data, so the check covers what was
        // persisted rather than only what the event carried.
        var stored = PluginHost.Run(() => PluginHost.Get<CustomObjectSerializer>().Read(
            PluginHost.Get<ISketchup>().ActiveModel.Definitions().Single(d => d.Name == "Eltador.SpotLight")));
        Assert.Equal(edited.CustomObjectData, stored);
        Assert.Equal(light.LuminousIntensity, ((SpotLight)stored!).LuminousIntensity);
    }

    /// <summary>
    /// Pairs each light type with the definition name it is stored under: IesLight shares the
    /// SpotLight definition, and SphericalLight uses PointLight.
    /// </summary>
    public static TheoryData<Light, string> Lights => new()
    {
        { new IesLight { LuminousIntensity = 300, IesFileContent = "IESNA:LM-63-2002\n"u8.ToArray(), FilenameHint = "wall.ies" }, "Eltador.SpotLight" },
        { new LinearLight { LuminousIntensity = 200, Length = 1.2 }, "Eltador.LinearLight" },
        { new RectangularLight { LuminousPower = 900, Length = 0.6, Width = 0.3 }, "Eltador.RectangularLight" },
        { new DiskLight { LuminousPower = 700, LightSourceRadius = 0.2 }, "Eltador.DiskLight" },
        { new SphericalLight { LuminousIntensity = 100, LightSourceRadius = 0.05 }, "Eltador.PointLight" },
    };

    [Theory]
    [MemberData(nameof(Lights))]
    public async Task Each_light_is_placed_with_its_tool_and_its_last_handle_changes_it(Light light, string definitionName)
    {
        // The loop in the placement script stops as soon as the active tool changes. Lights that
        // need fewer points therefore never receive the clicks left over.
        PluginHost.Eval("Sketchup.file_new");
        await CustomObjects.PlaceNewObjectAsync(light);
        // The user picks and confirms each point the light's tool asks for, until it hands over to the edit tool.
        var placed = await Selected(() => PluginHost.Eval("""
            t = Sketchup.active_model.tools.active_tool
            [[400, 300], [400, 300], [500, 300], [500, 300], [500, 200], [500, 200]].each do |x, y|
              break unless Sketchup.active_model.tools.active_tool.equal?(t)
              SketchupHost.mouse_move(x, y)
              SketchupHost.left_click(x, y)
            end
            """), e => e.CustomObjectData?.GetType() == light.GetType());
        // Compared as JSON so that array members such as IesFileContent are compared by their
        // bytes.
        Assert.Equal(Json(light), Json(placed.CustomObjectData));
        const string state = "i = Sketchup.active_model.entities.grep(Sketchup::ComponentInstance).first; \"#{i.definition.name} #{i.transformation.to_a.map { |v| v.round(3) }}\"";
        var before = PluginHost.EvalString(state);
        Assert.StartsWith(definitionName + " ", before);

        // Grabs the last drawn point handle, drags it 30 pixels right and 30 up, then clicks twice
        // to pick and confirm.
        PluginHost.Eval("v = Sketchup.active_model.active_view; s = v.screen_coords(v.drawn.select { |d| d[0] == :points }.last[1][0]); x, y = s.x.round, s.y.round; " +
            "SketchupHost.left_click(x, y); SketchupHost.mouse_move(x + 30, y - 30); 2.times { SketchupHost.left_click(x + 30, y - 30) }");

        var stored = PluginHost.Run(() => PluginHost.Get<CustomObjectSerializer>().Read(
            PluginHost.Get<ISketchup>().ActiveModel.Definitions().Single(d => d.Name == definitionName)));
        // The last handle may change either the light's data or the instance's transformation, so
        // the test passes if either one differs from before.
        Assert.True(Json(light) != Json(stored) || PluginHost.EvalString(state) != before);
    }

    [Fact]
    public void A_rectangular_light_goes_to_the_renderer_with_its_width_and_length()
    {
        // Converts the light straight to renderer content with "1" as its id; no host model is
        // involved.
        var exported = (ExportedRectangularLight)PluginHost.Get<CustomObjectSerializer>().ToContent(new RectangularLight { LuminousPower = 900, Length = 0.6, Width = 0.3 }, "1");
        // Rounding to nine places absorbs floating-point error from unit conversion, while still
        // telling width (0.3) apart from length (0.6).
        Assert.Equal((0.3, 0.6), (Math.Round(exported.Width, 9), Math.Round(exported.Length, 9)));
    }

    /// <summary>
    /// Serializing through object uses the runtime type, so the properties of the derived light are
    /// written, not only those of CustomObject.
    /// </summary>
    private static string Json(CustomObject? data) => System.Text.Json.JsonSerializer.Serialize<object?>(data);

    [Fact]
    public async Task The_selected_light_is_tracked_its_edit_tool_entered_again_and_its_data_written()
    {
        PluginHost.Eval("Sketchup.file_new");
        var light = new SphericalLight { LuminousIntensity = 100, LightSourceRadius = 0.05 };
        await CustomObjects.PlaceNewObjectAsync(light);
        // Placement ends with the edit tool active on the new light.
        await Selected(() => PluginHost.Eval("SketchupHost.mouse_move(400, 300); 2.times { SketchupHost.left_click(400, 300) }"), e => e.CustomObjectData is SphericalLight);

        var cleared = await Selected(() => PluginHost.Eval("Sketchup.active_model.selection.clear"), e => e.CustomObjectData is null);
        // With nothing selected, the edit tool can't be entered and writing data throws
        // InvalidOperationException.
        Assert.False(cleared.CanActivateEditTool);
        await Assert.ThrowsAsync<InvalidOperationException>(() => CustomObjects.WriteSelectedObjectAsync(light));
        const string select = "m = Sketchup.active_model; m.selection.add(m.entities.grep(Sketchup::ComponentInstance).first)";
        // Selecting the light again while its edit tool is still active still reports
        // CanActivateEditTool as false.
        Assert.False((await Selected(() => PluginHost.Eval(select), e => e.CustomObjectData is SphericalLight)).CanActivateEditTool);

        // The user picks another tool: the edit tool ends and may be entered again.
        Assert.True((await Selected(() => PluginHost.Eval("Sketchup.active_model.select_tool(nil)"), e => e.CustomObjectData is SphericalLight)).CanActivateEditTool);
        // EnterEditToolAsync is waited on inside the trigger, so the selection event raised by
        // entering the tool is caught.
        var entered = await Selected(() => CustomObjects.EnterEditToolAsync().Wait(), e => e.CustomObjectData is SphericalLight);
        Assert.False(entered.CanActivateEditTool);
        Assert.NotEqual("", PluginHost.EvalString("Sketchup.active_model.tools.active_tool.to_s"));
        // Entering a second time while the edit tool is already active throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => CustomObjects.EnterEditToolAsync());

        var brighter = light with { LuminousIntensity = 250 };
        // The write raises a selection change carrying the new data, and the stored definition
        // matches it afterwards.
        await Selected(() => CustomObjects.WriteSelectedObjectAsync(brighter).Wait(), e => e.CustomObjectData == brighter);
        Func<CustomObject?> stored = () => PluginHost.Run(() => PluginHost.Get<CustomObjectSerializer>().Read(
            PluginHost.Get<ISketchup>().ActiveModel.Definitions().Single(d => d.Name == "Eltador.PointLight")));
        Assert.Equal(brighter, stored());
        // Writing a Sound onto a selected light is rejected with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => CustomObjects.WriteSelectedObjectAsync(new Sound()));

        // A preview goes to the running renderer only.
        PluginHost.Click(Eltador.Localization.Commands.Start_Title);
        var renderer = Eltador.Sketchup.Host.PluginLoader.Renderer;
        var worlds = renderer.Worlds.Count;
        try
        {
            // The preview adds exactly one world to the renderer and leaves the stored data at the
            // brighter value written before.
            await CustomObjects.SetPreviewOfSelectedObjectAsync(light with { LuminousIntensity = 400 });
            Assert.Equal(worlds + 1, renderer.Worlds.Count);
            Assert.Equal(brighter, stored());
        }
        finally
        {
            var state = PluginHost.Get<Eltador.Sketchup.Plugin.RenderingSync.CurrentRenderingStateProvider>().CurrentState;
            PluginHost.Run(() => state.Session!.StopLiveSyncAsync().GetAwaiter().GetResult());
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task The_right_arrow_key_locks_the_picked_target_to_the_red_axis_through_the_first_point(bool locked)
    {
        PluginHost.Eval("Sketchup.file_new");
        await CustomObjects.PlaceNewObjectAsync(new SpotLight { LuminousIntensity = 500, BeamAngle = Math.PI / 4 });
        // Three clicks make the centre, the target and a third point. When locked, key 39 (right
        // arrow) is pressed just before the last click.
        await Selected(() => PluginHost.Eval(
            "h = SketchupHost; h.mouse_move(400, 300); 2.times { h.left_click(400, 300) }; h.mouse_move(500, 300); h.left_click(500, 300); " +
            $"h.mouse_move(560, 250); {(locked ? "h.key_down(39); " : "")}h.left_click(560, 250)"), e => e.CustomObjectData is SpotLight);

        // The light aims along its Z axis: from the centre (origin) towards the target.
        var aimY = double.Parse(PluginHost.EvalString("Sketchup.active_model.entities.grep(Sketchup::ComponentInstance).first.transformation.to_a[9].to_s"),
            System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal(locked, Math.Abs(aimY) < 1e-9);
    }

    [Fact]
    public async Task Escape_cancels_a_placement_and_an_edit_in_progress()
    {
        PluginHost.Eval("Sketchup.file_new");
        var light = new SpotLight { LuminousIntensity = 500, BeamAngle = Math.PI / 4 };
        await CustomObjects.PlaceNewObjectAsync(light);
        // Escape after a single click leaves no instance, and the active tool no longer answers
        // onCancel, so "0 false" is expected.
        Assert.Equal("0 false", PluginHost.EvalString("h = SketchupHost; h.mouse_move(400, 300); h.left_click(400, 300); h.escape; " +
            "m = Sketchup.active_model; \"#{m.entities.grep(Sketchup::ComponentInstance).size} #{m.tools.active_tool.respond_to?(:onCancel)}\""));

        await CustomObjects.PlaceNewObjectAsync(light);
        await Selected(() => PluginHost.Eval("h = SketchupHost; h.mouse_move(400, 300); 2.times { h.left_click(400, 300) }; h.mouse_move(500, 300); 2.times { h.left_click(500, 300) }"),
            e => e.CustomObjectData is SpotLight);
        // Escape in the middle of a radius drag raises a selection change whose data equals the
        // light as placed, so the edit is undone rather than kept.
        var restored = await Selected(() => PluginHost.Eval("v = Sketchup.active_model.active_view; s = v.screen_coords(v.drawn.select { |d| d[0] == :points }.last[1][0]); " +
            "SketchupHost.left_click(s.x.round, s.y.round); SketchupHost.mouse_move(s.x.round, s.y.round - 40); SketchupHost.escape"), e => e.CustomObjectData == light);
        Assert.False(restored.CanActivateEditTool);
    }

    [Fact]
    public async Task A_sound_placed_with_the_tool_is_stored_and_read_back()
    {
        PluginHost.Eval("Sketchup.file_new");
        var sound = new Sound { Volume = 0.5, SoundFilepath = "/tmp/birds.wav", DistanceAtFullVolume = 1, DistanceAtZeroVolume = 10 };
        await CustomObjects.PlaceNewObjectAsync(sound);

        var placed = await Selected(() => PluginHost.Eval("h = SketchupHost; h.mouse_move(450, 320); h.left_click(450, 320); h.left_click(450, 320)"), e => e.CustomObjectData is Sound);

        Assert.Equal(sound, placed.CustomObjectData);
        // After placement the edit tool is active, so it can't be entered again.
        Assert.True(placed.CanActivateEditTool is false);
        var (definition, stored) = PluginHost.Run(() =>
        {
            // Reads the single instance and its definition inside PluginHost.Run, then returns
            // both the name and the deserialized data from that one call.
            var instance = PluginHost.Get<ISketchup>().ActiveModel.Entities.ToArray().OfType<IComponentInstance>().Single();
            return (instance.Definition.Name, PluginHost.Get<CustomObjectSerializer>().Read(instance.Definition));
        });
        Assert.Equal(sound, stored);
        Assert.Contains("Sound", definition);
    }

    [Fact]
    public async Task An_asset_placed_with_the_hosts_placement_tool_is_tagged_and_reported()
    {
        PluginHost.Eval("Sketchup.file_new");
        var assets = PluginHost.Plugin.Cad.Assets;
        var asset = new PlaceableAsset
        {
            Id = Guid.NewGuid(), Name = "Chair", AssetSource = AssetSourceType.Local,
            Points = [new(0, 0, 0), new(1, 0, 0), new(0, 1, 0)], TriangleIndices = [0, 1, 2],
        };
        // PlaceAssetAsync returns at once with a task that completes only after the placement
        // ends. The loop polls every 10 ms until SketchUp's own PlaceComponentTool is active, and
        // only then clicks.
        var placement = assets.PlacementStrategies[0].PlaceAssetAsync(asset, "<options/>");
        while (PluginHost.EvalString("Sketchup.active_model.tools.active_tool.class.name.to_s") != "Sketchup::PlaceComponentTool")
        {
            await Task.Delay(10);
        }

        var placed = await PluginHost.Next<AssetPlacedEventArgs>(raised => assets.AssetPlaced += (_, e) => raised(e),
            () => PluginHost.Eval("SketchupHost.left_click(400, 300)"));

        Assert.Equal((asset.Id, AssetSourceType.Local), (placed.AssetId, placed.AssetSource));
        PluginHost.Eval("Sketchup.active_model.select_tool(nil)"); // the user ends the repeated placement
        // The placement task finishes only after the user picks another tool. The five-second
        // limit keeps a hang from blocking the whole collection.
        Assert.True((await placement.WaitAsync(TimeSpan.FromSeconds(5))).Succeeded);
        // Expects one instance, an Eltador.Asset dictionary on its definition and
        // Eltador.ParametricOptions on the instance itself.
        Assert.Equal("1 [\"Eltador.Asset\"] [\"Eltador.ParametricOptions\"]", PluginHost.EvalString(
            "i = Sketchup.active_model.entities.grep(Sketchup::ComponentInstance); \"#{i.size} #{i[0].definition.attribute_dictionaries.map(&:name)} #{i[0].attribute_dictionaries&.map(&:name)}\""));
    }

    /// <summary>
    /// Awaits the first SelectedObjectChanged event that passes wanted, or, if no predicate is
    /// given, the first one with non-null data. Events that don't match are ignored.
    /// </summary>
    private static Task<SelectedObjectChangedEventArgs> Selected(Action trigger, Func<SelectedObjectChangedEventArgs, bool>? wanted = null)
    {
        EventHandler<SelectedObjectChangedEventArgs>? handler = null;
        // The handler is assigned in the same expression that subscribes it, so the lambda can
        // remove itself. It unsubscribes before raising, so a later event can't complete the task
        // a second time.
        return PluginHost.Next<SelectedObjectChangedEventArgs>(raised => CustomObjects.SelectedObjectChanged += handler = (_, e) =>
        {
            if (wanted?.Invoke(e) ?? e.CustomObjectData is not null)
            {
                CustomObjects.SelectedObjectChanged -= handler;
                raised(e);
            }
        }, trigger);
    }

    /// <summary>
    /// Compares vectors by distance, with a tolerance of 1e-6.
    /// </summary>
    private sealed class Near : IEqualityComparer<GlmSharp.dvec3>
    {
        public bool Equals(GlmSharp.dvec3 a, GlmSharp.dvec3 b) => (a - b).Length < 1e-6;
        /// <summary>
        /// Every vector hashes to 0, so any lookup falls through to the distance check in Equals
        /// instead of an exact hash match.
        /// </summary>
        public int GetHashCode(GlmSharp.dvec3 v) => 0;
    }
}
