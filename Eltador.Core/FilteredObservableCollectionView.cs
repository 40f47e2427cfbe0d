using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Eltador.Collections;

/// <summary>
/// A read-only live view of a collection holding the items the predicate accepts, in the source's
/// order. It follows the source's changes; <see cref="Filter"/> applies the predicate again.
/// </summary>
public partial class FilteredObservableCollectionView<T> : ReadOnlyObservableCollection<T>
{
    private readonly IEnumerable<T> _source;
    private readonly Func<T, bool> _predicate;

    public FilteredObservableCollectionView(IEnumerable<T> source, Func<T, bool> predicate)
        : base([])
    {
        _source = source;
        _predicate = predicate;
        if (source is INotifyCollectionChanged observable)
        {
            observable.CollectionChanged += (_, _) => Filter();
        }
        Filter();
    }

    /// <summary>Applies the predicate to the source again.</summary>
    public void Filter()
    {
        var items = (ObservableCollection<T>)Items;
        var wanted = _source.Where(_predicate).ToList();
        if (wanted.SequenceEqual(items))
        {
            return;
        }
        items.Clear();
        foreach (var item in wanted)
        {
            items.Add(item);
        }
    }
}
