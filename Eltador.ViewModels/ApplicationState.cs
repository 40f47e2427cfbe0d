/*
 * Tracks the current GUI mode and the modes that are currently blocked, and gives each mode its
 * own Autofac child lifetime scope for subscriptions. A mode switch raises Changing, replaces the
 * scope, sets the mode and then raises Changed. The availability set is read and written under a
 * lock on itself.
 */
using Autofac;

namespace Eltador.ViewModels;

public partial class ApplicationState : IApplicationState, IDisposable
{
    private readonly ILifetimeScope _scope;
    private readonly HashSet<GuiMode> _unavailableModes = [];

    public ApplicationState(ILifetimeScope scope)
    {
        _scope = scope;
        // A scope exists from construction onwards, so Dispose and the first mode switch always
        // have one to end.
        CurrentModeSubscriptionLifetime = scope.BeginLifetimeScope();
    }

    public GuiMode GuiMode { get; private set; } = GuiMode.Idle;

    public ILifetimeScope CurrentModeSubscriptionLifetime { get; private set; }

    public event EventHandler<GuiModeChangingEventArgs>? GuiModeChanging;

    public event EventHandler<GuiModeChangedEventArgs>? GuiModeChanged;

    public event EventHandler<GuiModeAvailabilityChangedEventArgs>? GuiModeAvailabilityChanged;

    public bool CanEnterGuiMode(GuiMode mode)
    {
        lock (_unavailableModes)
        {
            return !_unavailableModes.Contains(mode);
        }
    }

    /// <summary>
    /// Entering the current mode succeeds without raising events. A blocked mode returns false,
    /// also without events. The returned Task is always already completed.
    /// </summary>
    public Task<bool> TryEnterGuiModeAsync(GuiMode mode)
    {
        if (mode == GuiMode)
        {
            return Task.FromResult(true);
        }
        if (!CanEnterGuiMode(mode))
        {
            return Task.FromResult(false);
        }
        var oldMode = GuiMode;
        GuiModeChanging?.Invoke(this, new GuiModeChangingEventArgs(mode, oldMode));
        // The subscriptions of the mode being left end with its lifetime.
        var oldLifetime = CurrentModeSubscriptionLifetime;
        // The new scope is begun before the old one is disposed, so this property never holds a
        // disposed scope. GuiMode changes only afterwards, so anything that runs on disposal still
        // sees the old mode.
        CurrentModeSubscriptionLifetime = _scope.BeginLifetimeScope();
        oldLifetime.Dispose();
        GuiMode = mode;
        GuiModeChanged?.Invoke(this, new GuiModeChangedEventArgs(mode, oldMode));
        return Task.FromResult(true);
    }

    public void SetGuiModeAvailability(GuiMode mode, bool isAvailable)
    {
        lock (_unavailableModes)
        {
            // Add or Remove returns false when the set already matched, for example when an
            // unavailable mode is marked unavailable again. No event is raised then. The event is
            // raised outside the lock.
            if (!(isAvailable ? _unavailableModes.Remove(mode) : _unavailableModes.Add(mode)))
            {
                return;
            }
        }
        GuiModeAvailabilityChanged?.Invoke(this, new GuiModeAvailabilityChangedEventArgs(mode, isAvailable));
    }

    /// <summary>
    /// Only the current mode's scope is disposed here, because earlier scopes were disposed at each
    /// switch.
    /// </summary>
    public void Dispose() => CurrentModeSubscriptionLifetime.Dispose();
}
