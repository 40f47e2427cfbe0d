using Avalonia.Input;
using Eltador.ViewModels;
using Eltador.Views.RendererInput;

namespace Eltador.Views.Keyboard;

/// <summary>
/// The modifier keys as the renderer sees them: the renderer swallows the keyboard while it has
/// the focus, so the held keys are those the key input handler received from it.
/// </summary>
public sealed class EltadorKeyboard(KeyInputHandler keyInputHandler) : IEltadorKeyboard
{
    public bool IsShiftPressed => keyInputHandler.GetModifiers().HasFlag(KeyModifiers.Shift);
}
