namespace Eltador.ViewModels.Renderer;

/// <summary>Takes pictures of the renderer's view.</summary>
public partial interface IThumbnailCreator
{
    /// <summary>The current viewport as a PNG.</summary>
    Task<byte[]> CreateViewportScreenshotAsync();
}
