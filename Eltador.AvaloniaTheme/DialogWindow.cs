using Avalonia;
using Avalonia.Controls;

namespace Eltador.AvaloniaTheme;

/// <summary>A dialog: content above a footer (the buttons), closed with a result.</summary>
public class DialogWindow : EltadorWindow
{
    public static readonly StyledProperty<object?> FooterProperty =
        AvaloniaProperty.Register<DialogWindow, object?>(nameof(Footer));

    public static readonly StyledProperty<bool> ShowTitleBarSpacerProperty =
        AvaloniaProperty.Register<DialogWindow, bool>(nameof(ShowTitleBarSpacer), true);

    public static readonly StyledProperty<object?> ViewModelProperty =
        AvaloniaProperty.Register<DialogWindow, object?>(nameof(ViewModel));

    public DialogWindow()
    {
        SizeToContent = SizeToContent.WidthAndHeight;
        CanResize = false;
        ShowInTaskbar = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }

    protected override Type StyleKeyOverride => typeof(DialogWindow);

    public object? Footer
    {
        get => GetValue(FooterProperty);
        set => SetValue(FooterProperty, value);
    }

    public bool ShowTitleBarSpacer
    {
        get => GetValue(ShowTitleBarSpacerProperty);
        set => SetValue(ShowTitleBarSpacerProperty, value);
    }

    public object? ViewModel
    {
        get => GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    /// <summary>
    /// Shows the dialog for the CAD host, which has no Avalonia owner window: the dialog stays on
    /// top and the task ends with the result it was closed with.
    /// </summary>
    public Task<object?> ShowAsCadDialogAsync()
    {
        var completion = new TaskCompletionSource<object?>();
        object? result = null;
        EventHandler<WindowClosingEventArgs>? closing = null;
        closing = (_, e) =>
        {
            if (!e.Cancel)
            {
                result = _closeResult;
            }
        };
        Closing += closing;
        Closed += (_, _) =>
        {
            Closing -= closing;
            completion.TrySetResult(result);
        };
        Topmost = true;
        Show();
        return completion.Task;
    }

    private object? _closeResult;

    /// <summary>Closes the dialog with <paramref name="result"/>; a shown dialog's task ends with it.</summary>
    public new void Close(object? result)
    {
        _closeResult = result;
        base.Close(result);
    }
}
