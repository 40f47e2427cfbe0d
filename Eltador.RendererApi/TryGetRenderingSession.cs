namespace Eltador.RendererApi;

/// <summary>The running renderer's session, or null while the renderer is not running.</summary>
public delegate IRenderingSession? TryGetRenderingSession();

/// <summary>A running renderer session.</summary>
public interface IRenderingSession
{
    /// <summary>Exports the document's viewport to the renderer again, so it shows the latest state.</summary>
    Task ExportViewportAsync();
}
