namespace Eltador;

public static partial class EnumerableExtensions
{
    /// <summary>Runs the action on each item.</summary>
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }
}
