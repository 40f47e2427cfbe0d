using Chaos.Envision.LiveLink;
using Eltador.Cad.RenderingSync;
using Eltador.Sketchup.Plugin.RenderingSync;
using LiveLinkViewer;

namespace Eltador.Sketchup.Plugin.Tests;

/// <summary>The live-link request through the host stand-in, with the viewer stand-in started in the test.</summary>
[Collection("Host")]
public class EnvisionLiveLinkTests
{
    private static async Task WaitFor(Func<bool> condition)
    {
        for (var tries = 0; !condition(); tries++)
        {
            Assert.True(tries < 100, "timed out");
            await Task.Delay(50);
        }
    }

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

        await viewer.DisposeAsync();

        await WaitFor(() => provider.CurrentState.Session == null);
        Assert.False(PluginHost.Get<IEnvisionLiveLink>().IsConnected);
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
        PluginHost.Run(() => provider.CurrentState = before with { AreLiveUpdatesRequested = true });
        var scene = viewer.Scene;
        try
        {
            await RequestLiveLink();
            await WaitFor(() => scene.InitialUpdates == 1);

            Assert.Equal((1, 1, 1), (scene.Materials.Count, scene.Models.Count, scene.Instances.Count));
            Assert.Equal("Brick", scene.Materials.Values.Single().Name);
            var model = scene.Models.Keys.Single();
            Assert.Equal((4, 2), (scene.VertexCount(model), scene.TriangleCount(model)));
            var (min, max) = scene.WorldBounds();
            Assert.Equal(2.54, (max - min).X, 3);
            Assert.Equal(2.54 * Math.Sqrt(2), (max - min).Length(), 3);
            Assert.Empty(scene.Problems.Concat(scene.ReferenceProblems()));

            PluginHost.Eval("m = Sketchup.active_model; m.start_operation('Move'); $g.transformation = [1,0,0,0, 0,1,0,0, 0,0,1,0, 39.37007874015748,0,0,1]; m.commit_operation");
            await WaitFor(() => scene.FinishedUpdates > 0);

            Assert.Equal(1, scene.Instances.Count);
            Assert.Equal(min.X + 1, scene.WorldBounds().Min.X, 3);
            Assert.Empty(scene.Problems.Concat(scene.ReferenceProblems()));
        }
        finally
        {
            PluginHost.Run(() => provider.CurrentState.Session?.StopLiveSyncAsync().GetAwaiter().GetResult());
            PluginHost.Run(() => provider.CurrentState = provider.CurrentState with { AreLiveUpdatesRequested = before.AreLiveUpdatesRequested });
            await PluginHost.Get<IEnvisionLiveLink>().DisconnectAsync();
        }
    }
}
