using System.Collections;
using System.Collections.Specialized;

namespace Eltador.Collections;

/// <summary>
/// Items made of parts: a plain part is one item, a <see cref="CollectionContainer"/> stands for all
/// items of its collection. Read as a list it shows the items; <see cref="Add"/> adds a part.
/// </summary>
public partial class CompositeCollection : IList, INotifyCollectionChanged
{
    private readonly List<object?> _parts = [];

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public int Count => Items().Count();

    public bool IsReadOnly => false;

    public bool IsFixedSize => false;

    public bool IsSynchronized => false;

    public object SyncRoot => this;

    public object? this[int index]
    {
        get => Items().ElementAt(index);
        set => throw new NotSupportedException();
    }

    public int Add(object? part)
    {
        _parts.Add(part);
        if (part is CollectionContainer container)
        {
            container.ContentChanged += (_, _) => Reset();
        }
        Reset();
        return _parts.Count - 1;
    }

    public void Clear()
    {
        _parts.Clear();
        Reset();
    }

    public bool Contains(object? value) => Items().Contains(value);

    public int IndexOf(object? value) => Items().ToList().IndexOf(value);

    public void Insert(int index, object? value) => throw new NotSupportedException();

    public void Remove(object? value)
    {
        if (_parts.Remove(value))
        {
            Reset();
        }
    }

    public void RemoveAt(int index) => throw new NotSupportedException();

    public void CopyTo(Array array, int index) => Items().ToArray().CopyTo(array, index);

    public IEnumerator GetEnumerator() => Items().GetEnumerator();

    private IEnumerable<object?> Items() =>
        _parts.SelectMany(p => p is CollectionContainer c ? c.Collection?.Cast<object?>() ?? [] : [p]);

    private void Reset() => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
}
