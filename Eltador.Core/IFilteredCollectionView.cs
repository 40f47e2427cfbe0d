namespace Eltador.Collections;

/// <summary>A live view of a collection that a list filters with its own predicate.</summary>
public interface IFilteredCollectionView<T> : IReadOnlyList<T>
{
    void Filter(Func<T, bool> predicate);
}
