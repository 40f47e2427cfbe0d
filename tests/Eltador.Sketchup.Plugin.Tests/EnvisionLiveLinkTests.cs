/*
 * Checks the live link from the host plug-in to a viewer server started inside each test. A
 * request exports the open model, and the viewer's scene is inspected for materials, models,
 * instances, lights, views, the sun and the handshake. Live updates for moves, page edits and
 * document switches are checked as well, along with the viewer ending the session or rejecting the
 * connection. Each test polls the scene, requests the link on the host thread, and stops the
 * session and disconnects afterwards, so the next test in the "Host" collection starts unlinked.
 */
using Autofac;
using Chaos.Envision.LiveLink;
using CyreLor;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.RenderingSync;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using LiveLinkViewer;

namespace Eltador.Sketchup.Plugin.Tests;

/// <summary>The live-link request through the host stand-in, with the viewer stand-in started in the test.</summary>
[Collection("Host")]
public class EnvisionLiveLinkTests
{
    /// <summary>
    /// Checks the condition before each 50 ms pause and fails with "timed out" after 100 pauses,
    /// about five seconds.
    /// </summary>
    private static async Task WaitFor(Func<bool> condition)
    {
        for (var tries = 0; !condition(); tries++)
        {
            Assert.True(tries < 100, "timed out");
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// Runs the request on the host thread; WaitAsync throws TimeoutException if it does not finish
    /// within 10 seconds.
    /// </summary>
    private static Task RequestLiveLink() =>
        PluginHost.Run(() => ((SketchupRenderingSync)PluginHost.Get<ICadRenderingSync>()).RequestStartEnvisionLiveLinkAsync()).WaitAsync(TimeSpan.FromSeconds(10));

    [Fact]
    public async Task The_viewer_stopping_ends_the_live_sync_session()
    {
        var viewer = new ViewerServer();
        await viewer.StartAsync();
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        PluginHost.Eval("Sketchup.file_new");
        await RequestLiveLink();
        await WaitFor(() => viewer.Scene.InitialUpdates == 1);
        Assert.Equal(ExportTarget.EnvisionLiveLink, provider.CurrentState.ExportTarget);

        // Disposing the viewer ends its side of the connection; the plug-in must then clear the
        // session and report the link as disconnected.
        await viewer.DisposeAsync();

        await WaitFor(() => provider.CurrentState.Session == null);
        Assert.False(PluginHost.Plugin.LiveLink.Resolve<IEnvisionLiveLink>().IsConnected);
    }

    [Fact]
    public async Task The_live_link_request_sends_the_model_to_the_viewer_and_a_move_updates_its_instance()
    {
        await using var viewer = new ViewerServer();
        await viewer.StartAsync();
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        PluginHost.Eval("""
            Sketchup.file_new
            m = Sketchup.active_model
            $g = m.entities.add_group
            $g.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0], [0, 100, 0]).material = m.materials.add('Brick')
            """);
        var before = provider.CurrentState;
        // Live updates are requested before the link starts, so the later move is sent; the old
        // value is put back in finally.
        PluginHost.Run(() => provider.CurrentState = before with { AreLiveUpdatesRequested = true });
        var scene = viewer.Scene;
        try
        {
            await RequestLiveLink();
            await WaitFor(() => scene.InitialUpdates == 1);

            Assert.Equal((1, 1, 1), (scene.Materials.Count, scene.Models.Count, scene.Instances.Count));
            Assert.Equal("Brick", scene.Materials.Values.Single().Name);
            var model = scene.Models.Keys.Single();
            // One quad face gives four vertices and two triangles.
            Assert.Equal((4, 2), (scene.VertexCount(model), scene.TriangleCount(model)));
            var (min, max) = scene.WorldBounds();
            // The face spans 100 units and arrives 2.54 wide, which is 0.0254 per unit; a diagonal
            // of 2.54 times √2 shows it is flat.
            Assert.Equal(2.54, (max - min).X, 3);
            Assert.Equal(2.54 * Math.Sqrt(2), (max - min).Length(), 3);
            Assert.Empty(scene.Problems.Concat(scene.ReferenceProblems()));

            // The transformation is column-major with the translation in the last row:
            // 39.37007874015748 units along X, which at 0.0254 per unit is 1.
            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Move'); $g.transformation = [1,0,0,0, 0,1,0,0, 0,0,1,0, 39.37007874015748,0,0,1]; m.commit_operation");
            await WaitFor(() => scene.FinishedUpdates > 0);

            Assert.Equal(1, scene.Instances.Count);
            // The same single instance moves by 1; no second instance is added.
            Assert.Equal(min.X + 1, scene.WorldBounds().Min.X, 3);
            Assert.Empty(scene.Problems.Concat(scene.ReferenceProblems()));
        }
        finally
        {
            PluginHost.Run(() => provider.CurrentState.Session?.StopLiveSyncAsync().GetAwaiter().GetResult());
            PluginHost.Run(() => provider.CurrentState = provider.CurrentState with { AreLiveUpdatesRequested = before.AreLiveUpdatesRequested });
            await PluginHost.Plugin.LiveLink.Resolve<IEnvisionLiveLink>().DisconnectAsync();
        }
    }

    [Fact]
    public async Task Faces_without_a_material_get_the_renderers_default_material()
    {
        await using var viewer = new ViewerServer();
        await viewer.StartAsync();
        PluginHost.Eval("Sketchup.file_new; Sketchup.active_model.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0])");
        var scene = viewer.Scene;

        await WithLiveLink(scene, () =>
        {
            Assert.Equal("Default", Assert.Single(scene.Materials.Values).Name);
            Assert.Empty(scene.Problems.Concat(scene.ReferenceProblems()));
            return Task.CompletedTask;
        });
    }

    [Fact]
    public async Task A_model_holding_two_external_documents_and_a_face_sends_each_documents_faces_once_with_their_materials()
    {
        await using var viewer = new ViewerServer();
        await viewer.StartAsync();
        var path = Path.Combine(Path.GetTempPath(), $"external-{Guid.NewGuid():N}.model");
        var other = Path.Combine(Path.GetTempPath(), $"external-{Guid.NewGuid():N}.model");
        File.WriteAllText(path, "material Glass 100 150 200 51\nface Glass 0 0 0 10 0 0 10 10 0 0 10 0\n");
        File.WriteAllText(other, "face - 0 0 0 10 0 0 10 10 0\n");
        // Each definition carries the proxy attribute naming its file, and the scene shows those
        // files' faces, although the definitions hold no geometry of their own.
        PluginHost.Eval($"Sketchup.file_new; m = Sketchup.active_model; {{ 'Window' => '{path}', 'Lamp' => '{other}' }}.each {{ |name, file| d = m.definitions.add(name); " +
            "d.attribute_dictionary('Eltador.Proxy', true)['FileName'] = file; m.entities.add_instance(d, Geom::Transformation.new) }; " +
            "m.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0]).material = m.materials.add('Paint')");
        var scene = viewer.Scene;

        await WithLiveLink(scene, () =>
        {
            // Glass's opacity of 0.2 is 51, the last number on its file line, divided by 255. In
            // the list below, Indices.Count / 3 gives 2 for the four-point Glass face and 1 each
            // for the three-point Paint face and the Lamp face, whose "-" gives it Default.
            Assert.Equal(0.2f, scene.Materials.Values.Single(material => material.Name == "Glass").Opacity, 3);
            // Each instance's faces: the material's name and the triangle count.
            Assert.Equal(["Default 1", "Glass 2", "Paint 1"], scene.Instances.Values.SelectMany(instance => scene.Models[instance.ModelId].Meshes[0].Submeshes)
                .Select(submesh => $"{scene.Materials[submesh.MaterialId].Name} {submesh.Indices.Count / 3}").Order());
            Assert.Empty(scene.Problems.Concat(scene.ReferenceProblems()));
            return Task.CompletedTask;
        });
        File.Delete(path);
        File.Delete(other);
    }

    [Fact]
    public async Task A_viewer_refusing_the_connection_shows_its_message_in_a_message_box()
    {
        await using var viewer = new ViewerServer(HandshakeAnswer.Reject);
        await viewer.StartAsync();
        // Clearing the message list makes the last message the one from this request.
        PluginHost.Eval("Sketchup.file_new; UI.messages.clear");

        await RequestLiveLink();

        // The rejection arrives asynchronously, so the test polls the host's last message.
        await WaitFor(() => PluginHost.EvalString("UI.messages.last.to_s") == "Connection rejected by Envision.");
        await PluginHost.Plugin.LiveLink.Resolve<IEnvisionLiveLink>().DisconnectAsync();
    }

    /// <summary>Starts the link on the open model, runs the test, and stops the session and the link.</summary>
    private static async Task WithLiveLink(ViewerScene scene, Func<Task> test)
    {
        var provider = PluginHost.Get<CurrentRenderingStateProvider>();
        try
        {
            await RequestLiveLink();
            await WaitFor(() => scene.InitialUpdates == 1);
            await test();
        }
        finally
        {
            // Stops the session and disconnects even when the test fails, so the next test starts
            // without a link.
            PluginHost.Run(() => provider.CurrentState.Session?.StopLiveSyncAsync().GetAwaiter().GetResult());
            await PluginHost.Plugin.LiveLink.Resolve<IEnvisionLiveLink>().DisconnectAsync();
        }
    }

    [Fact]
    public async Task A_light_the_pages_the_sun_and_a_materials_opacity_reach_the_viewer_with_the_plug_ins_version()
    {
        await using var viewer = new ViewerServer();
        await viewer.StartAsync();
        PluginHost.Eval("Sketchup.file_new; m = Sketchup.active_model; m.active_view.camera = Sketchup::Camera.new([100, -500, 200], [0, 0, 0], [0, 0, 1]); m.pages.add('Front'); " +
            "m.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0]).material = m.materials.add('Tinted').tap { |t| t.alpha = 0.5 }");
        PluginHost.Run(() =>
        {
            var model = PluginHost.Get<ISketchup>().ActiveModel;
            var lamp = model.CreateDefinition("Lamp");
            // The serializer writes the spot light into the definition, and the instance of it
            // then reaches the viewer as a light.
            PluginHost.Get<CustomObjectSerializer>().Write(lamp, new SpotLight { LuminousIntensity = 100, BeamAngle = 0.5 });
            model.CreateInstance(lamp, dmat4.Translate(new dvec3(39.37007874015748, 0, 0)));
        });
        var scene = viewer.Scene;

        await WithLiveLink(scene, async () =>
        {
            // Waits for the page Front to appear as the one view.
            await WaitFor(() => scene.Views.Count == 1);
            Assert.Equal(0.5f, scene.Materials.Values.Single(material => material.Name == "Tinted").Opacity);
            // A three-point face gives three UVs.
            Assert.Equal(3, scene.Models.Values.Single().Meshes[0].Submeshes[0].Uvs.Count);
            Assert.Empty(scene.ReferenceProblems());
            var light = Assert.Single(scene.Lights.Values);
            Assert.Equal((LightType.Spot, 0.5f), (light.Type, light.BeamAngle));
            // The instance's 39.37007874015748 units along X arrive as 1.
            Assert.Equal(1, light.Transform.Offset.X, 3);
            // 5.08 is the camera's height of 200 units times 0.0254, so the viewer's Y carries the
            // model's Z.
            Assert.Equal(5.08, scene.Views["Front"].Camera.Position.Y, 3);
            // The stand-in's default sun: noon at 0° N 0° E on 21 June, about 66.5° high in the north (-Z).
            var sun = scene.Environment!.SunTransform.Matrix;
            // sin 66.5° is about 0.917, which falls within this range.
            Assert.InRange(sun.M12, 0.9, 0.93);
            Assert.True(sun.M22 < 0);
            Assert.Matches(@"^\d+\.\d+\.\d+", scene.Handshake!.EltadorVersion);

            // Renaming Front to Side must replace its view rather than add one, so two views
            // remain.
            PluginHost.Eval("p = Sketchup.active_model.pages; p.add('Back'); p['Front'].name = 'Side'");
            await WaitFor(() => scene.Views.ContainsKey("Back") && scene.Views.ContainsKey("Side"));
            Assert.Equal(2, scene.Views.Count);
            Assert.Empty(scene.Problems);
        });
    }

    [Fact]
    public async Task Switching_documents_sends_ChangeDocument_and_the_other_documents_scene()
    {
        await using var viewer = new ViewerServer();
        await viewer.StartAsync();
        var path = Path.Combine(Path.GetTempPath(), $"other-{Guid.NewGuid():N}.skp");
        PluginHost.Eval($"Sketchup.file_new; Sketchup.active_model.save({System.Text.Json.JsonSerializer.Serialize(path)}); Sketchup.file_new; " +
            "Sketchup.active_model.entities.add_face([0, 0, 0], [100, 0, 0], [100, 100, 0])");
        var scene = viewer.Scene;

        await WithLiveLink(scene, async () =>
        {
            Assert.Equal(1, scene.Instances.Count);
            PluginHost.Eval($"Sketchup.open_file({System.Text.Json.JsonSerializer.Serialize(path)})");
            // Opening another file sends a second initial update, for that document.
            await WaitFor(() => scene.InitialUpdates == 2);
            Assert.Equal(path, scene.Document!.DocumentFilePath);
            // The saved model was empty, so no instance remains.
            Assert.Empty(scene.Instances);
            Assert.Empty(scene.Problems);
        });
        File.Delete(path);
    }
}
