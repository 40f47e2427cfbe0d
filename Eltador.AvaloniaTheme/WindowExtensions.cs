namespace Eltador.AvaloniaTheme.Extensions;

/// <summary>The theme's extension methods for windows and dialogs (the namespace the views import).</summary>
public static partial class WindowExtensions
{
}
