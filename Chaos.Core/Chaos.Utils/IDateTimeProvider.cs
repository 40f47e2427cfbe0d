namespace Chaos.Utils;

public interface IDateTimeProvider
{
    DateTime UtcNow { get; }
}
