namespace Eltador.ViewModels.Renderer;

/// <summary>
/// The capture state: Idle until a user occupies it with its state, which it keeps until that
/// user releases it; capture is available only while Idle.
/// </summary>
public partial class ApiCaptureState : ObservableObject, IApiCaptureState
{
    private CaptureStates _state = CaptureStates.Idle;

    public CaptureStates State => _state;

    public bool IsAvailable => _state == CaptureStates.Idle;

    public void Occupy(CaptureStates state)
    {
        if (_state != CaptureStates.Idle)
            throw new InvalidOperationException($"Capture is busy ({_state}).");
        Set(state);
    }

    public void Release(CaptureStates state)
    {
        if (_state == state)
            Set(CaptureStates.Idle);
    }

    private void Set(CaptureStates state)
    {
        _state = state;
        RaisePropertyChanged(nameof(State));
        RaisePropertyChanged(nameof(IsAvailable));
    }
}
