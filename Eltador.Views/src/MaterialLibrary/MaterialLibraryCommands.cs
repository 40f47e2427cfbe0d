using Eltador.AvaloniaTheme;

namespace Eltador.Views.MaterialLibrary;

/// <summary>The commands of the material library window besides its own.</summary>
public static class MaterialLibraryCommands
{
    /// <summary>Reloads the listing.</summary>
    public static RoutedCommand Refresh => ApplicationCommands.Refresh;
}
