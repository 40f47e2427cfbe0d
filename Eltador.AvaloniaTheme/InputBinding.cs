using System.Windows.Input;
using Avalonia.Input;

namespace Eltador.AvaloniaTheme;

/// <summary>A key gesture that runs a command on the element whose <see cref="RoutedCommand.InputBindingsProperty"/> holds it.</summary>
public class InputBinding
{
    public InputBinding()
    {
    }

    public InputBinding(ICommand command, KeyGesture keyGesture)
    {
        Command = command;
        KeyGesture = keyGesture;
    }

    public ICommand? Command { get; set; }

    public KeyGesture? KeyGesture { get; set; }

    public object? CommandParameter { get; set; }
}
