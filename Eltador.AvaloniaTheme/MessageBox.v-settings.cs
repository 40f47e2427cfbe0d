using Avalonia.Controls;

namespace Eltador.AvaloniaTheme;

public static partial class MessageBox
{
    /// <summary>The message box with a help topic, in the order the account views pass it.</summary>
    public static Task<DialogResult> ShowAsync(Window? owner, string title, object? content, Action<MessageBoxFooterBuilder>? footer, Control? icon, string? helpTopic,
                                               CancellationToken cancellationToken) =>
        ShowAsync(owner, title, content, footer, icon, leftContent: null, helpTopic: helpTopic, cancellationToken: cancellationToken);
}
