namespace Eltador.Time;

/// <summary>The clock the code reads, so tests can set the time.</summary>
public interface IDateTimeProvider
{
    DateTime UtcNow { get; }
}
