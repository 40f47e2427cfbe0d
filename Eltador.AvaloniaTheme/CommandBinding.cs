using System.Windows.Input;

namespace Eltador.AvaloniaTheme;

/// <summary>Binds a <see cref="RoutedCommand"/> to the handlers that decide and do its work on one element.</summary>
public class CommandBinding
{
    public CommandBinding()
    {
    }

    public CommandBinding(ICommand command, EventHandler<ExecutedRoutedEventArgs>? executed = null, EventHandler<CanExecuteRoutedEventArgs>? canExecute = null)
    {
        Command = command;
        if (executed is not null)
        {
            Executed += executed;
        }

        if (canExecute is not null)
        {
            CanExecute += canExecute;
        }
    }

    public ICommand? Command { get; set; }

    public event EventHandler<ExecutedRoutedEventArgs>? Executed;

    public event EventHandler<CanExecuteRoutedEventArgs>? CanExecute;

    internal bool HasExecuted => Executed is not null;

    /// <summary>A binding with a CanExecute handler asks it; one with only Executed can always run.</summary>
    internal void RaiseCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        if (CanExecute is not null)
        {
            CanExecute(sender, e);
            if (e.CanExecute == true)
            {
                e.Handled = true;
            }
        }
        else if (Executed is not null)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }

    internal void RaiseExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        Executed?.Invoke(sender, e);
        e.Handled = true;
    }
}
