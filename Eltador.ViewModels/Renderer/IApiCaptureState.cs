using System.ComponentModel;

namespace Eltador.ViewModels.Renderer;

/// <summary>The renderer's capture state; one user at a time occupies it.</summary>
public partial interface IApiCaptureState : INotifyPropertyChanged
{
    CaptureStates State { get; }

    bool IsAvailable { get; }

    void Occupy(CaptureStates state);

    void Release(CaptureStates state);
}
