namespace Eltador.Collections;

public partial class FilteredObservableCollectionView<T> : IFilteredCollectionView<T>
{
}
