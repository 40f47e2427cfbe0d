/*
 * Nested BatchUpdate scopes share one depth counter. While it is above zero, collection and
 * property notifications are swallowed and a flag only records that something changed. When the
 * outermost scope is disposed and anything changed, Count, the indexer and a Reset are raised
 * once. A batch without changes raises nothing.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Eltador.Collections;

/// <summary>
/// An observable collection whose changes inside a <see cref="BatchUpdate"/> scope are told once, as a
/// reset, when the scope is disposed.
/// </summary>
public partial class BatchUpdateObservableCollection<T> : ObservableCollection<T>
{
    private int _batchDepth;
    private bool _changedInBatch;

    public IDisposable BatchUpdate()
    {
        _batchDepth++;
        return new Disposer(this);
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (_batchDepth > 0)
        {
            // The change's details are dropped; listeners only learn of it through the Reset at
            // the end of the batch.
            _changedInBatch = true;
            return;
        }
        base.OnCollectionChanged(e);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (_batchDepth == 0)
        {
            base.OnPropertyChanged(e);
        }
    }

    private void EndBatch()
    {
        // Closing an inner scope only lowers the depth; only the outermost scope sends the
        // notifications.
        if (--_batchDepth > 0 || !_changedInBatch)
        {
            return;
        }
        _changedInBatch = false;
        base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        // "Item[]" is the property name ObservableCollection uses for indexer changes.
        base.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    private sealed class Disposer(BatchUpdateObservableCollection<T> owner) : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            // Disposing the same scope twice ends its batch only once, so the depth cannot drop
            // below the number of open scopes.
            if (!_disposed)
            {
                _disposed = true;
                owner.EndBatch();
            }
        }
    }
}
