/*
 * Keeps a locked list of reasons holding live updates and raises IsBlockedChanged only on the
 * change from none to some or from some to none. The list may hold duplicates, so a reason added
 * twice stays blocking until it is removed twice.
 */
namespace Eltador.ViewModels.WorldTransfer;

/// <summary>Counts the blocking reasons; the updates flow again when the last one is removed.</summary>
public partial class LiveUpdatesState : ILiveUpdatesState
{
    private readonly List<LiveUpdateBlockingReason> _reasons = [];

    public bool IsBlocked
    {
        get
        {
            lock (_reasons) return _reasons.Count > 0;
        }
    }

    public event EventHandler? IsBlockedChanged;

    public void AddBlockingReason(LiveUpdateBlockingReason reason)
    {
        bool changed;
        lock (_reasons)
        {
            _reasons.Add(reason);
            changed = _reasons.Count == 1;
        }
        // The event is raised after the lock is released, so handlers that read IsBlocked do not
        // run while the lock is held.
        if (changed) IsBlockedChanged?.Invoke(this, EventArgs.Empty);
    }

    public void RemoveBlockingReason(LiveUpdateBlockingReason reason)
    {
        bool changed;
        lock (_reasons)
        {
            // Removing a reason that is not held returns false and raises nothing. For example,
            // with VideoExport held twice, the first removal leaves one copy and the state stays
            // blocked.
            changed = _reasons.Remove(reason) && _reasons.Count == 0;
        }
        if (changed) IsBlockedChanged?.Invoke(this, EventArgs.Empty);
    }
}
