namespace Chaos.Utils;

public sealed class NativeDateTimeProvider : IDateTimeProvider
{
    public DateTime UtcNow => DateTime.UtcNow;
}
