using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Threading;

namespace Eltador.AvaloniaTheme;

public static partial class MessageBox
{
    /// <summary>The message box with a help topic, in the order the account views pass it.</summary>
    public static Task<DialogResult> ShowAsync(Window? owner, string title, object? content, Action<MessageBoxFooterBuilder>? footer, Control? icon, string? helpTopic,
                                               CancellationToken cancellationToken) =>
        ShowAsync(owner, title, content, footer, icon, leftContent: null, helpTopic: helpTopic, cancellationToken: cancellationToken);

    /// <summary>
    /// Like <see cref="ShowAsync(Window?, string, object?, Action{MessageBoxFooterBuilder}?, Control?, Control?, Control?, string?, Action{MessageBoxFooterBuilder}?, Action{MessageBoxFooterBuilder}?, Action{MessageBoxFooterBuilder}?, object?, CancellationToken)"/>,
    /// with the box's window icon taken from <paramref name="windowIconUri"/> (an avares:// address).
    /// </summary>
    public static async Task<DialogResult> ShowAsync(
        Window? owner,
        string title,
        object? content,
        Action<MessageBoxFooterBuilder>? footer,
        Control? icon,
        string windowIconUri)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            return await Dispatcher.UIThread.InvokeAsync(() => ShowAsync(owner, title, content, footer, icon, windowIconUri));
        }

        var window = Create(owner, title, content ?? string.Empty, footer ?? (b => b.WithOkButton()), icon);
        if (Uri.TryCreate(windowIconUri, UriKind.Absolute, out var uri) && AssetLoader.Exists(uri))
        {
            using var stream = AssetLoader.Open(uri);
            window.Icon = new WindowIcon(stream);
        }
        var result = owner is { IsVisible: true }
            ? await window.ShowDialog<object?>(owner)
            : await window.ShowAsCadDialogAsync();
        return result is DialogResult dialogResult ? dialogResult : DialogResult.None;
    }
}
