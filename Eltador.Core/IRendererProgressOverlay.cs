namespace Eltador.Progress;

/// <summary>Shows the progress of an operation over the renderer until it completes.</summary>
public partial interface IRendererProgressOverlay
{
    void ShowProgress(IProgressInfo progressInfo);
}
