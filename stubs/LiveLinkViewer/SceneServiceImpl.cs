/*
 * Stand-in for the live-link viewer program: its SceneService answers the handshake as it was
 * started to, keeps the connection open until the client leaves or the viewer stops (then says
 * "stopping"), and hands every scene call to ViewerScene.
 */
using CyreLor;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;

namespace LiveLinkViewer;

public sealed class SceneServiceImpl(ViewerScene scene, IHostApplicationLifetime lifetime) : SceneService.SceneServiceBase
{
    public override async Task KeepConnectionAlive(ConnectionRequest request, IServerStreamWriter<ServerEvent> responseStream, ServerCallContext context)
    {
        scene.Connected(request);
        var type = scene.Answer switch
        {
            HandshakeAnswer.Reject => ServerEvent.Types.EventType.ConnectionRejected,
            HandshakeAnswer.RejectByUser => ServerEvent.Types.EventType.ConnectionRejectedByUser,
            _ => ServerEvent.Types.EventType.ConnectionAccepted
        };
        await responseStream.WriteAsync(new ServerEvent { Type = type });
        if (type != ServerEvent.Types.EventType.ConnectionAccepted)
            return;

        using var open = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken, lifetime.ApplicationStopping);
        try
        {
            await Task.Delay(Timeout.Infinite, open.Token);
        }
        catch (OperationCanceledException) when (lifetime.ApplicationStopping.IsCancellationRequested && !context.CancellationToken.IsCancellationRequested)
        {
            await responseStream.WriteAsync(new ServerEvent { Type = ServerEvent.Types.EventType.ServerStopping });
        }
        catch (OperationCanceledException)
        {
        }
    }

    public override Task<Empty> AddModel(Model request, ServerCallContext context) => scene.Add(scene.Models, request.PersistentId, request);
    public override Task<Empty> RemoveModel(RemoveModelRequest request, ServerCallContext context) => scene.Remove(scene.Models, request.PersistentId);
    public override Task<Empty> AddMaterial(Material request, ServerCallContext context) => scene.Add(scene.Materials, request.PersistentId, request);
    public override Task<Empty> RemoveMaterial(RemoveMaterialRequest request, ServerCallContext context) => scene.Remove(scene.Materials, request.PersistentId);
    public override Task<Empty> AddInstance(Instance request, ServerCallContext context) => scene.Add(scene.Instances, request.PersistentId, request);
    public override Task<Empty> UpdateInstance(Instance request, ServerCallContext context) => scene.Update(scene.Instances, request.PersistentId, request);
    public override Task<Empty> RemoveInstance(RemoveInstanceRequest request, ServerCallContext context) => scene.Remove(scene.Instances, request.PersistentId);
    public override Task<Empty> AddLight(Light request, ServerCallContext context) => scene.Add(scene.Lights, request.PersistentId, request);
    public override Task<Empty> UpdateLight(Light request, ServerCallContext context) => scene.Update(scene.Lights, request.PersistentId, request);
    public override Task<Empty> RemoveLight(RemoveLightRequest request, ServerCallContext context) => scene.Remove(scene.Lights, request.PersistentId);
    public override Task<Empty> AddView(View request, ServerCallContext context) => scene.Add(scene.Views, request.Name, request);
    public override Task<Empty> UpdateView(View request, ServerCallContext context) => scene.Update(scene.Views, request.Name, request);
    public override Task<Empty> RemoveView(RemoveViewRequest request, ServerCallContext context) => scene.Remove(scene.Views, request.PersistentId);
    public override Task<Empty> ChangeDocument(ChangeDocumentRequest request, ServerCallContext context) => scene.ChangeDocument(request);
    public override Task<Empty> UpdateLiveView(Camera request, ServerCallContext context) => scene.Set(() => scene.Camera = request);
    public override Task<Empty> UpdateEnvironment(CyreLor.Environment request, ServerCallContext context) => scene.Set(() => scene.Environment = request);
    public override Task<Empty> InitialUpdateCompleted(InitialUpdateCompletedRequest request, ServerCallContext context) => scene.Set(() => scene.InitialUpdates++);
    public override Task<Empty> FinishUpdate(FinishUpdateRequest request, ServerCallContext context) => scene.Set(() => scene.FinishedUpdates++);
}
