/*
 * Adapts delegates to ICommand; CanExecuteChanged fires only when RaiseCanExecuteChanged is
 * called, so callers must call it after whatever canExecute depends on changes.
 */
using System.Windows.Input;

namespace Eltador;

/// <summary>An <see cref="ICommand"/> that calls the given delegates.</summary>
public partial class RelayCommand(Action<object?> execute, Func<object?, bool>? canExecute = null) : ICommand
{
    public RelayCommand(Action execute, Func<bool>? canExecute = null)
        : this(_ => execute(), canExecute is null ? null : _ => canExecute())
    {
    }

    public event EventHandler? CanExecuteChanged;

    /// <summary>
    /// With no canExecute delegate the command is always enabled.
    /// </summary>
    public bool CanExecute(object? parameter) => canExecute?.Invoke(parameter) ?? true;

    public void Execute(object? parameter) => execute(parameter);

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}
