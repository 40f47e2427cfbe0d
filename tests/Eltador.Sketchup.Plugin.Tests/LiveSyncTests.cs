/*
 * Tests of live sync between the host model and the renderer. Render builds each model in Ruby,
 * turns live updates on, clicks Start, runs the checks against the recording viewport, and then
 * stops the session and restores the live-updates flag. Most checks flatten the last world the
 * renderer received into instances with transformations from the root, and compare positions in
 * metres with y up. Host changes are made inside start_operation and commit_operation, and each
 * commit is expected to add exactly one world. WorldTreeTests checks ModifiableWorldTree.Replace
 * on a world built by hand.
 */
using Eltador.Cad.Assets;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.Materials;
using Eltador.Cad.RenderingSync;
using Eltador.Localization;
using Eltador.Renderer.StandIn;
using Eltador.Sketchup.Host;
using Eltador.Sketchup.Plugin.RenderingSync;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Tests;

/// <summary>Live sync through the host stand-in: the Start command exports the open model to the renderer stand-in, host changes follow.</summary>
[Collection("Host")]
public class LiveSyncTests
{
    /// <summary>A new model built by the Ruby code, rendered with live updates on; the session is stopped when the test ends.</summary>
    private static async Task Render(string model, Func<RecordingViewport, Task> test)
    {
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        // file_new drops the previous test's model, since every test shares the one host.
        PluginHost.Eval("Sketchup.file_new\n" + model);
        var before = provider.CurrentState;
        // The state is a record replaced whole with 'with'; live updates are switched on only when
        // off, and the earlier flag is kept in 'before' for the finally block.
        if (!before.AreLiveUpdatesRequested)
        {
            PluginHost.Run(() => provider.CurrentState = before with { AreLiveUpdatesRequested = true });
        }
        // Clicking Start exports the model, so by the time the test runs a first world has been
        // received.
        PluginHost.Click(Commands.Start_Title);
        try
        {
            await test(PluginLoader.Renderer);
        }
        finally
        {
            // Session may be null if the start failed; the stop is awaited synchronously inside
            // Run so the next test starts with no session.
            PluginHost.Run(() => provider.CurrentState.Session?.StopLiveSyncAsync().GetAwaiter().GetResult());
            PluginHost.Run(() => provider.CurrentState = provider.CurrentState with { AreLiveUpdatesRequested = before.AreLiveUpdatesRequested });
        }
    }

    /// <summary>
    /// Worlds is the viewport's record of every world received; the checks read the latest.
    /// </summary>
    private static ExportedWorld LastWorld => PluginLoader.Renderer.Worlds[^1].World;

    /// <summary>Every instance of the world with its transformation from the root (renderer space).</summary>
    private static IEnumerable<(ExportedModelInstance Instance, dmat4 Transformation)> Flatten(ExportedWorld world)
    {
        // Depth-first walk with an explicit stack: each child's transformation is its parent's
        // accumulated one times its own, so a definition used by several instances is yielded once
        // per instance, each with its own placement.
        var open = new Stack<(ExportedModelInstance, dmat4)>([(world.Geometry, world.Geometry.Transformation)]);
        while (open.TryPop(out var item))
        {
            yield return item;
            foreach (var child in item.Item1.Definition.SubInstances)
            {
                open.Push((child, item.Item2 * child.Transformation));
            }
        }
    }

    private static int CountWorlds() => PluginLoader.Renderer.Worlds.Count;

    /// <summary>
    /// 39.37007874015748 host units are 1 m in the asserts below: c1 sits 1 m along host x and c2 2
    /// m up host z. The globals let later Ruby code and Id reach these entities.
    /// </summary>
    private const string GroupAndTwoChairs = """
        m = Sketchup.active_model
        g = m.entities.add_group
        g.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0], [0, 100, 0]).material = m.materials.add('Brick')
        chair = m.definitions.add('Chair')
        chair.entities.add_face([0, 0, 0], [10, 0, 0], [10, 10, 0], [0, 10, 0])
        $c1 = m.entities.add_instance(chair, Geom::Transformation.new([1,0,0,0, 0,1,0,0, 0,0,1,0, 39.37007874015748,0,0,1]))
        $c2 = m.entities.add_instance(chair, Geom::Transformation.new([1,0,0,0, 0,1,0,0, 0,0,1,0, 0,0,78.74015748031496,1]))
        $chair = chair
        """;

    [Fact]
    public async Task Start_exports_the_group_and_both_instances_of_one_component_in_metres_y_up()
    {
        await Render(GroupAndTwoChairs, renderer =>
        {
            var world = LastWorld;
            var instances = Flatten(world).ToArray();
            // The chair definition's export id is built from its host entityID, the same way Id
            // does below.
            var chairId = new ExportId(PluginHost.Run(() => new Eltador.Sketchup.SketchupApi.EntityId((int)Ruby.RubyApi.rb_eval_string("$chair.entityID"))));
            var chairs = instances.Where(i => i.Instance.Definition.Id == chairId).ToArray();
            Assert.Equal(2, chairs.Length);
            Assert.Same(chairs[0].Instance.Definition, chairs[1].Instance.Definition);
            Assert.Single(chairs[0].Instance.Definition.Content!.Faces);
            // Sorted by x, so c2 (x 0) comes first and c1 (x 1) second.
            var origins = chairs.Select(c => c.Transformation * new dvec4(0, 0, 0, 1)).OrderBy(p => p.x).ToArray();
            Assert.Equal(new dvec3(0, 2, 0), origins[0].xyz, new Vec3Comparer());   // 2 m up (host z) is renderer y
            Assert.Equal(new dvec3(1, 0, 0), origins[1].xyz, new Vec3Comparer());
            // The group is recognised as the only other definition holding one face.
            Assert.Contains(instances, i => i.Instance.Definition.Id != chairId && i.Instance.Definition.Content?.Faces.Length == 1);
            var brick = Assert.Single(world.Materials.Materials);
            Assert.Equal("Brick", brick.Value.Material.Name);
            // Faces point at materials by the dictionary key, not the material object.
            Assert.Contains(instances, i => i.Instance.Definition.Content?.Faces.Any(f => f.MaterialFront == brick.Key) == true);
            // The last two progress reports of the start are 50 and 100 percent.
            Assert.Equal([50, 100], renderer.Progress.Select(p => p.Percent).TakeLast(2));
            return Task.CompletedTask;
        });
    }

    private static int EvalInt(string ruby) => PluginHost.Run(() => (int)Ruby.RubyApi.rb_eval_string(ruby));

    /// <summary>
    /// Appends .entityID to the Ruby expression and wraps the host id as an export id.
    /// </summary>
    private static ExportId Id(string ruby) =>
        new(PluginHost.Run(() => new Eltador.Sketchup.SketchupApi.EntityId((int)Ruby.RubyApi.rb_eval_string(ruby + ".entityID"))));

    /// <summary>
    /// Single throws unless the instance appears exactly once in the flattened world.
    /// </summary>
    private static dvec3 Origin(ExportedWorld world, ExportId instance) =>
        (Flatten(world).Single(i => i.Instance.Id == instance).Transformation * new dvec4(0, 0, 0, 1)).xyz;

    [Fact]
    public async Task A_change_in_one_operation_sends_a_world_with_that_change_only_undo_sends_it_back_and_redo_again()
    {
        await Render(GroupAndTwoChairs, renderer =>
        {
            var (c1, c2) = (Id("$c1"), Id("$c2"));
            var before = LastWorld;
            var count = CountWorlds();

            // One operation moves c1 to 78.74… host units, 2 m along x.
            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Move'); $c1.transformation = [1,0,0,0, 0,1,0,0, 0,0,1,0, 78.74015748031496,0,0,1]; m.commit_operation");

            Assert.Equal(count + 1, CountWorlds());
            var moved = LastWorld;
            Assert.Equal(new dvec3(2, 0, 0), Origin(moved, c1), new Vec3Comparer());
            // Every instance other than c1 and the root must reappear equal in the new world: the
            // change alters c1 only.
            var unchanged = Flatten(before).Where(i => i.Instance.Id != c1 && i.Instance.Id != ExportId.SpecialRootInstance).Select(i => i.Instance).ToArray();
            Assert.All(unchanged, instance => Assert.Contains(Flatten(moved), i => i.Instance == instance));
            // The flat instance-id map stays the same, since no instance was added or removed.
            Assert.Equal(renderer.Worlds[count - 1].InstanceIds, renderer.Worlds[^1].InstanceIds);

            // Undo counts as a change of its own and sends a world with c1 back where it was.
            PluginHost.Eval("Sketchup.undo");

            Assert.Equal(count + 2, CountWorlds());
            Assert.Equal(Origin(before, c1), Origin(LastWorld, c1), new Vec3Comparer());
            Assert.Equal(Origin(before, c2), Origin(LastWorld, c2), new Vec3Comparer());

            PluginHost.Eval("Sketchup.redo");

            Assert.Equal(count + 3, CountWorlds());
            Assert.Equal(new dvec3(2, 0, 0), Origin(LastWorld, c1), new Vec3Comparer());
            return Task.CompletedTask;
        });
    }

    [Fact]
    public async Task A_camera_move_sends_the_camera_in_metres_y_up()
    {
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        await Render("", renderer =>
        {
            // Camera sync is enabled only for this test and reset in the finally block, so other
            // tests get no camera updates.
            PluginHost.Run(() => provider.CurrentState = provider.CurrentState with { IsCameraSyncEnabled = true });
            try
            {
                PluginHost.Eval("Sketchup.active_model.active_view.camera = Sketchup::Camera.new([0, -500, 100], [0, 0, 100], [0, 0, 1])");

                // The host camera at (0, -500, 100) inches lands at (0, 100, 500) × 0.0254 m: host
                // z becomes renderer y and host -y becomes renderer z.
                Assert.Equal(new dvec3(0, 100 * 0.0254, 500 * 0.0254), renderer.Camera!.Position, new Vec3Comparer());
            }
            finally
            {
                PluginHost.Run(() => provider.CurrentState = provider.CurrentState with { IsCameraSyncEnabled = false });
            }
            return Task.CompletedTask;
        });
    }

    [Fact]
    public async Task Hiding_a_layer_or_the_folder_above_it_hides_its_faces()
    {
        // Walls sits in the Building folder; one face is on Walls and the other has no layer set.
        const string model = """
            m = Sketchup.active_model
            $walls = m.layers.add('Walls')
            $folder = m.layers.add_folder('Building')
            $walls.folder = $folder
            g = m.entities.add_group
            g.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0], [0, 100, 0]).layer = $walls
            g.entities.add_face([0, 0, 10], [100, 0, 10], [100, 100, 10], [0, 100, 10])
            """;
        await Render(model, _ =>
        {
            var walls = Id("$walls");
            // Collects faces over all flattened instances, so a face of a definition used twice
            // appears twice.
            ExportedFace[] Faces() => Flatten(LastWorld).SelectMany(i => i.Instance.Definition.Content?.Faces ?? []).ToArray();
            Assert.All(Faces(), face => Assert.True(face.IsLayerVisible));

            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Hide'); $walls.visible = false; m.commit_operation");

            // Only faces on Walls turn invisible; the other face stays visible.
            Assert.All(Faces(), face => Assert.Equal(face.Layer != walls, face.IsLayerVisible));

            // Walls is shown again but its folder is hidden, which must still hide its faces.
            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Show'); $walls.visible = true; $folder.visible = false; m.commit_operation");

            Assert.All(Faces(), face => Assert.Equal(face.Layer != walls, face.IsLayerVisible));
            // Without this, the Assert.All above would also pass on a world with no Walls face at
            // all.
            Assert.Contains(Faces(), face => face.Layer == walls);
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// A local asset made of a single triangle.
    /// </summary>
    private static readonly PlaceableAsset Lamp = new()
    {
        Id = Guid.Parse("6f0c6a53-5d1e-4d0f-9a51-3c2f0c1e7d11"), Name = "Lamp", AssetSource = AssetSourceType.Local,
        Points = [new vec3(0, 0, 0), new vec3(1, 0, 0), new vec3(0, 1, 0)], TriangleIndices = [0, 1, 2],
    };

    [Fact]
    public async Task Asset_operations_change_the_host_model_in_one_operation_and_answer_each_result()
    {
        // The observer counts commits, to check that each batch of asset operations is one host
        // operation.
        await Render(GroupAndTwoChairs + "\n$commits = 0; o = Object.new; def o.onTransactionCommit(_) = $commits += 1; m.add_observer(o)", async renderer =>
        {
            var session = PluginHost.Get<CurrentRenderingStateProvider>().CurrentState.Session!;
            // Translation by the given metres along x.
            var at = (double metres) => dmat4.Translate(new dvec3(metres, 0, 0));

            var created = await session.ExecuteAssetOperationsAsync(new Progress<int>(), new CreateOperation(Lamp, at(1)), new CreateOperation(Lamp, at(2)));

            Assert.All(created, result => Assert.Null(result.Error));
            // Both creations share one commit.
            Assert.Equal(1, EvalInt("$commits"));
            Assert.Equal(2, EvalInt("Sketchup.active_model.entities.grep(Sketchup::ComponentInstance).count { |i| i.definition.name.start_with?('Lamp') }"));
            var lamps = PluginHost.Run(() => ((string)Ruby.RubyApi.rb_eval_string("Sketchup.active_model.entities.grep(Sketchup::ComponentInstance).select { |i| i.definition.name.start_with?('Lamp') }.map(&:entityID).join(',')"))
                .Split(',').Select(id => new ExportId(new Eltador.Sketchup.SketchupApi.EntityId(int.Parse(id)))).ToArray());
            // The renderer's id map is keyed by paths from root to leaf; the lamps' flat ids are
            // those whose leaf is a lamp, ordered as their host entity ids.
            var flatIds = renderer.Worlds[^1].InstanceIds.Where(x => lamps.Contains(x.Key.PathFromRootToLeaf[^1])).OrderBy(x => Array.IndexOf(lamps, x.Key.PathFromRootToLeaf[^1])).Select(x => x.Value).ToArray();
            var chair = renderer.Worlds[^1].InstanceIds.Single(x => x.Key.PathFromRootToLeaf[^1] == Id("$c1")).Value;

            // One batch moves lamp 1 to 3 m, deletes lamp 2, and deletes the chair and an id that
            // no world holds; results come back in the order given.
            var results = await session.ExecuteAssetOperationsAsync(new Progress<int>(), new ModifyOperation(flatIds[0], at(3)), new DeleteOperation(flatIds[1]), new DeleteOperation(chair), new DeleteOperation(long.MaxValue));

            Assert.Null(results[0].Error);
            Assert.Null(results[1].Error);
            // Deleting the chair answers ArgumentException and the unknown id
            // KeyNotFoundException, while the two lamp operations still succeed and the batch
            // still commits once.
            Assert.IsType<ArgumentException>(results[2].Error);
            Assert.IsType<KeyNotFoundException>(results[3].Error);
            Assert.Equal(2, EvalInt("$commits"));
            // One lamp remains, its x translation 118.11 host units, which is 3 m at 39.37 per
            // metre.
            Assert.Equal("118.11", PluginHost.EvalString("Sketchup.active_model.entities.grep(Sketchup::ComponentInstance).select { |i| i.definition.name.start_with?('Lamp') }.map { |i| format('%.2f', i.transformation.to_a[12]) }.join(',')"));
            Assert.Equal(new dvec3(3, 0, 0), Origin(LastWorld, lamps[0]), new Vec3Comparer());
        });
    }

    [Fact]
    public async Task A_model_holding_an_external_document_starts_the_renderer_with_the_documents_faces_and_materials()
    {
        var path = Path.Combine(Path.GetTempPath(), $"external-{Guid.NewGuid():N}.model");
        // Glass has alpha 51 of 255; the instance line places Pane 1 m along x; the quad without
        // material is the document's top-level face.
        File.WriteAllText(path, """
            material Glass 100 150 200 51
            face - 0 0 0 10 0 0 10 10 0 0 10 0
            instance Pane 1 0 0 0 0 1 0 0 0 0 1 0 39.37007874015748 0 0 1
            definition Pane
            face Glass 0 0 0 10 0 0 10 0 20 0 0 20
            """);
        try
        {
            // The FileName entry in the Eltador.Proxy dictionary makes Window's content come from
            // the file rather than from its host entities.
            await Render($"d = Sketchup.active_model.definitions.add('Window'); d.attribute_dictionary('Eltador.Proxy', true)['FileName'] = '{path}'; Sketchup.active_model.entities.add_instance(d, Geom::Transformation.new)", renderer =>
            {
                var instances = Flatten(LastWorld).ToArray();
                // The document's own content is told apart from the Pane definition by its single
                // face having no front material.
                var document = instances.Select(i => i.Instance.Definition.Content).OfType<ExportedGeometryFromExternalDocument>().First(c => c.Faces.Single().MaterialFront == default);
                Assert.Equal(path, document.FileName);
                // The quad is split into the two triangles 0, 1, 2 and 0, 2, 3.
                Assert.Equal([0, 1, 2, 0, 2, 3], document.Faces[0].TriangleIndices);
                var pane = instances.Single(i => i.Instance.Definition.Content?.Faces.SingleOrDefault() is { } face && face.MaterialFront != default);
                var corner = pane.Instance.Definition.Content!.Faces[0].Points[2];
                // The pane corner (10, 0, 20) inches, moved 1 m along x, lands at (1.254, 0.508,
                // 0): 10 × 0.0254 + 1, and host z 20 becomes renderer y.
                Assert.Equal(new dvec3(1.254, 0.508, 0), (pane.Transformation * new dvec4(corner.x, corner.y, corner.z, 1)).xyz, new Vec3Comparer());
                var glass = Assert.Single(document.Materials).Value.Material;
                Assert.Equal("Glass", glass.Name);
                // Alpha 51 of 255 gives opacity 0.2.
                Assert.Equal(0.2, Assert.IsAssignableFrom<AlphaTransparencySettings>(((DefaultMaterial)glass).Transparency).Opacity, 3);
                return Task.CompletedTask;
            });
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public async Task Sun_section_plane_and_scene_changes_reach_the_renderer()
    {
        await Render("$top = Sketchup.active_model.pages.add('Top')", renderer =>
        {
            // Sun of the model as first exported, before the shadow time changes.
            var sun = renderer.SunPosition;
            Assert.Equal((800, 600), renderer.Resolution);

            // Changing the shadow time alone must move the sun.
            PluginHost.Eval("Sketchup.active_model.shadow_info['ShadowTime_time_t'] = Time.utc(2025, 12, 21, 9).to_i");

            Assert.NotNull(renderer.SunPosition);
            Assert.NotEqual(sun, renderer.SunPosition);

            // The host plane's offset is in inches; the renderer's w is the same offset times
            // 0.0254.
            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Cut'); m.entities.active_section_plane = m.entities.add_section_plane([0, 0, 1, -39.37]); m.commit_operation");

            Assert.NotNull(renderer.SectionPlane);
            Assert.Equal(-39.37 * 0.0254, renderer.SectionPlane!.Value.w, 6);

            // With section cuts hidden the renderer gets no plane, though the active plane is
            // still set.
            PluginHost.Eval("Sketchup.active_model.rendering_options['DisplaySectionCuts'] = false");

            Assert.Null(renderer.SectionPlane);

            // Side is saved with the moved camera; Top was added when the model was built, before
            // any camera was set.
            PluginHost.Eval("m = Sketchup.active_model; m.active_view.camera = Sketchup::Camera.new([0, -500, 100], [0, 0, 100], [0, 0, 1]); $side = m.pages.add('Side')");
            // Page transitions are turned off before Top is selected.
            PluginHost.Eval("Sketchup.active_model.options['PageOptions']['ShowTransition'] = false; Sketchup.active_model.pages.selected_page = $top");

            Assert.Equal("Top", renderer.Context!.View?.Name);
            // Top's camera lands at (0, 500, 1000) × 0.0254 m, from host (0, -1000, 500).
            Assert.Equal(new dvec3(0, 500 * 0.0254, 1000 * 0.0254), renderer.Content!.Camera!.Position, new Vec3Comparer());
            Assert.Equal(sun, renderer.SunPosition);   // the page's shadow info, from before the time was changed

            PluginHost.Eval("Sketchup.active_model.pages.selected_page = $side");

            Assert.Equal("Side", renderer.Context!.View?.Name);
            Assert.Equal(new dvec3(0, 100 * 0.0254, 500 * 0.0254), renderer.Content!.Camera!.Position, new Vec3Comparer());
            return Task.CompletedTask;
        });
    }

    [Fact]
    public async Task Session_commands_export_again_overwrite_a_material_set_the_state_and_stop()
    {
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        await Render("Sketchup.active_model.materials.add('Brick')", async renderer =>
        {
            var session = provider.CurrentState.Session!;
            var count = CountWorlds();

            // Exporting the viewport sends a new world even with no change, with the same
            // instance-id map as before.
            await session.ExportViewportAsync();

            Assert.Equal(count + 1, CountWorlds());
            Assert.Equal(renderer.Worlds[count - 1].InstanceIds, renderer.Worlds[count].InstanceIds);
            var document = PluginHost.Plugin.Cad.Documents.ActiveDocument!;
            var brick = (await PluginHost.Plugin.Cad.Materials.GetAllMaterialsAsync(document)).Single(m => m.Name == "Brick");

            // The override takes the material's place in the next world.
            await session.OverwriteMaterialAsync(brick, new DefaultMaterial { Name = "Override" });

            Assert.Equal(count + 2, CountWorlds());
            Assert.Equal("Override", Assert.Single(LastWorld.Materials.Materials).Value.Material.Name);
            // A material whose type isn't the plug-in's own is refused, even with the active
            // document.
            await Assert.ThrowsAsync<ArgumentException>(() => session.OverwriteMaterialAsync(new ForeignMaterial(document), new DefaultMaterial()));

            // After these two calls the state reports live updates as not possible but enforced,
            // with Render as the target.
            await session.SetLiveUpdatesRestrictionAsync(LiveUpdatesRestriction.TriggeredByTimer);
            await session.SetExportTargetAsync(ExportTarget.Render);

            Assert.False(provider.CurrentState.AreLiveUpdatesPossible);
            Assert.True(provider.CurrentState.AreLiveUpdatesEnforced);
            Assert.Equal(ExportTarget.Render, provider.CurrentState.ExportTarget);

            // Once all live sync is stopped the session is gone and a later host change sends no
            // world.
            await PluginHost.Plugin.Cad.RenderingSync.StopAllLiveSyncAsync();
            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Add'); m.entities.add_face([0, 0, 0], [1, 0, 0], [1, 1, 0]); m.commit_operation");

            Assert.Null(provider.CurrentState.Session);
            Assert.Equal(count + 2, CountWorlds());
        });
    }

    [Fact]
    public async Task Scattered_instances_become_proxies_and_an_update_replaces_those_of_its_definition()
    {
        // Scatters two proxies of the chair, 1 m along host x and 1 m along host y.
        var scatter = $"""
            load '{RubyVm.ScriptDirectory}/common.rb'
            Common.scatter(m, 'Skatter', $chair, [[1,0,0,0, 0,1,0,0, 0,0,1,0, 39.37007874015748,0,0,1], [1,0,0,0, 0,1,0,0, 0,0,1,0, 0,39.37007874015748,0,1]])
            """;
        await Render(GroupAndTwoChairs + "\n" + scatter, renderer =>
        {
            var chair = Id("$chair");
            ExportedModelInstance[] Proxies() => LastWorld.Geometry.Definition.SubInstances.Single(i => i.Id == Eltador.Sketchup.Plugin.RenderingSync.Geometry.SketchupExportId.SkatterContainer).Definition.SubInstances;
            Assert.Equal(2, Proxies().Length);
            Assert.All(Proxies(), proxy => Assert.Equal(chair, proxy.Definition.Id));
            // The scattered instance at host y 1 m is placed at renderer z -1.
            Assert.Equal(new dvec3(0, 0, -1), Origin(LastWorld, new ExportId(new SkatteredInstanceId(chair, 1))), new Vec3Comparer());

            PluginHost.Eval("SketchupHost.advance(1.5)");
            // The later scatter holds one transformation, 1 m up host z.
            PluginHost.Eval("Common.scatter(Sketchup.active_model, 'Skatter', $chair, [[1,0,0,0, 0,1,0,0, 0,0,1,0, 0,0,39.37007874015748,1]])");

            // The update replaces both earlier proxies of the chair with one, at renderer y 1.
            var proxy = Assert.Single(Proxies());
            Assert.Equal(new dvec3(0, 1, 0), Origin(LastWorld, proxy.Id), new Vec3Comparer());
            return Task.CompletedTask;
        });
    }

    [Fact]
    public async Task Added_and_erased_entities_renamed_and_removed_materials_and_removed_definitions_each_reach_the_world()
    {
        await Render(GroupAndTwoChairs + "\n$group = g", renderer =>
        {
            // Faces of the group are found through its definition's id.
            var (chair, c2, group) = (Id("$chair"), Id("$c2"), Id("$group.definition"));
            int Faces(ExportId definition) => Flatten(LastWorld).First(i => i.Instance.Definition.Id == definition).Instance.Definition.Content!.Faces.Length;

            // One operation adds a face to the group, erases c2, renames Brick and adds Plaster.
            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Edit'); $group.entities.add_face([0, 0, 50], [100, 0, 50], [100, 100, 50]); m.entities.erase_entities($c2); m.materials['Brick'].name = 'Red brick'; m.materials.add('Plaster'); m.commit_operation");

            Assert.Equal(2, Faces(group));
            Assert.DoesNotContain(Flatten(LastWorld), i => i.Instance.Id == c2);
            // Sorted so the check doesn't rest on the order of the material dictionary.
            Assert.Equal(["Plaster", "Red brick"], LastWorld.Materials.Materials.Values.Select(m => m.Material.Name).Order());

            // Removing the chair definition takes c1 with it; Plaster goes as well.
            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Purge'); m.definitions.remove($chair); m.materials.remove(m.materials['Plaster']); m.commit_operation");

            Assert.DoesNotContain(Flatten(LastWorld), i => i.Instance.Definition.Id == chair);
            Assert.Equal("Red brick", Assert.Single(LastWorld.Materials.Materials).Value.Material.Name);
            // The group's two faces survive the purge.
            Assert.Equal(2, Faces(group));
            return Task.CompletedTask;
        });
    }

    [Fact]
    public async Task Exporting_a_view_selects_its_page_and_sends_its_camera_and_hidden_layers()
    {
        // Plan is saved with Walls hidden; All is saved after Walls is shown again and the camera
        // is moved.
        const string model = """
            m = Sketchup.active_model
            $walls = m.layers.add('Walls')
            g = m.entities.add_group
            g.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0], [0, 100, 0]).layer = $walls
            $walls.visible = false
            m.pages.add('Plan')
            $walls.visible = true
            m.active_view.camera = Sketchup::Camera.new([0, -500, 100], [0, 0, 100], [0, 0, 1])
            m.pages.add('All')
            """;
        await Render(model, async renderer =>
        {
            var document = PluginHost.Plugin.Cad.Documents.ActiveDocument!;
            // At the start Walls is visible, so every face is.
            Assert.All(Flatten(LastWorld).SelectMany(i => i.Instance.Definition.Content?.Faces ?? []), face => Assert.True(face.IsLayerVisible));
            var plan = (await PluginHost.Plugin.Cad.Views.GetAllViewsAsync(document)).Single(v => v.Name == "Plan");

            // Exporting Plan must also select its page in the host.
            await PluginHost.Get<CurrentRenderingStateProvider>().CurrentState.Session!.ExportViewAsync(plan);

            Assert.Equal("Plan", PluginHost.EvalString("Sketchup.active_model.pages.selected_page.name"));
            Assert.Same(plan, renderer.Context!.View);
            // Plan was saved before the camera moved, so its camera has the same position as Top's
            // in the sun test.
            Assert.Equal(new dvec3(0, 500 * 0.0254, 1000 * 0.0254), renderer.Content!.Camera!.Position, new Vec3Comparer());
            // Plan's hidden Walls layer now hides the only face.
            Assert.All(Flatten(LastWorld).SelectMany(i => i.Instance.Definition.Content?.Faces ?? []), face => Assert.False(face.IsLayerVisible));
        });
    }

    [Fact]
    public async Task A_cancelled_start_closes_its_session_and_sends_no_world()
    {
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        // Starts directly rather than through Render, so live-update flags and Start stay
        // untouched.
        PluginHost.Eval("Sketchup.file_new\n" + GroupAndTwoChairs);
        var count = CountWorlds();

        // The token is already cancelled when the export starts.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
            PluginHost.Plugin.Cad.RenderingSync.ExportAndStartLiveSyncAsync(PluginLoader.Renderer, ExportTarget.Eltador, new CancellationToken(true)));

        Assert.Null(provider.CurrentState.Session);
        Assert.Null(provider.CurrentState.RenderedDocument);
        Assert.Equal(count, CountWorlds());
        // The renderer is left not exporting, so a later start isn't blocked.
        Assert.False(PluginLoader.Renderer.IsExporting);
    }

    /// <summary>A material of another CAD.</summary>
    private sealed class ForeignMaterial(Eltador.Cad.Documents.ICadDocument document) : ICadMaterial
    {
        public Eltador.Cad.Documents.ICadDocument Document => document;
        public string Name => "Foreign";
        public MaterialPreview Preview => throw new NotSupportedException();
        public Task<Material> ReadAsync(TextureSourceOption textureSourceOption) => throw new NotSupportedException();
        public Task WriteAsync(Material data) => throw new NotSupportedException();
    }

    private sealed class Vec3Comparer : IEqualityComparer<dvec3>
    {
        /// <summary>
        /// Vectors within 1e-6 of each other count as equal.
        /// </summary>
        public bool Equals(dvec3 a, dvec3 b) => (a - b).Length < 1e-6;
        /// <summary>
        /// A constant hash makes every comparison fall to Equals, which a tolerance-based equality
        /// needs.
        /// </summary>
        public int GetHashCode(dvec3 v) => 0;
    }
}

public class WorldTreeTests
{
    [Fact]
    public void Replacing_a_definition_with_faces_changes_every_instance_of_it_and_nothing_else()
    {
        // Chair and table share the same face object.
        var face = new ExportedFace { Id = new ExportId("face") };
        var chair = new ExportedModelDefinition { Id = new ExportId("chair"), Content = new ExportedGeometry { Faces = [face] } };
        var table = new ExportedModelDefinition { Id = new ExportId("table"), Content = new ExportedGeometry { Faces = [face] } };
        var root = new ExportedModelInstance
        {
            Id = ExportId.SpecialRootInstance,
            Definition = new ExportedModelDefinition
            {
                Id = ExportId.SpecialRootDefinition,
                SubInstances = [new() { Id = new ExportId(1), Definition = chair }, new() { Id = new ExportId(2), Definition = chair }, new() { Id = new ExportId(3), Definition = table }],
            },
        };
        var tree = new Eltador.WorldExport.ModifiableWorldTree(root);
        // The replacement adds a second face with its own id.
        var moved = chair with { Content = new ExportedGeometry { Faces = [face, face with { Id = new ExportId("back") }] } };

        tree.Replace(chair, moved);

        // Both chair instances now point at the replacement while the table keeps its definition.
        Assert.Equal([moved, moved, table], tree.RootInstance!.Definition.SubInstances.Select(i => i.Definition));
        Assert.Same(table, tree.RootInstance.Definition.SubInstances[2].Definition);
    }
}
