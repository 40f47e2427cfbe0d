namespace Eltador.ViewModels.Renderer;

/// <summary>The renderer's capture is held by another operation (a video, a screenshot), so this one cannot take it.</summary>
public class CaptureStateCouldNotOccupyException(CaptureStates heldBy)
    : InvalidOperationException($"The renderer is busy ({heldBy}).")
{
    public CaptureStates HeldBy { get; } = heldBy;
}
