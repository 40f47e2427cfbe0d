/*
 * Holds the single current RenderingState that UI commands read and replace. Each replacement is
 * reported to CurrentStateChanged subscribers with both the old and the new state.
 */
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class CurrentRenderingStateProvider
{
    private RenderingState _currentState = new();
    public event EventHandler<RenderingStateChangedEventArgs> CurrentStateChanged;

    public RenderingState CurrentState
    {
        get
        {
            return _currentState;
        }

        set
        {
            // Assigning a state equal to the current one raises no event.
            if (value != _currentState)
            {
                var previousState = _currentState;
                _currentState = value;
                CurrentStateChanged?.Invoke(this, new RenderingStateChangedEventArgs(previousState, _currentState));
            }
        }
    }
}
