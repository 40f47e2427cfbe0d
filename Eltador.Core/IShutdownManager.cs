namespace Eltador;

/// <summary>The application's shutdown: requests to end, and scopes that keep it alive until they are disposed.</summary>
public interface IShutdownManager
{
    event EventHandler<EventArgs>? ShutdownRequested;

    /// <summary>Whether the application was asked to end.</summary>
    bool IsShutdownRequested { get; }

    IDisposable BeginKeepAliveScope(string name);
}
