namespace Eltador.RendererApi;

/// <summary>The renderer: started and stopped with its window.</summary>
public partial interface IEltadorInstance
{
    string GetVersion();

    bool IsRunning { get; }

    event EventHandler? Started;

    event EventHandler? Stopped;

    IEltadorApiScope BeginApiScope();
}
