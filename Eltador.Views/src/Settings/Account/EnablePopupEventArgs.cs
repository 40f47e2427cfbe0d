using Avalonia.Interactivity;

namespace Eltador.Views.Settings.Account;

/// <summary>
/// Custom event for setting a menu encaspulated in popup
/// </summary>
public class EnablePopupEventArgs(bool enabled, RoutedEvent routedEvent) : RoutedEventArgs(routedEvent)
{
    /// <summary>
    /// Whether the menu is enabled
    /// </summary>
    public bool Enabled { get; } = enabled;
}
