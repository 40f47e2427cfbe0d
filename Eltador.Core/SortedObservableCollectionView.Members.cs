namespace Eltador.Collections;

public partial class SortedObservableCollectionView<T>
{
    /// <summary>Sorts again by the comparer (its order may have changed).</summary>
    public void Sort() => Resort();
}
