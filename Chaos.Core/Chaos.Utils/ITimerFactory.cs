namespace Chaos.Utils;

public interface ITimerFactory
{
    ITimer Create(TimerCallback timer, object? state, TimeSpan dueTime, TimeSpan period);
}
