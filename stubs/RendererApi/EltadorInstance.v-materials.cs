// Stand-in for the native renderer: while running it is its own rendering session and counts the
// viewport exports it is asked for.
using Eltador.RendererApi;

namespace Eltador.RendererApi.StandIn;

public partial class EltadorInstance : IRenderingSession
{
    public int ViewportExportCount { get; private set; }

    public Task ExportViewportAsync()
    {
        ViewportExportCount++;
        return Task.CompletedTask;
    }
}
