using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// A long-running operation shown over an element: a title, content (text or a control such as a
/// progress bar) and, when it has a token source, a cancel button. While it is set on an element,
/// that element's <see cref="ModalOperationPresenter"/> blocks its input.
/// </summary>
public class ModalOperation
{
    public static readonly AttachedProperty<ModalOperation?> ModalOperationProperty =
        AvaloniaProperty.RegisterAttached<ModalOperation, AvaloniaObject, ModalOperation?>("ModalOperation");

    private readonly CancellationTokenSource? _cancellationTokenSource;

    public ModalOperation(string title, object? content = null, CancellationTokenSource? cancellationTokenSource = null)
    {
        Title = title;
        Content = content;
        _cancellationTokenSource = cancellationTokenSource;
        CancelCommand = new CancelOperationCommand(this);
    }

    /// <summary>An operation with no cancel; <paramref name="showProgress"/> adds an indeterminate progress bar.</summary>
    public ModalOperation(string title, bool showProgress)
        : this(title, showProgress ? new ProgressBar { IsIndeterminate = true } : null)
    {
    }

    public ModalOperation(string title, string text, CancellationTokenSource? cancellationTokenSource)
        : this(title, (object)text, cancellationTokenSource)
    {
    }

    public string Title { get; }

    public object? Content { get; }

    public bool CanCancel => _cancellationTokenSource is not null;

    public bool IsCancellationRequested => _cancellationTokenSource?.IsCancellationRequested == true;

    public ICommand CancelCommand { get; }

    /// <summary>Cancels the operation's token; an operation without a token source ignores it.</summary>
    public void Cancel()
    {
        if (_cancellationTokenSource is { IsCancellationRequested: false } source)
        {
            source.Cancel();
        }
    }

    public static ModalOperation? GetModalOperation(AvaloniaObject element) => element.GetValue(ModalOperationProperty);

    public static void SetModalOperation(AvaloniaObject element, ModalOperation? operation) => element.SetValue(ModalOperationProperty, operation);

    /// <summary>Clears the element's operation; given <paramref name="operation"/>, only while that one is still shown.</summary>
    public static void ClearModalOperation(AvaloniaObject element, ModalOperation? operation = null)
    {
        if (operation is null || ReferenceEquals(GetModalOperation(element), operation))
        {
            element.ClearValue(ModalOperationProperty);
        }
    }

    /// <summary>Leaves the operation now set on <paramref name="element"/> (its completion message) up for a while, then clears it.</summary>
    public static async Task ShowOperationCompleteMessage(AvaloniaObject element, int milliseconds)
    {
        var operation = GetModalOperation(element);
        await Task.Delay(milliseconds);
        if (ReferenceEquals(GetModalOperation(element), operation))
        {
            ClearModalOperation(element);
        }
    }

    private sealed class CancelOperationCommand(ModalOperation operation) : ICommand
    {
        public event EventHandler? CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object? parameter) => operation.CanCancel;

        public void Execute(object? parameter) => operation.Cancel();
    }
}

/// <summary><c>element.SetModalOperation(op)</c> / <c>element.ClearModalOperation()</c>.</summary>
public static class ModalOperationExtensions
{
    public static void SetModalOperation(this AvaloniaObject element, ModalOperation? operation) =>
        ModalOperation.SetModalOperation(element, operation);

    public static void ClearModalOperation(this AvaloniaObject element) =>
        ModalOperation.ClearModalOperation(element, null);
}

/// <summary><c>{theme:ModalOperation Title}</c>: a modal operation with that title and a progress bar.</summary>
public class ModalOperationExtension : MarkupExtension
{
    public ModalOperationExtension()
    {
    }

    public ModalOperationExtension(string title)
    {
        Title = title;
    }

    public string Title { get; set; } = string.Empty;

    public override object ProvideValue(IServiceProvider serviceProvider) => new ModalOperation(Title, true);
}
