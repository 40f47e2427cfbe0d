using System.Windows.Input;
using Avalonia.Interactivity;

namespace Eltador.AvaloniaTheme;

/// <summary>What a routed command's handlers get: the command and its parameter; <c>Source</c> is the element it started from.</summary>
public class CommandRoutedEventArgs : RoutedEventArgs
{
    public CommandRoutedEventArgs(ICommand command, object? parameter)
    {
        Command = command;
        Parameter = parameter;
    }

    public ICommand Command { get; }

    public object? Parameter { get; }
}

public class ExecutedRoutedEventArgs : CommandRoutedEventArgs
{
    public ExecutedRoutedEventArgs(ICommand command, object? parameter) : base(command, parameter)
    {
    }
}

public class CanExecuteRoutedEventArgs : CommandRoutedEventArgs
{
    public CanExecuteRoutedEventArgs(ICommand command, object? parameter) : base(command, parameter)
    {
    }

    /// <summary>Null until a handler answers; an unanswered query counts as false.</summary>
    public bool? CanExecute { get; set; }
}
