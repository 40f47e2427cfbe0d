using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// Message boxes: a <see cref="DialogWindow"/> with a text or control, an optional icon on the
/// left and the buttons a <see cref="MessageBoxFooterBuilder"/> adds; each button closes the box
/// with its <see cref="DialogResult"/>.
/// </summary>
public static partial class MessageBox
{
    public static EltadorIcon ErrorIcon => EltadorIcon.FromKey("Error");

    public static EltadorIcon WarningIcon => EltadorIcon.FromKey("Warning");

    public static EltadorIcon InformationIcon => EltadorIcon.FromKey("Information");

    public static EltadorIcon QuestionIcon => EltadorIcon.FromKey("Question");

    /// <summary>
    /// Shows a message box, modal to <paramref name="owner"/> when there is one, and returns the
    /// result of the button pressed (None when closed by the window's close button). The footer
    /// may be given under any of its four names; without one the box has an OK button. The body is
    /// <paramref name="content"/> or <paramref name="contentControl"/>. Cancelling the token closes the box.
    /// </summary>
    public static async Task<DialogResult> ShowAsync(
        Window? owner,
        string title,
        object? content = null,
        Action<MessageBoxFooterBuilder>? footer = null,
        Control? icon = null,
        Control? leftContent = null,
        Control? uiReferenceElement = null,
        string? helpTopic = null,
        Action<MessageBoxFooterBuilder>? footerBuilder = null,
        Action<MessageBoxFooterBuilder>? configureFooter = null,
        Action<MessageBoxFooterBuilder>? buttonConfigurator = null,
        object? contentControl = null,
        CancellationToken cancellationToken = default)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            return await Dispatcher.UIThread.InvokeAsync(() => ShowAsync(owner, title, content, footer, icon, leftContent, uiReferenceElement, helpTopic, footerBuilder, configureFooter, buttonConfigurator, contentControl, cancellationToken));
        }

        var buttons = footer ?? footerBuilder ?? configureFooter ?? buttonConfigurator ?? (b => b.WithOkButton());
        var window = Create(owner, title, content ?? contentControl ?? string.Empty, buttons, icon ?? leftContent);
        using var cancellation = cancellationToken.Register(() => Dispatcher.UIThread.Post(() => window.Close(DialogResult.None)));
        object? result;
        if (owner is { IsVisible: true })
        {
            result = await window.ShowDialog<object?>(owner);
        }
        else
        {
            result = await window.ShowAsCadDialogAsync();
        }

        return result is DialogResult dialogResult ? dialogResult : DialogResult.None;
    }

    /// <summary>Builds a message box window without showing it.</summary>
    public static DialogWindow Create(
        Window? owner,
        string title,
        object content,
        Action<MessageBoxFooterBuilder>? buttons = null,
        Control? leftIcon = null)
    {
        var window = new DialogWindow
        {
            Title = title,
            MinWidth = 320,
            MaxWidth = 640,
        };
        if (owner is EltadorWindow { EltadorTheme: not EltadorTheme.None } parent)
        {
            window.EltadorTheme = parent.EltadorTheme;
        }

        var body = content switch
        {
            Control control => control,
            _ => new SelectableTextBlock { Text = content?.ToString(), TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center },
        };

        var layout = new DockPanel { Margin = new Thickness(16) };
        if (leftIcon is not null)
        {
            leftIcon.Margin = new Thickness(0, 0, 12, 0);
            leftIcon.VerticalAlignment = VerticalAlignment.Top;
            DockPanel.SetDock(leftIcon, Dock.Left);
            layout.Children.Add(leftIcon);
        }

        layout.Children.Add(body);
        window.Content = layout;

        var builder = new MessageBoxFooterBuilder(window);
        buttons?.Invoke(builder);
        window.Footer = builder.Build();
        return window;
    }

    /// <summary>The panel message-box buttons are laid out in: a right-aligned row.</summary>
    public static StackPanel GetStyledButtonPanel() => new()
    {
        Orientation = Orientation.Horizontal,
        HorizontalAlignment = HorizontalAlignment.Right,
        Spacing = 8,
    };
}
