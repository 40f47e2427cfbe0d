namespace Eltador.ViewModels.WorldTransfer;

/// <summary>Why the live updates from the CAD to the renderer are held back.</summary>
public enum LiveUpdateBlockingReason
{
    VideoExport,
}
