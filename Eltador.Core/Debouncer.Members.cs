/*
 * Lets a debouncer be made with its delay in milliseconds, converted to a TimeSpan for the primary
 * constructor.
 */
namespace Eltador;

public sealed partial class Debouncer
{
    public Debouncer(Action action, int delayMilliseconds)
        : this(action, TimeSpan.FromMilliseconds(delayMilliseconds))
    {
    }
}
