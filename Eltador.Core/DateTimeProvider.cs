/*
 * Each read of UtcNow returns the system clock's current time in UTC.
 */
namespace Eltador.Time;

public class DateTimeProvider : IDateTimeProvider
{
    public DateTime UtcNow => DateTime.UtcNow;
}
