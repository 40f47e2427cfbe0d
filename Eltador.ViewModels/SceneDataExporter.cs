using System.Text.Json;
using Eltador.Renderer;
using Eltador.RendererApi;

namespace Eltador.ViewModels;

/// <summary>Writes what an exported scene is, beside the export: its document's name, the renderer's version and when it was exported.</summary>
public class SceneDataExporter(IRendererActiveDocumentObserver activeDocumentObserver, IEltadorInstance instance)
{
    public async Task ExportSceneDataAsync(string filePath)
    {
        var data = new SceneData(activeDocumentObserver.Source?.Name, instance.GetVersion(), DateTime.UtcNow);
        await using FileStream stream = File.Create(filePath);
        await JsonSerializer.SerializeAsync(stream, data).ConfigureAwait(false);
    }

    private sealed record SceneData(string? Name, string RendererVersion, DateTime ExportedAt);
}
