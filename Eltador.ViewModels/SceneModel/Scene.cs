namespace Eltador.SceneModel;

/// <summary>A scene whose changes can be collected in batch updates and sent together.</summary>
public abstract partial class Scene : ObservableObject
{
    private int _batchUpdates;

    /// <summary>Whether changes are being collected to be sent together.</summary>
    public bool IsBatchUpdating => Volatile.Read(ref _batchUpdates) > 0;

    /// <summary>Collects changes until the returned batch is disposed.</summary>
    public BatchUpdate BeginBatchUpdate()
    {
        if (Interlocked.Increment(ref _batchUpdates) == 1)
        {
            RaisePropertyChanged(nameof(IsBatchUpdating));
        }
        return new BatchUpdate(this);
    }

    /// <summary>One batch update: disposing it ends it (once).</summary>
    public sealed class BatchUpdate : IDisposable
    {
        private readonly Scene _scene;
        private int _disposed;

        internal BatchUpdate(Scene scene)
        {
            _scene = scene;
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0 && Interlocked.Decrement(ref _scene._batchUpdates) == 0)
            {
                _scene.RaisePropertyChanged(nameof(IsBatchUpdating));
            }
        }
    }
}
