namespace Chaos.Utils;

public interface ITimerFactory
{
    ITimer Create(TimerCallback callback, object? state, TimeSpan dueTime, TimeSpan period);
}
