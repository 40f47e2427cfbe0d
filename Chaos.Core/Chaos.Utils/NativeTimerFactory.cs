namespace Chaos.Utils;

public sealed class NativeTimerFactory : ITimerFactory
{
    public ITimer Create(TimerCallback callback, object? state, TimeSpan dueTime, TimeSpan period)
        => TimeProvider.System.CreateTimer(callback, state, dueTime, period);
}
