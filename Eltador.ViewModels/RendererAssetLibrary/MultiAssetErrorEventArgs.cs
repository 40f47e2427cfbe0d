namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>A scatter placement operation failed: the message box's title and text.</summary>
public class MultiAssetErrorEventArgs(string title, string message) : EventArgs
{
    public string Title { get; } = title;
    public string Message { get; } = message;
}
