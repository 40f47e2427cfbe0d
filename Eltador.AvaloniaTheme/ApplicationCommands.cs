/*
 * Shared RoutedCommand instances, each created once and named after its own property, so that
 * every view and handler that refers to the same property gets the same command object.
 * ApplicationCommands holds the general actions, and NavigationCommands holds back and paging.
 */
namespace Eltador.AvaloniaTheme;

/// <summary>The application-wide commands the views bind and execute.</summary>
public static class ApplicationCommands
{
    /// <summary>
    /// The initializer runs once, so each read of a property returns the same instance.
    /// </summary>
    public static RoutedCommand Close { get; } = new(nameof(Close));
    public static RoutedCommand Delete { get; } = new(nameof(Delete));
    public static RoutedCommand Favorites { get; } = new(nameof(Favorites));
    public static RoutedCommand New { get; } = new(nameof(New));
    public static RoutedCommand Open { get; } = new(nameof(Open));
    public static RoutedCommand Refresh { get; } = new(nameof(Refresh));
    public static RoutedCommand Save { get; } = new(nameof(Save));
    public static RoutedCommand SelectAll { get; } = new(nameof(SelectAll));
}

/// <summary>The navigation commands the views bind and execute.</summary>
public static class NavigationCommands
{
    public static RoutedCommand BrowseBack { get; } = new(nameof(BrowseBack));
    public static RoutedCommand NextPage { get; } = new(nameof(NextPage));
    public static RoutedCommand PreviousPage { get; } = new(nameof(PreviousPage));
}
