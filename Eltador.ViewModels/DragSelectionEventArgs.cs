namespace Eltador.ViewModels;

/// <summary>
/// A drag selection started in the renderer: observers subscribed to it get the items under the
/// rectangle while it is dragged, and its end.
/// </summary>
public class DragSelectionEventArgs : EventArgs, IObservable<IReadOnlyCollection<InteractiveSceneItem>>
{
    private readonly List<IObserver<IReadOnlyCollection<InteractiveSceneItem>>> _observers = [];

    public IDisposable Subscribe(IObserver<IReadOnlyCollection<InteractiveSceneItem>> observer)
    {
        lock (_observers)
        {
            _observers.Add(observer);
        }
        return new Unsubscriber(() =>
        {
            lock (_observers)
            {
                _observers.Remove(observer);
            }
        });
    }

    /// <summary>Tells the observers the items now selected.</summary>
    public void Select(IReadOnlyCollection<InteractiveSceneItem> items)
    {
        foreach (var observer in Observers())
        {
            observer.OnNext(items);
        }
    }

    /// <summary>Tells the observers the drag has ended.</summary>
    public void Complete()
    {
        foreach (var observer in Observers())
        {
            observer.OnCompleted();
        }
    }

    private IObserver<IReadOnlyCollection<InteractiveSceneItem>>[] Observers()
    {
        lock (_observers)
        {
            return [.. _observers];
        }
    }

    private sealed class Unsubscriber(Action unsubscribe) : IDisposable
    {
        public void Dispose() => unsubscribe();
    }
}
