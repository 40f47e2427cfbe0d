/*
 * Keeps a read-only sorted copy of a source sequence. The constructor, and every change of an
 * observable source, rebuild the inner ObservableCollection from the source in the comparer's
 * order.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Eltador.Collections;

/// <summary>A read-only live view of a collection in the comparer's order; <see cref="Resort"/> sorts again.</summary>
public partial class SortedObservableCollectionView<T> : ReadOnlyObservableCollection<T>
{
    private readonly IEnumerable<T> _source;
    private readonly IComparer<T> _comparer;

    public SortedObservableCollectionView(IEnumerable<T> source, Comparison<T> comparison)
        : this(source, Comparer<T>.Create(comparison))
    {
    }

    public SortedObservableCollectionView(IEnumerable<T> source, IComparer<T> comparer)
        : base([])
    {
        _source = source;
        _comparer = comparer;
        if (source is INotifyCollectionChanged observable)
        {
            // Every kind of change triggers a full resort; a source that is not observable updates
            // only when Resort is called.
            observable.CollectionChanged += (_, _) => Resort();
        }
        Resort();
    }

    public void Resort()
    {
        var items = (ObservableCollection<T>)Items;
        var sorted = _source.Order(_comparer).ToList();
        // Skipping an unchanged order avoids a Clear and re-adds, which would send Reset and Add
        // notifications to bound views.
        if (sorted.SequenceEqual(items))
        {
            return;
        }
        items.Clear();
        foreach (var item in sorted)
        {
            items.Add(item);
        }
    }
}
