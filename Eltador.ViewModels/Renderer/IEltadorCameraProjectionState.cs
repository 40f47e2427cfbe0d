using System.ComponentModel;

namespace Eltador.ViewModels.Renderer;

/// <summary>Whether the renderer's camera projects orthographically; tells its changes.</summary>
public interface IEltadorCameraProjectionState : INotifyPropertyChanged
{
    bool IsInOrthographicMode { get; }
}

/// <summary>The camera projection the renderer reports; the renderer's side sets it.</summary>
public class EltadorCameraProjectionState : ObservableObject, IEltadorCameraProjectionState
{
    private bool _isInOrthographicMode;

    public bool IsInOrthographicMode
    {
        get => _isInOrthographicMode;
        set => SetProperty(ref _isInOrthographicMode, value);
    }
}
