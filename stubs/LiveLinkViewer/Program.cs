/*
 * Stand-in for the live-link viewer program, run by hand:
 *   [--reject | --reject-by-user]   serves until Ctrl+C, writing its port to the lock file, and
 *                                   prints each connection and what the link sent after each batch
 */
using LiveLinkViewer;

var answer = args.Contains("--reject") ? HandshakeAnswer.Reject
    : args.Contains("--reject-by-user") ? HandshakeAnswer.RejectByUser
    : HandshakeAnswer.Accept;
await using var server = new ViewerServer(answer);
var scene = server.Scene;
object? handshake = null;
var batches = 0;
scene.Changed += () =>
{
    if (scene.Handshake is { } request && request != handshake)
        Console.WriteLine($"connection from {request.CadName} {request.CadVersion} (plug-in {request.EltadorVersion}), document '{request.DocumentName}': {answer}");
    handshake = scene.Handshake;
    if (scene.InitialUpdates + scene.FinishedUpdates == batches)
        return;
    batches = scene.InitialUpdates + scene.FinishedUpdates;
    var (min, max) = scene.WorldBounds();
    Console.WriteLine($"models {scene.Models.Count}, materials {scene.Materials.Count}, instances {scene.Instances.Count}, lights {scene.Lights.Count}, views {scene.Views.Count}; "
        + $"bounds {min} .. {max}; problems: {string.Join("; ", scene.Problems.Concat(scene.ReferenceProblems()).DefaultIfEmpty("none"))}");
};
await server.StartAsync();
Console.WriteLine($"Live-link viewer stand-in on 127.0.0.1:{server.Port}, lock file {ViewerServer.LockFilePath}");
await server.WaitForShutdownAsync();
