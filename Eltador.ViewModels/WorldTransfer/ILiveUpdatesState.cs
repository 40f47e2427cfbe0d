namespace Eltador.ViewModels.WorldTransfer;

/// <summary>Whether the live updates from the CAD reach the renderer; any blocking reason holds them.</summary>
public partial interface ILiveUpdatesState
{
    bool IsBlocked { get; }

    event EventHandler? IsBlockedChanged;

    void AddBlockingReason(LiveUpdateBlockingReason reason);

    void RemoveBlockingReason(LiveUpdateBlockingReason reason);
}
