using Avalonia;
using Avalonia.Controls;

namespace Eltador.Gui.WindowManagement;

/// <summary>Remembers, per window type, where a window stood and how large it was, while the program runs.</summary>
public partial class WindowStateStore
{
    private readonly Dictionary<string, (PixelPoint Position, Size Size)> _states = new();

    public void Save(Window window)
    {
        lock (_states)
        {
            _states[window.GetType().FullName!] = (window.Position, window.ClientSize);
        }
    }

    public void Restore(Window window)
    {
        lock (_states)
        {
            if (_states.TryGetValue(window.GetType().FullName!, out var state))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Position = state.Position;
                window.Width = state.Size.Width;
                window.Height = state.Size.Height;
            }
        }
    }
}
