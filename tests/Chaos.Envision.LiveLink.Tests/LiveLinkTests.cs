/*
 * Runs EnvisionLiveLink against a ViewerServer in the same process and checks what reaches the
 * viewer's scene. An accepted handshake delivers the materials, models and instances sent, while a
 * rejected one throws and delivers nothing. A viewer that stops raises a disconnect, and with no
 * viewer the link stays down. The static constructor sets XDG_DATA_HOME once, before any test
 * runs, so every test in the class uses that one folder.
 */
using Chaos.Envision.LiveLink;
using CyreLor;
using Eltador.Core;
using LiveLinkViewer;

namespace Chaos.Envision.LiveLink.Tests;

public class LiveLinkTests
{
    static LiveLinkTests()
    {
        // The link and the viewer find the lock file under LocalApplicationData, here a fresh folder.
        var dataHome = Path.Combine(Path.GetTempPath(), "livelink-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataHome);
        // The variable stays set for the rest of the test process, not just for this class.
        System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
    }

    private static readonly LiveLinkMetadata Metadata = new("Host", "24.0", "1.0", "House", "/models/house.skp");

    [Fact]
    public async Task Accepted_link_sends_the_scene_to_the_viewer()
    {
        await using var viewer = new ViewerServer();
        await viewer.StartAsync();
        var link = new EnvisionLiveLink(new EmptyLogger());

        // The token given for connecting ends with the connect step, not with the link.
        using var connecting = new CancellationTokenSource();
        await link.ConnectAsync(Metadata, connecting.Token);
        // Cancelling right after the connect step checks that the open link does not depend on
        // that token; the 200 ms delay gives a link wrongly tied to it time to drop before
        // IsConnected is read.
        connecting.Cancel();
        await Task.Delay(200);
        Assert.True(link.IsConnected);
        link.AddMaterial(new Material { PersistentId = "m1", Name = "Brick" });
        var submesh = new Submesh { MaterialId = "m1", Indices = { 0, 1, 2 } };
        // The vertices (0,0,0), (2,0,0) and (0,3,0) with indices 0, 1 and 2 make one triangle, so
        // the test expects 3 vertices and 1 triangle.
        submesh.Vertices.Add(new[] { new ApiVector(), new ApiVector { X = 2 }, new ApiVector { Y = 3 } });
        link.AddModel(new Model { PersistentId = "model1", Meshes = { new Mesh { Submeshes = { submesh } } } });
        link.AddModelInstance(new Instance { PersistentId = "i1", ModelId = "model1" });
        // The update keeps an identity matrix and moves instance i1 by 5 along Z.
        link.UpdateModelInstance(new Instance
        {
            PersistentId = "i1", ModelId = "model1",
            Transform = new ApiTransform { Matrix = new ApiMatrix { M00 = 1, M11 = 1, M22 = 1 }, Offset = new ApiVector { Z = 5 } }
        });
        // The scene is read only after DisconnectAsync returns, and everything sent before it is
        // expected to be there.
        await link.DisconnectAsync();

        var scene = viewer.Scene;
        Assert.True(scene.Handshake is { CadName: "Host", DocumentName: "House" });
        Assert.Equal((1, 1, 1), (scene.Materials.Count, scene.Models.Count, scene.Instances.Count));
        Assert.Equal((3, 1), (scene.VertexCount("model1"), scene.TriangleCount("model1")));
        // The triangle's box (0,0,0)–(2,3,0), shifted by the offset (0,0,5), gives
        // (0,0,5)–(2,3,5), which shows the update's transform reached the viewer.
        Assert.Equal((new System.Numerics.Vector3(0, 0, 5), new System.Numerics.Vector3(2, 3, 5)), scene.WorldBounds());
        Assert.Empty(scene.Problems.Concat(scene.ReferenceProblems()));
    }

    [Fact]
    public async Task Rejected_handshake_throws_and_leaves_the_link_down()
    {
        await using var viewer = new ViewerServer(HandshakeAnswer.Reject);
        await viewer.StartAsync();
        var link = new EnvisionLiveLink(new EmptyLogger());

        // The rejection must surface from ConnectAsync as ConnectionRejectedException.
        await Assert.ThrowsAsync<ConnectionRejectedException>(() => link.ConnectAsync(Metadata));
        Assert.False(link.IsConnected);
        // A send after the rejection must not reach the viewer.
        link.AddMaterial(new Material { PersistentId = "m1" });
        Assert.Empty(viewer.Scene.Materials);
    }

    [Fact]
    public async Task Viewer_stopping_ends_the_session()
    {
        // This viewer is not under await using, because the test disposes it partway through to
        // end the session.
        var viewer = new ViewerServer();
        await viewer.StartAsync();
        var link = new EnvisionLiveLink(new EmptyLogger());
        var states = new List<bool>();
        var ended = new TaskCompletionSource();
        link.ConnectionStateChanged += (_, connected) =>
        {
            states.Add(connected);
            if (!connected)
                ended.TrySetResult();
        };

        await link.ConnectAsync(Metadata);
        await viewer.DisposeAsync();
        await ended.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // The test expects exactly one connected event followed by one disconnected event, in that
        // order.
        Assert.Equal(new[] { true, false }, states);
        Assert.False(link.IsConnected);
    }

    [Fact]
    public async Task Without_a_running_viewer_the_link_stays_down_and_sends_nothing()
    {
        var link = new EnvisionLiveLink(new EmptyLogger());

        // With no viewer, ConnectAsync returns without throwing, and later sends go nowhere.
        await link.ConnectAsync(Metadata);
        link.AddModel(new Model { PersistentId = "model1" });

        Assert.False(link.IsConnected);
    }
}
