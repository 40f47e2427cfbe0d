/*
 * Lets a component try to handle a physical key press.
 */
using Avalonia.Input;

namespace Eltador.Views
{
    public interface IKeyInput
    {
        bool TryHandleInput(PhysicalKey key);
    }
}
