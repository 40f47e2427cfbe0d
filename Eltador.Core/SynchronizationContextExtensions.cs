namespace Eltador;

public static class SynchronizationContextExtensions
{
    /// <summary>
    /// Runs <paramref name="action"/> through the context captured where a view model was made (the UI thread), or at
    /// once where there was none.
    /// </summary>
    public static void PostOrRun(this SynchronizationContext? context, Action action)
    {
        if (context is null)
        {
            action();
        }
        else
        {
            context.Post(_ => action(), null);
        }
    }
}
