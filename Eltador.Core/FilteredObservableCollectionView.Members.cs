namespace Eltador.Collections;

public partial class FilteredObservableCollectionView<T> : IFilteredCollectionView<T>
{
    private readonly PredicateHolder? _predicateHolder;

    /// <summary>A view that holds every item until <see cref="Filter(Func{T, bool})"/> sets a predicate.</summary>
    public FilteredObservableCollectionView(IEnumerable<T> source) : this(source, new PredicateHolder())
    {
    }

    private FilteredObservableCollectionView(IEnumerable<T> source, PredicateHolder holder)
        : this(source, item => holder.Predicate(item))
    {
        _predicateHolder = holder;
    }

    /// <summary>Filters the source with a new predicate (for views made without one).</summary>
    public void Filter(Func<T, bool> predicate)
    {
        if (_predicateHolder is null)
        {
            throw new InvalidOperationException("This view was made with a fixed predicate.");
        }
        _predicateHolder.Predicate = predicate;
        Filter();
    }

    private sealed class PredicateHolder
    {
        public Func<T, bool> Predicate { get; set; } = _ => true;
    }
}
