namespace Eltador.ViewModels;

/// <summary>The state of the keyboard's modifier keys while the renderer has the focus.</summary>
public partial interface IEltadorKeyboard
{
    bool IsShiftPressed { get; }
}
