/*
 * Runs the action on each item in enumeration order; an exception from the action stops the loop.
 */
namespace Eltador.Collections;

public static partial class CollectionExtensions
{
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }
}
