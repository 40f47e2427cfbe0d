/*
 * Stand-in for the live-link viewer program: serves SceneService over HTTP/2 without TLS on
 * 127.0.0.1 (a free port) and writes that port to the lock file where the link looks for it,
 * <LocalApplicationData>/Chaos/Envision/eltador_livelink.lock; the file goes when the viewer stops.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace LiveLinkViewer;

/// <summary>The viewer's first answer to a connection request.</summary>
public enum HandshakeAnswer
{
    Accept,
    Reject,
    RejectByUser
}

public sealed class ViewerServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    public ViewerServer(HandshakeAnswer answer = HandshakeAnswer.Accept)
    {
        Scene = new ViewerScene { Answer = answer };
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.Services.AddGrpc();
        builder.Services.AddSingleton(Scene);
        builder.WebHost.UseKestrel(options =>
            options.Listen(IPAddress.Loopback, 0, listen => listen.Protocols = HttpProtocols.Http2));
        _app = builder.Build();
        _app.MapGrpcService<SceneServiceImpl>();
    }

    public ViewerScene Scene { get; }

    public static string LockFilePath
    {
        get
        {
            var baseDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Path.Combine(baseDirectory, "Chaos", "Envision", "eltador_livelink.lock");
        }
    }

    public int Port { get; private set; }

    public async Task StartAsync()
    {
        await _app.StartAsync();
        var address = new Uri(_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
        Port = address.Port;
        Directory.CreateDirectory(Path.GetDirectoryName(LockFilePath)!);
        await File.WriteAllTextAsync(LockFilePath, Port + "\r\n");
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    /// <summary>Says "stopping" on every open connection, then stops serving and removes the lock file.</summary>
    public async Task StopAsync()
    {
        await _app.StopAsync();
        File.Delete(LockFilePath);
    }

    public async ValueTask DisposeAsync()
    {
        await StopAsync();
        await _app.DisposeAsync();
    }
}
