namespace Eltador.Views;

public static partial class AvaloniaContext
{
    /// <summary>
    /// A service that builds controls later (a template builder): resolving it pushes the current
    /// context like a visual, so the controls it builds resolve in the owning window's scope.
    /// </summary>
    public interface IContextConsumer;
}
