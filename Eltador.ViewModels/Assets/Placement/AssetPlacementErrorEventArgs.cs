/*
 * Carries a failed placement's exception to AssetPlacementError handlers.
 */
namespace Eltador.ViewModels.Assets.Placement;

/// <summary>A placement failed.</summary>
public class AssetPlacementErrorEventArgs(Exception exception) : EventArgs
{
    public Exception Exception { get; } = exception;
}
