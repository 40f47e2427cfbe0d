namespace Eltador.ViewModels.Renderer;

/// <summary>
/// One kind of capture run (an export, a preview): it holds the renderer's capture state while it
/// runs, so no other capture starts meanwhile, and tells when it starts and stops.
/// </summary>
public abstract class BaseCaptureState : ObservableObject
{
    private readonly IApiCaptureState _apiCaptureState;
    private readonly CaptureStates _state;

    protected BaseCaptureState(IApiCaptureState apiCaptureState, CaptureStates state)
    {
        _apiCaptureState = apiCaptureState;
        _state = state;
        _apiCaptureState.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(IApiCaptureState.State))
                RaisePropertyChanged(nameof(IsRunning));
            else if (args.PropertyName == nameof(IApiCaptureState.IsAvailable))
                RaisePropertyChanged(nameof(IsAvailable));
        };
    }

    public bool IsRunning => _apiCaptureState.State == _state;

    public bool IsAvailable => _apiCaptureState.IsAvailable;

    /// <summary>Takes the capture state; another run holding it makes this throw.</summary>
    public void Start()
    {
        if (!_apiCaptureState.IsAvailable)
            throw new CaptureStateCouldNotOccupyException(_apiCaptureState.State);
        _apiCaptureState.Occupy(_state);
    }

    public void Stop() => _apiCaptureState.Release(_state);
}
