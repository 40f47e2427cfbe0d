/*
 * `await SwitchToThreadPoolAsync()` continues on a thread-pool thread; with alwaysYield false it
 * continues at once when already on one without a synchronization context.
 */
using System.Runtime.CompilerServices;

namespace Chaos.Extensions;

public static class AwaitExtensions
{
    public static ThreadPoolAwaitable SwitchToThreadPoolAsync(bool alwaysYield = false) => new(alwaysYield);

    public readonly struct ThreadPoolAwaitable(bool alwaysYield) : ICriticalNotifyCompletion
    {
        public ThreadPoolAwaitable GetAwaiter() => this;

        public bool IsCompleted => !alwaysYield && Thread.CurrentThread.IsThreadPoolThread && SynchronizationContext.Current is null;

        public void GetResult() { }

        public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(static c => c(), continuation, false);

        public void UnsafeOnCompleted(Action continuation) => ThreadPool.UnsafeQueueUserWorkItem(static c => c(), continuation, false);
    }
}
