using static Eltador.RendererApi.EltadorAPI;

namespace Eltador.Screenshot;

/// <summary>Takes a screenshot with the capture settings and the renderer's screenshot settings.</summary>
public interface IScreenshotExecutor
{
    /// <summary>Renders the view into a PNG in a new temporary folder and returns its path.</summary>
    Task<string> TakeScreenshotToTempFileAsync(EltadorCallbackProcProgress progress, CancellationToken cancellationToken);
}
